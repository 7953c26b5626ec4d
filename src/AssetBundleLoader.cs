using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent (typeof(LoadingScreenWaitableObject))]
public class AssetBundleLoader : MonoBehaviour, IDisposable
{
	/// <summary>
	/// BundleName must be one of these keys, or every lookup below throws KeyNotFoundException.
	/// </summary>
	private Dictionary <string, int> dlcArrayIndex = new Dictionary <string, int>()
	{
		{"FullGame",    0},
		{"DLC0",        1},
	};
	
    public string BundleName = string.Empty;
	
	
	private WWW download;
    AssetBundle m_AssetBundle;
    string m_BundleName;
    float m_progress;
    bool m_isLoaded;
	
	
	public static string webBundleLocation = "http://assets.example/pyramid/AssetBundles/PC/";
	
    public AssetBundle Bundle
    {
        get
        {
            return m_AssetBundle;
        }
    }

    public bool DoneLoading
    {
        get
        {
            return m_isLoaded;
        }
    }

    public float LoadingProgress
    {
        get
        {
            return m_progress;
        }
    }
	
	
	private IEnumerator downloadAssetBundle()
	{
		// Wait for download to complete
		yield return download;

		// Assign
		m_AssetBundle = download.assetBundle;

		// Both outcomes still mark loading done, so the loading screen never waits on a failed
		// bundle.
		if(m_AssetBundle == null)
		{
			Debug.Log ("ASSET BUNDLE DOWNLOAD FAILED");
		}
		else
		{
			Debug.Log ("ASSET BUNDLE DOWNLOADED");
			
			// Cache the bundle
			CacheAssetBundle ();
			
			
			// Set only after the write above returns, so a cache write that throws leaves the flag
			// unset and the bundle is fetched from the web next time.
			SaveGameGlobals.Instance.DLCCached[dlcArrayIndex[BundleName]] = 1;
		}
		
		// Update Loading Screen Progress
		m_progress = download.progress;

		// Set Loaded to true
		m_isLoaded = true;
		
		// Update Waitable Object
		this.GetComponent <LoadingScreenWaitableObject> ().SetDoneLoaded (true);

		// Release memory of WWW download
		download.Dispose();
		download = null;
	}
	
	
	
	private IEnumerator loadAssetBundle()
	{
		// Wait for download to complete
		yield return download;

		// Assign
		m_AssetBundle = download.assetBundle;

		if(m_AssetBundle == null)
		{
			Debug.Log ("ASSET BUNDLE LOADING FAILED");
		}
		else 
		{
			Debug.Log ("ASSET BUNDLE LOADED");
		}
		
		// Update Loading Screen Progress
		m_progress = download.progress;

		// Set Loaded to true
		m_isLoaded = true;
		
		// Update Waitable Object
		this.GetComponent <LoadingScreenWaitableObject> ().SetDoneLoaded (true);

		// Release memory of WWW download
		download.Dispose();
		download = null;
	}
	
	
	
	private bool BundleExists ()
	{
		String path = PlatformConfig.GetDocumentsPath() + "/" + m_BundleName + ".assetbundle";
		
		return System.IO.File.Exists(path);
	}
	
	public void LoadAssetBundle()
	{
		m_BundleName = BundleName;
		
		// A bundle counts as local only if the file exists and its cached flag is 1, so a file
		// without the flag is downloaded again.
		bool local = BundleExists () && SaveGameGlobals.Instance.DLCCached [dlcArrayIndex[BundleName]] == 1;
		
		string pathLocation = (local) ?
			"file://" + PlatformConfig.GetDocumentsPath () + "/" :
			webBundleLocation;
		
		String path = pathLocation + m_BundleName + ".assetbundle";
		
		
		Debug.Log ("Loading assetBundle From: " + path);
		
		// Create download
		download = new WWW(path);
		
		if(local)
		{
			StartCoroutine(loadAssetBundle());
		}
		else
		{
			StartCoroutine(downloadAssetBundle());
		}
	}
	
	
	private void CacheAssetBundle ()
	{
		String path = PlatformConfig.GetDocumentsPath () + "/" + m_BundleName + ".assetbundle";
		
		// FileMode.Create overwrites any earlier cached file of the same name.
		System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Create);
		fs.Write(download.bytes, 0, download.bytes.Length);	
		fs.Close ();
		
		Debug.Log ("Cache saved: " + path);
	}
	
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
	
	// Use this for initialization
	void Start () 
	{
		// Unpurchased content never starts a load, so DoneLoading stays false.
		if(SaveGameGlobals.Instance.DLCPurchased[dlcArrayIndex[BundleName]] == 1)
		{
			LoadAssetBundle ();
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(download != null)
		{
			m_progress = download.progress;
			this.GetComponent <LoadingScreenWaitableObject> ().SetProgress (download.progress);
		}
	}
	
	/// <summary>
	///  For proper memory management
	/// </summary>
	void OnDisable()
    {
		// Unload(true) also destroys objects already loaded from this bundle.
		if(m_AssetBundle != null)
        {
            m_AssetBundle.Unload(true);
        }
    }
	
	/// <summary>
	///  For proper memory management
	/// </summary>
	~AssetBundleLoader()
	{
		Dispose(false);
	}

	/// <summary>
	///  For proper memory management
	/// </summary>
	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	///  For proper memory management
	/// </summary>
	private void Dispose(bool disposing)
	{

		// On the finalizer path the WWW is left alone, since it may already be finalized.
		if (disposing)
		{
			if (download != null)
			{
				download.Dispose();
				download = null;
			}

		}

	}
}
