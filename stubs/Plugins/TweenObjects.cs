// Stands in for the tween library's tween entries: BaseTweenObject and the position, scale, rotation, alpha and sprite-alpha tweens held by UnityTween.
using UnityEngine;

public abstract class BaseTweenObject
{
	public delegate void TweenCompleteDelegate();
	public delegate void TweenUpdateDelegate();

	public float delay;
	public float totalTime;
	public Ease ease;
	public TweenCompleteDelegate tweenCompleteDelegate;
	public TweenUpdateDelegate tweenUpdateDelegate;

	private bool mActive;
	private bool mFinished;

	public void SetTweenCompleteDelegate(TweenCompleteDelegate del)
	{
		tweenCompleteDelegate = del;
	}

	internal bool IsFinished
	{
		get { return mFinished; }
	}

	internal void Reset()
	{
		mActive = false;
		mFinished = false;
	}

	/// <summary>
	/// Brings the entry to the given clock time. The start value is taken when the delay has passed;
	/// the update delegate runs after each value written, the complete delegate after the last one.
	/// </summary>
	internal void Step(UnityTween tween, float time)
	{
		if (mFinished || time < delay)
		{
			return;
		}
		if (!mActive)
		{
			mActive = true;
			TakeStartValue(tween);
		}

		float ratio = totalTime > 0f ? Mathf.Clamp01((time - delay) / totalTime) : 1f;
		// The last step lands exactly on the target.
		SetValue(tween, ratio >= 1f ? 1f : Equations.ChangeFloat(ratio, 0f, 1f, 1f, ease));
		if (tweenUpdateDelegate != null)
		{
			tweenUpdateDelegate();
		}

		if (ratio >= 1f)
		{
			mFinished = true;
			if (tweenCompleteDelegate != null)
			{
				tweenCompleteDelegate();
			}
		}
	}

	protected abstract void TakeStartValue(UnityTween tween);

	/// <summary>
	/// Writes start + (target - start) * eased.
	/// </summary>
	protected abstract void SetValue(UnityTween tween, float eased);
}

/// <summary>
/// Tweens transform.position (world).
/// </summary>
public class TweenPositionObject : BaseTweenObject
{
	public Vector3 tweenValue;

	private Vector3 mStartValue;

	protected override void TakeStartValue(UnityTween tween)
	{
		mStartValue = tween.transform.position;
	}

	protected override void SetValue(UnityTween tween, float eased)
	{
		tween.transform.position = mStartValue + (tweenValue - mStartValue) * eased;
	}
}

/// <summary>
/// Tweens transform.localScale.
/// </summary>
public class TweenScaleObject : BaseTweenObject
{
	public Vector3 tweenValue;

	private Vector3 mStartValue;

	protected override void TakeStartValue(UnityTween tween)
	{
		mStartValue = tween.transform.localScale;
	}

	protected override void SetValue(UnityTween tween, float eased)
	{
		tween.transform.localScale = mStartValue + (tweenValue - mStartValue) * eased;
	}
}

/// <summary>
/// Tweens the Euler angles, in degrees.
/// </summary>
public class TweenRotationObject : BaseTweenObject
{
	public Vector3 tweenValue;

	private Vector3 mStartValue;

	protected override void TakeStartValue(UnityTween tween)
	{
		mStartValue = tween.eulerAngles;
	}

	protected override void SetValue(UnityTween tween, float eased)
	{
		tween.eulerAngles = mStartValue + (tweenValue - mStartValue) * eased;
	}
}

/// <summary>
/// Tweens the alpha of the GameObject's renderer material, keeping its RGB.
/// </summary>
public class TweenAlphaObject : BaseTweenObject
{
	public float tweenValue;

	private float mStartValue;

	protected override void TakeStartValue(UnityTween tween)
	{
		mStartValue = tween.renderer.material.color.a;
	}

	protected override void SetValue(UnityTween tween, float eased)
	{
		Color color = tween.renderer.material.color;
		color.a = mStartValue + (tweenValue - mStartValue) * eased;
		tween.renderer.material.color = color;
	}
}

/// <summary>
/// Tweens the alpha of a sprite, keeping its RGB.
/// </summary>
public class TweenSpriteAlphaObject : BaseTweenObject
{
	public float tweenValue;
	// When set, the alpha jumps to it as the entry starts; left unset (NaN), the entry starts from
	// the sprite's current alpha.
	public float startValue = float.NaN;

	private Sprite mSprite;
	private float mStartValue;

	public TweenSpriteAlphaObject(Sprite sprite)
	{
		mSprite = sprite;
	}

	protected override void TakeStartValue(UnityTween tween)
	{
		mStartValue = float.IsNaN(startValue) ? mSprite.color.a : startValue;
	}

	protected override void SetValue(UnityTween tween, float eased)
	{
		Color color = mSprite.color;
		color.a = mStartValue + (tweenValue - mStartValue) * eased;
		mSprite.SetColor(color);
	}
}
