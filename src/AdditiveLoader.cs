using System.Collections;
using UnityEngine;

/// <summary>
/// Loads a scene additively in the background for the loading screen, reporting its progress in
/// percent and its end through the LoadingScreenWaitableObject beside it, as LoadingTimer does.
/// </summary>
[RequireComponent(typeof(LoadingScreenWaitableObject))]
public class AdditiveLoader : MonoBehaviour {
	private AsyncOperation mLoading;

	public void LoadAsyncAdditiveLevel(string sceneName)
	{
		StartCoroutine(LoadAdditive(sceneName));
	}

	private IEnumerator LoadAdditive(string sceneName)
	{
		mLoading = Application.LoadLevelAdditiveAsync(sceneName);
		yield return mLoading;
		GetComponent<LoadingScreenWaitableObject>().SetDoneLoaded(true);
	}

	void Update()
	{
		if(mLoading != null)
		{
			// AsyncOperation.progress runs from 0 to 1, so 0.5 reports 50.
			GetComponent<LoadingScreenWaitableObject>().SetProgress(mLoading.progress * 100);
		}
	}
}
