/*
 * Holds a done flag and a progress value, starting false and zero, that one component writes and
 * others read back.
 */
using UnityEngine;

public class LoadingScreenWaitableObject : MonoBehaviour {
	private bool mIsDoneLoading = false;
	private float mProgress = 0;
	
	public bool IsDoneLoading()
	{
		return mIsDoneLoading;
	}
	public float GetProgress()
	{
		return mProgress;
	}
	public void SetDoneLoaded(bool isDone)
	{
		mIsDoneLoading = isDone;
	}
	public void SetProgress(float p)
	{
		mProgress = p; 
	}

}
