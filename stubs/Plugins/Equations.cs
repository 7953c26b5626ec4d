// Stands in for the tween library's easing: the Ease enum, Equations.ChangeFloat with Penner's curves, and the library's IxdaLio namespace.
using System;
using UnityEngine;

namespace IxdaLio
{
}

public enum Ease
{
	Linear,
	EaseInSine,
	EaseOutSine,
	EaseInOutSine,
	EaseInExpo,
	EaseInBounce,
	EaseOutBounce
}

public static class Equations
{
	/// <summary>
	/// The eased value at time t of a change c from b over duration d.
	/// </summary>
	public static float ChangeFloat(float t, float b, float c, float d, Ease e)
	{
		switch (e)
		{
			case Ease.EaseInSine:
				return -c * Mathf.Cos(t / d * (Mathf.PI / 2f)) + c + b;
			case Ease.EaseOutSine:
				return c * Mathf.Sin(t / d * (Mathf.PI / 2f)) + b;
			case Ease.EaseInOutSine:
				return -c / 2f * (Mathf.Cos(Mathf.PI * t / d) - 1f) + b;
			case Ease.EaseInExpo:
				return t == 0f ? b : c * (float)Math.Pow(2.0, 10.0 * (t / d - 1f)) + b;
			case Ease.EaseInBounce:
				return c - EaseOutBounce(d - t, 0f, c, d) + b;
			case Ease.EaseOutBounce:
				return EaseOutBounce(t, b, c, d);
			default:
				return c * t / d + b;
		}
	}

	private static float EaseOutBounce(float t, float b, float c, float d)
	{
		t /= d;
		if (t < 1f / 2.75f)
		{
			return c * (7.5625f * t * t) + b;
		}
		if (t < 2f / 2.75f)
		{
			t -= 1.5f / 2.75f;
			return c * (7.5625f * t * t + 0.75f) + b;
		}
		if (t < 2.5f / 2.75f)
		{
			t -= 2.25f / 2.75f;
			return c * (7.5625f * t * t + 0.9375f) + b;
		}
		t -= 2.625f / 2.75f;
		return c * (7.5625f * t * t + 0.984375f) + b;
	}
}
