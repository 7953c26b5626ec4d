/*
 * Fetches a small text file holding a store link and opens its contents as a URL. The download is
 * then disposed and the component removes itself.
 */
using UnityEngine;
using System.Collections;

public class AppStoreLinker : MonoBehaviour, System.IDisposable
{ 
	 private WWW mDownload;
	 private string mUrlToFindAppStoreLink = "http://dev.studio.example/pyramid/AppStore/AppStoreLink.txt";
	
	//Opens a browser and navigates to the appstore
  private IEnumerator downloadTextFile()
 {
		// Wait for download to complete
		yield return mDownload;
		// An empty download is only logged; the empty text is still passed to OpenURL.
		if(mDownload.text.Length <= 0)
		{
			 Debug.Log("COULD NOT FIND LINK TO APPSTORE");	
		}
		else
		{
			Debug.Log("LINK TO APPSTORE FOUND");
		}
		Application.OpenURL(mDownload.text);
		mDownload.Dispose();
		mDownload = null;
		
		// Removes only this component; its game object stays.
		Destroy(this);
    
 }
 
 /// <summary>
 /// Call once per link request: a second call replaces mDownload while the first coroutine may
 /// still be waiting on it.
 /// </summary>
 public void LinkToAppStore()
 {
  mDownload = new WWW(mUrlToFindAppStoreLink);
  StartCoroutine(downloadTextFile());
 }
 
 ~AppStoreLinker()
	{
		Dispose(false);
	}
	
	public void Dispose()
	{
		Dispose(true);
		System.GC.SuppressFinalize(this);
	}
	
	/// <summary>
	/// The finalizer passes false, so it leaves the WWW alone; only an explicit Dispose releases
	/// it.
	/// </summary>
	private void Dispose(bool disposing)
	{
		if(disposing)
		{
			if(mDownload != null)
			{
				mDownload.Dispose();
				mDownload = null;
			}
		}
	}
}
