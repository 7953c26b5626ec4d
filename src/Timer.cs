using UnityEngine;

/// <summary>
/// Manual stopwatch. The owner calls Update each frame; time only adds up while the timer is
/// started. A new timer is stopped at 0. Further Updates in the same frame add nothing, since the
/// level timer is updated by each reader of ResourceManager.GetProgress.
/// </summary>
public class Timer
{
    private float mTime = 0.0f;
    private float mElapsed = 0.0f;
    private float mScaleFactor = 1.0f;
    private bool mIsRunning = false;
    private int mLastFrame = -1;

    public Timer()
    {
    }

    /// <summary>
    /// Adds this frame's game time, so a paused game (timeScale 0) stops the timer too.
    /// </summary>
    public void Update()
    {
        Add(Time.deltaTime);
    }

    /// <summary>
    /// Adds this frame's unscaled time, so the timer also runs while timeScale is 0. The level
    /// editor uses it.
    /// </summary>
    public void ForceUpdate()
    {
        if (Time.timeScale > 0.0f)
        {
            Add(Time.deltaTime / Time.timeScale);
        }
        else
        {
            Add(Time.fixedDeltaTime);
        }
    }

    private void Add(float frameTime)
    {
        if (mLastFrame == Time.frameCount)
        {
            return;
        }
        mLastFrame = Time.frameCount;
        if (mIsRunning)
        {
            mElapsed = frameTime * mScaleFactor;
            mTime += mElapsed;
        }
        else
        {
            mElapsed = 0.0f;
        }
    }

    public void startTime()
    {
        mIsRunning = true;
    }

    /// <summary>
    /// Stops counting; the total is kept until resetTime.
    /// </summary>
    public void stopTime()
    {
        mIsRunning = false;
    }

    /// <summary>
    /// Back to 0; a running timer keeps running.
    /// </summary>
    public void resetTime()
    {
        mTime = 0.0f;
        mElapsed = 0.0f;
    }

    /// <summary>
    /// Starts the total at a random point in [0, maxSeconds), so timers reset together do not
    /// fire together (markets).
    /// </summary>
    public void resetTimeRandom(float maxSeconds)
    {
        mTime = Random.Range(0.0f, maxSeconds);
        mElapsed = 0.0f;
    }

    /// <summary>
    /// Sets the total, e.g. to restore a progress.
    /// </summary>
    public void forceTime(float seconds)
    {
        mTime = seconds;
    }

    /// <summary>
    /// Seconds counted since the last reset.
    /// </summary>
    public float getTime()
    {
        return mTime;
    }

    /// <summary>
    /// Seconds added by the last Update or ForceUpdate.
    /// </summary>
    public float getElapsed()
    {
        return mElapsed;
    }

    /// <summary>
    /// The timer runs factor times faster from the next Update; 1 is real speed.
    /// </summary>
    public void ChangeScaleFactor(float factor)
    {
        mScaleFactor = factor;
    }

    public bool IsTimerRunning()
    {
        return mIsRunning;
    }

    /// <summary>
    /// Total and running flag, pipe-separated, for the saved game (ComplexAttribute calls these two
    /// by name). The scale factor is not kept: the one timer that changes it, a building's collect
    /// timer, gets it again every frame.
    /// </summary>
    public string Serialize()
    {
        return mTime.ToString(System.Globalization.CultureInfo.InvariantCulture) + '|' + mIsRunning.ToString();
    }

    public void Deserialize(string s)
    {
        string[] split = s.Split('|');
        mTime = (float)TypeConverter.ConvertType(split[0], typeof(float));
        mIsRunning = (bool)TypeConverter.ConvertType(split[1], typeof(bool));
    }
}
