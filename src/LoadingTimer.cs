/*
 * Makes loading last a minimum time. Until that time passes, the sibling waitable object gets the
 * timer's value as a fraction of the minimum; after it, progress is set to 100 and done.
 */
using UnityEngine;

[RequireComponent(typeof(LoadingScreenWaitableObject))]
public class LoadingTimer : MonoBehaviour {
	private float MIN_LOADING_TIME = 2.5f;
	Timer mTimer = new Timer();
	private void Start()
	{
		GameObject goBlocOfDestruct = GameObject.Find("CinematicParamObject");

		if(goBlocOfDestruct != null)
		{
			// The minimum is shorter when a cinematic started the load.
			MIN_LOADING_TIME = 1f;
		}
		
		mTimer.resetTime();
		mTimer.startTime();
	}
	
	void Update()
	{
		mTimer.Update();
		if(mTimer.getTime() > MIN_LOADING_TIME)
		{
			GetComponent<LoadingScreenWaitableObject>().SetProgress(100);
			GetComponent<LoadingScreenWaitableObject>().SetDoneLoaded(true);
		}
		else
		{
			GetComponent<LoadingScreenWaitableObject>().SetProgress(mTimer.getTime()/MIN_LOADING_TIME);
		}
	}
}
