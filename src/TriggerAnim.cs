/*
 * Drives animations on animGameObject: an idle loop, a click animation played when it is hit by a
 * raycast, and a random animation fired on a timer. A click or random play can be preceded by a
 * sound. Start begins the idle and arms the timer, and Update restarts the idle whenever nothing
 * is playing, or otherwise fires the random animation once the timer passes mFrequency. Any object
 * in animationConflict that is playing blocks both click and random animations.
 */
using UnityEngine;

public class TriggerAnim : MonoBehaviour {

    public GameObject      animGameObject;
    public string          clickAnimName = string.Empty;
    public string          idleAnimName = string.Empty;
    public string          randomAnimName = string.Empty;
    public string          soundToPlayAtStart = string.Empty;
    public GameObject[]    animationConflict;
    public int             minFrequency;
    public int             maxFrequency;
	public bool			   triggerAtLoading;

    private int            mFrequency;
    private Timer          mTimer = new Timer();


    void Start()
    {
        if (idleAnimName != string.Empty)
        {
            animGameObject.animation.Play(idleAnimName);
        }

        if (randomAnimName != string.Empty)
        {
			if(triggerAtLoading)
			{
				// With triggerAtLoading set, the first random play becomes due after 2 instead of
				// after a random interval.
				mFrequency = 2;
			}
			else
			{
            	// The integer Random.Range excludes its maximum, so a minimum of 5 and a maximum
            	// of 10 give 5 to 9.
            	mFrequency = Random.Range(minFrequency, maxFrequency);
			}
            mTimer.resetTime();
            mTimer.startTime();
        }        
    }

	public void OnHitByRayCast(int nbHits)
	{
        if(!AnimHasConflict() && !animGameObject.animation.IsPlaying(clickAnimName))
        {
            if (string.IsNullOrEmpty(soundToPlayAtStart) == false)
            {
                AudioManager.PlaySFX(soundToPlayAtStart);
            }

			animGameObject.animation.Play(clickAnimName);
        }
	}

	void Update()
    {
        mTimer.Update();

        // Idle takes priority: the random branch is checked only while something is playing or
        // when there is no idle animation.
        if (animGameObject.animation.isPlaying == false && idleAnimName != string.Empty)
        {
			animGameObject.animation.Play(idleAnimName);
        }
        else if (randomAnimName != string.Empty && mTimer.getTime() >= mFrequency && !AnimHasConflict())
        {
            if (string.IsNullOrEmpty(soundToPlayAtStart) == false)
            {
                AudioManager.PlaySFX(soundToPlayAtStart);
            }

			animGameObject.animation.Play(randomAnimName);

            // A new interval is drawn after each play, so random plays are spaced unevenly.
            mFrequency = Random.Range(minFrequency, maxFrequency);

            mTimer.resetTime();
            mTimer.startTime();
        }
    }

    private bool AnimHasConflict()
    {
        // An empty array means there is never a conflict.
        for (int i = 0; i < animationConflict.Length; ++i)
        {
            if(animationConflict[i].animation.isPlaying)
            {
                return true;
            }
        }
        return false;
    }
}
