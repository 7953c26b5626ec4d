// Stands in for the tween library's UnityTween component: five arrays of delayed, eased tweens on one GameObject, run on one clock.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every entry of every array runs in parallel on one clock that starts at Start(). An entry waits
/// for its delay, takes its start value from the GameObject, then moves to tweenValue over
/// totalTime. With loopArray, the clock starts over once every entry has finished.
/// </summary>
public class UnityTween : MonoBehaviour
{
	public TweenPositionObject[] positions = new TweenPositionObject[0];
	public TweenScaleObject[] scales = new TweenScaleObject[0];
	public TweenRotationObject[] rotations = new TweenRotationObject[0];
	public TweenAlphaObject[] alphas = new TweenAlphaObject[0];
	public TweenSpriteAlphaObject[] spriteAlphas = new TweenSpriteAlphaObject[0];
	public bool loopArray;

	private float mTime;
	private bool mStarted;
	private int mStartCount;
	// A transform's rotation cannot be read back here, so the angles last written by rotation
	// tweens are kept; the GameObject is taken to start unrotated.
	private Vector3 mEulerAngles;

	internal Vector3 eulerAngles
	{
		get { return mEulerAngles; }
		set
		{
			mEulerAngles = value;
			transform.eulerAngles = value;
		}
	}

	/// <summary>
	/// Unity's start message, and also called by hand to play the arrays again from the beginning.
	/// </summary>
	public void Start()
	{
		mTime = 0f;
		mStarted = true;
		mStartCount++;
		foreach (BaseTweenObject entry in Entries())
		{
			entry.Reset();
		}
	}

	/// <summary>
	/// False until started; then true once every entry has finished, at once for empty arrays.
	/// </summary>
	public bool IsTweenCompleted()
	{
		if (!mStarted)
		{
			return false;
		}
		foreach (BaseTweenObject entry in Entries())
		{
			if (!entry.IsFinished)
			{
				return false;
			}
		}
		return true;
	}

	void Update()
	{
		if (!mStarted)
		{
			return;
		}
		mTime += Time.deltaTime;

		int startCount = mStartCount;
		foreach (BaseTweenObject entry in Entries())
		{
			entry.Step(this, mTime);
			// A handler restarted the component, maybe with new arrays: this step is over.
			if (mStartCount != startCount)
			{
				return;
			}
		}

		if (loopArray && IsTweenCompleted())
		{
			Start();
		}
	}

	private List<BaseTweenObject> Entries()
	{
		List<BaseTweenObject> entries = new List<BaseTweenObject>();
		entries.AddRange(positions);
		entries.AddRange(scales);
		entries.AddRange(rotations);
		entries.AddRange(alphas);
		entries.AddRange(spriteAlphas);
		return entries;
	}
}
