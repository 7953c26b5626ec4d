/*
 * Wraps one animated sprite with a list of scheduled animations: sprite animations, and alpha,
 * rotation, scale and translation tweens. Tweens are grouped by caller-chosen integer ID into one
 * UnityTween component per ID. Each Add call builds a private Animation record with a
 * random-interval timer; tween adds also append one entry to the matching array of that ID's
 * component. Init must come before any Add because the adds use mSprite. Update advances every
 * record each frame and, when a record's interval elapses, restarts its tween or plays its sprite
 * animation once, plus an optional sound. Equal minimum and maximum at or below zero mean play
 * looping now instead of scheduling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MenuGUIAnimatedObject
{
	/// <summary>
	/// Schedule record for one animation: elapsed seconds since the last Reset compared with an
	/// integer threshold drawn from its frequency range.
	/// </summary>
	private class Animation
	{
		public enum AnimationType
		{
			Sprite,
			Tween,
			None
		}

		/// <summary>
		/// -1 means the record has no tween; sprite animation records keep this value.
		/// </summary>
		private int mTweenComponentID = -1;
		private string mAnimationName;
		private AnimationType mAnimationType = AnimationType.None;

		/// <summary>
		/// Set true only by InitTweenComponent, and only for the record whose add created the
		/// component; later records sharing that ID stay false, and Update restarts tweens only
		/// through records where it is true.
		/// </summary>
		private bool mHasTweenComponent = false;
		private bool mIsTweenLoop = false;
		private string mSoundName;

		private int mMinFrequency;
		private int mMaxFrequency;
		private int mNextTrigger;
		/// <summary>
		/// Seconds summed from Time.deltaTime since the last Reset.
		/// </summary>
		private float mReferenceTime;

		public Animation()
		{
		}

		public void Init(int minFrequency, int maxFrequency)
		{
			mMinFrequency = minFrequency;
			mMaxFrequency = maxFrequency;
			Reset();
		}

		public void Init(string animationName, int minFrequency, int maxFrequency)
		{
			mAnimationName = animationName;
			mAnimationType = AnimationType.Sprite;

			Init(minFrequency, maxFrequency);
		}

		public void Init(int tweenComponentID, int minFrequency, int maxFrequency)
		{
			mTweenComponentID = tweenComponentID;
			mAnimationType = AnimationType.Tween;

			Init(minFrequency, maxFrequency);
		}

		public void Reset()
		{
			// The int overload of Random.Range excludes its upper bound: 3 and 6 give 3, 4 or 5
			// seconds, and equal bounds give that value.
			mNextTrigger = UnityEngine.Random.Range(mMinFrequency, mMaxFrequency);
			mReferenceTime = 0f;
		}

		public void Update()
		{
			mReferenceTime += Time.deltaTime;
		}

		public bool IsTimeReached()
		{
			// A float sum compared with an int threshold; a threshold of 0 or less is reached on
			// the first Update.
			if(mReferenceTime >= mNextTrigger)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public string AnimationName
		{
			get{return mAnimationName;}
			set{mAnimationName = value;}
		}

		public string SoundName
		{
			get{return mSoundName;}
			set{mSoundName = value;}
		}

	    public bool IsTweenAnimation
	    {
	    	get{return mAnimationType == AnimationType.Tween;}
	    }

	    public bool IsSpriteAnimation
	    {
	    	get{return mAnimationType == AnimationType.Sprite;}
	    }

	    public int TweenComponentID
	    {
	    	get{return mTweenComponentID;}
	    	set{mTweenComponentID = value;}
	    }

    	public bool HasTweenComponent
    	{
    		get{return mHasTweenComponent;}
    		set{mHasTweenComponent = value;}
    	}

    	public bool IsTweenLoop
    	{
    		get{return mIsTweenLoop;}
    		set{mIsTweenLoop = value;}
    	}
	}

	private Sprite mSprite;
	private int mZIndex;

	/// <summary>
	/// Created only by the pivot overload of AddRotationAnimation; once set, it becomes the
	/// sprite's parent and is what SetParent and GetGameObject act on.
	/// </summary>
	GameObject mPivotObject;
	
	private List<Animation> mAnimationArray = new List<Animation>();
	/// <summary>
	/// Add calls that reuse an ID share one component and append to its arrays, so all their
	/// entries start together.
	/// </summary>
	private Dictionary<int, UnityTween> mTweenArray = new Dictionary<int, UnityTween>();

	private Vector2 mInitialPosition = Vector2.zero;

	public Dictionary<int, UnityTween> TweenArray
	{
		get{return mTweenArray;}
	}

	public Sprite sprite
	{
		get{return mSprite;}
	}

	public MenuGUIAnimatedObject()
	{

	}

	public void Init(string spriteName, Vector2 pos, int drawLayer, int zIndex)
	{
		mInitialPosition = pos;
		mZIndex = zIndex;
		mSprite = SpriteSet.InstanciateAnimatedSprite(spriteName);
		mSprite.hidden = false;
		mSprite.SetPosition(mInitialPosition);
		mSprite.SetDrawLayer(drawLayer);
		mSprite.SetZ(mZIndex);
	}

	public void Init(string spriteName, Vector2 pos, int drawLayer, int zIndex, Vector3 initialRotation)
	{
		Init(spriteName, pos, drawLayer, zIndex);
		// Applied after Init so the rotation is set on the sprite's already created client
		// transform.
		mSprite.client.transform.eulerAngles = initialRotation;
	}

	public void Update()
	{
		foreach(Animation av in mAnimationArray)
		{
			av.Update();
			if(av.IsTimeReached())
			{
				av.Reset();

				// Looping tweens were already started when added and are skipped here; a tween
				// record without its own component falls through, and since it has no animation
				// name nothing happens.
				if(av.IsTweenAnimation && av.HasTweenComponent && !av.IsTweenLoop)
				{
					
					// Scheduled tweens were disabled when added, so the component is re-enabled
					// before each restart.
					mTweenArray[av.TweenComponentID].enabled = true;
					mTweenArray[av.TweenComponentID].Start();

					if(!String.IsNullOrEmpty(av.SoundName))
					{
						AudioManager.PlaySFX(av.SoundName);
					}
				}
				else if(!String.IsNullOrEmpty(av.AnimationName))
				{
					// false plays the animation once, whereas the looping case in
					// AddSpriteAnimation passes true.
					mSprite.PlayAnim(av.AnimationName, false);
					
					if(!String.IsNullOrEmpty(av.SoundName))
					{
						AudioManager.PlaySFX(av.SoundName);
					}
				}
			}
		}
		// Applies this frame's sprite changes after all records are processed.
		mSprite.Transform();
	}
	
	public void AddSpriteAnimation(string animationName, int minFrequency, int maxFrequency)
	{
		// The loop case creates no record, so Update never touches it and the name-based
		// PlaySoundOnAnimStart cannot find it.
		if(minFrequency == maxFrequency && minFrequency <= 0)
		{
			mSprite.PlayAnim(animationName, true);
		}
		else
		{
			Animation av = new Animation();
			av.Init(animationName, minFrequency, maxFrequency);
			mAnimationArray.Add(av);
		}
	}

	/// <summary>
	/// A component is added only for a new ID; an existing ID reuses its component even if
	/// tweenObject is a different object.
	/// </summary>
	private void InitTweenComponent(Animation av, GameObject tweenObject)
	{
		//Add a Tween Component if necessary
		if(!mTweenArray.ContainsKey(av.TweenComponentID))
		{
			mTweenArray[av.TweenComponentID] = tweenObject.AddComponent<UnityTween>();
			av.HasTweenComponent = true;
		}
	}

	public void AddAlphaAnimation(int tweenComponentID, float alphaFinalValue, float tweenDelay, float tweenTotalTime, Ease easeEffect,
								  int minFrequency, int maxFrequency)
	{
		Animation av = new Animation();
		av.Init(tweenComponentID, minFrequency, maxFrequency);
		InitTweenComponent(av, mSprite.GetGameObject());

		TweenSpriteAlphaObject[] alphas = mTweenArray[av.TweenComponentID].spriteAlphas;

		//Resize the array of tween to add this alpha animation
		if(alphas.Length > 0)
		{
			// Grows by one while keeping existing entries: two entries become a three-slot array,
			// and the new tween fills index 2.
			alphas = (TweenSpriteAlphaObject[])ResizeArray(alphas, alphas.Length + 1);
		}
		else
		{
			alphas = new TweenSpriteAlphaObject[1];
		}

		// The alpha entry is built for mSprite.
		TweenSpriteAlphaObject tso = new TweenSpriteAlphaObject(mSprite);
		tso.delay = tweenDelay;
		tso.ease = easeEffect;
		tso.totalTime = tweenTotalTime;
		tso.tweenValue = alphaFinalValue;

		alphas[alphas.Length - 1] = tso;
		mTweenArray[av.TweenComponentID].spriteAlphas = alphas;

		// enabled and loopArray apply to the whole component, so the last add for a shared ID sets
		// them for all its entries.
		if(minFrequency == maxFrequency && minFrequency <= 0)
		{
			mTweenArray[av.TweenComponentID].enabled = true;
			mTweenArray[av.TweenComponentID].loopArray = true;
			mTweenArray[av.TweenComponentID].Start();
			av.IsTweenLoop = true;
		}
		else
		{
			mTweenArray[av.TweenComponentID].enabled = false;
			mTweenArray[av.TweenComponentID].loopArray = false;
		}

		mAnimationArray.Add(av);
	}
	public void AddAlphaAnimation(int tweenComponentID, float alphaFinalValue, float tweenDelay, float tweenTotalTime, Ease easeEffect)
	{
		// -1, -1 takes the looping path.
		AddAlphaAnimation(tweenComponentID, alphaFinalValue, tweenDelay, tweenTotalTime, easeEffect, -1, -1);
	}

	public void AddRotationAnimation(int tweenComponentID, Vector3 finalRotationValues, float tweenDelay, float tweenTotalTime, Ease easeEffect,
									 int minFrequency, int maxFrequency, Vector2 pivotPosition)
	{
		// Each call replaces mPivotObject. The pivot starts at the sprite's position and z under
		// the sprite's current parent; the sprite is then reparented under it at local offset
		// (−pivot.x, pivot.y), so rotating the pivot swings the sprite around that point.
		mPivotObject = new GameObject("SpriteRotation" + tweenComponentID);
		mPivotObject.transform.position = mSprite.GetPosition();
		mPivotObject.transform.position += new Vector3(0, 0, mSprite.GetZ());
		// The pivot takes the sprite's old parent before the sprite is moved under it, so the pair
		// stays where the sprite was.
		mPivotObject.transform.parent = mSprite.client.transform.parent.transform;
		
		mSprite.client.transform.parent = mPivotObject.transform;
		mSprite.client.transform.localPosition = new Vector3(-pivotPosition.x, pivotPosition.y, 0);

		Animation av = new Animation();
		av.Init(tweenComponentID, minFrequency, maxFrequency);
		// In this overload the tween component sits on the pivot, not on the sprite.
		InitTweenComponent(av, mPivotObject);

		TweenRotationObject[] rotations = mTweenArray[av.TweenComponentID].rotations;
		
		//Resize the array of tween to add this rotation animation
		if(rotations.Length > 0)
		{
			rotations = (TweenRotationObject[])ResizeArray(rotations, rotations.Length + 1);
		}
		else
		{
			rotations = new TweenRotationObject[1];
		}

		TweenRotationObject tro = new TweenRotationObject();
		tro.delay = tweenDelay;
		tro.ease = easeEffect;
		tro.totalTime = tweenTotalTime;
		tro.tweenValue = finalRotationValues;

		rotations[rotations.Length - 1] = tro;
		mTweenArray[av.TweenComponentID].rotations = rotations;

		if(minFrequency == maxFrequency && minFrequency <= 0)
		{
			mTweenArray[av.TweenComponentID].enabled = true;
			mTweenArray[av.TweenComponentID].loopArray = true;
			mTweenArray[av.TweenComponentID].Start();
			av.IsTweenLoop = true;
		}
		else
		{
			mTweenArray[av.TweenComponentID].enabled = false;
			mTweenArray[av.TweenComponentID].loopArray = false;
		}

		mAnimationArray.Add(av);
	}

	public void AddRotationAnimation(int tweenComponentID, Vector3 finalRotationValues, float tweenDelay, float tweenTotalTime, Ease easeEffect,
									 int minFrequency, int maxFrequency)
	{
		Animation av = new Animation();
		av.Init(tweenComponentID, minFrequency, maxFrequency);
		// Without a pivot, the sprite's own GameObject rotates.
		InitTweenComponent(av, mSprite.GetGameObject());

		TweenRotationObject[] rotations = mTweenArray[av.TweenComponentID].rotations;
		
		//Resize the array of tween to add this rotation animation
		if(rotations.Length > 0)
		{
			rotations = (TweenRotationObject[])ResizeArray(rotations, rotations.Length + 1);
		}
		else
		{
			rotations = new TweenRotationObject[1];
		}

		TweenRotationObject tro = new TweenRotationObject();
		tro.delay = tweenDelay;
		tro.ease = easeEffect;
		tro.totalTime = tweenTotalTime;
		tro.tweenValue = finalRotationValues;

		rotations[rotations.Length - 1] = tro;
		mTweenArray[av.TweenComponentID].rotations = rotations;

		if(minFrequency == maxFrequency && minFrequency <= 0)
		{
			mTweenArray[av.TweenComponentID].enabled = true;
			mTweenArray[av.TweenComponentID].loopArray = true;
			mTweenArray[av.TweenComponentID].Start();
			av.IsTweenLoop = true;
		}
		else
		{
			mTweenArray[av.TweenComponentID].enabled = false;
			mTweenArray[av.TweenComponentID].loopArray = false;
		}

		mAnimationArray.Add(av);
	}

	public void AddRotationAnimation(int tweenComponentID, Vector3 finalRotationValues, float tweenDelay, float tweenTotalTime, Ease easeEffect)
	{
		AddRotationAnimation(tweenComponentID, finalRotationValues, tweenDelay, tweenTotalTime, easeEffect, -1, -1);
	}

	public void AddScaleAnimation(int tweenComponentID, Vector3 finalScaleValues, float tweenDelay, float tweenTotalTime, Ease easeEffect,
								  int minFrequency, int maxFrequency)
	{
		Animation av = new Animation();
		av.Init(tweenComponentID, minFrequency, maxFrequency);
		InitTweenComponent(av, mSprite.GetGameObject());

		TweenScaleObject[] scales = mTweenArray[av.TweenComponentID].scales;

		//Resize the array of tween to add this scale animation
		if(scales.Length > 0)
		{
			scales = (TweenScaleObject[])ResizeArray(scales, scales.Length + 1);
		}
		else
		{
			scales = new TweenScaleObject[1];
		}

		TweenScaleObject sco = new TweenScaleObject();
		sco.delay = tweenDelay;
		sco.ease = easeEffect;
		sco.totalTime = tweenTotalTime;
		sco.tweenValue = finalScaleValues;

		scales[scales.Length - 1] = sco;
		mTweenArray[av.TweenComponentID].scales = scales;

		if(minFrequency == maxFrequency && minFrequency <= 0)
		{
			mTweenArray[av.TweenComponentID].enabled = true;
			mTweenArray[av.TweenComponentID].loopArray = true;
			mTweenArray[av.TweenComponentID].Start();
			av.IsTweenLoop = true;
		}
		else
		{
			mTweenArray[av.TweenComponentID].enabled = false;
			mTweenArray[av.TweenComponentID].loopArray = false;
		}

		mAnimationArray.Add(av);
	}
	public void AddScaleAnimation(int tweenComponentID, Vector3 finalScaleValues, float tweenDelay, float tweenTotalTime, Ease easeEffect)
	{
		AddScaleAnimation(tweenComponentID, finalScaleValues, tweenDelay, tweenTotalTime, easeEffect, -1, -1);
	}

	public void AddTranslationAnimation(int tweenComponentID, Vector2 translation, float tweenDelay, float tweenTotalTime, Ease easeEffect,
										int minFrequency, int maxFrequency)
	{
		Animation av = new Animation();
		av.Init(tweenComponentID, minFrequency, maxFrequency);
		InitTweenComponent(av, mSprite.GetGameObject());

		TweenPositionObject[] translations = mTweenArray[av.TweenComponentID].positions;

		//Resize the array of tween to add this translation animation
		if(translations.Length > 0)
		{
			translations = (TweenPositionObject[])ResizeArray(translations, translations.Length + 1);
		}
		else
		{
			translations = new TweenPositionObject[1];
		}

		TweenPositionObject tro = new TweenPositionObject();
		tro.delay = tweenDelay;
		tro.ease = easeEffect;
		tro.totalTime = tweenTotalTime;
		// The target is absolute: current centre plus translation, with y negated and the sprite's
		// z. Centre (100, 50) with translation (0, 20) gives (100, −70, z).
		tro.tweenValue = new Vector3(mSprite.GetCenterPosition().x + translation.x,
									-(mSprite.GetCenterPosition().y + translation.y), 
									mSprite.GetZ());
		// Redraws the sprite on each tween step; Scroll replaces this delegate with its own.
		tro.tweenUpdateDelegate = new BaseTweenObject.TweenUpdateDelegate(mSprite.Transform);

		translations[translations.Length - 1] = tro;
		mTweenArray[av.TweenComponentID].positions = translations;

		// As in the other tween adders, equal bounds that are zero or below start the tween
		// looping right away, including the -1, -1 default of the overload.
		if(minFrequency == maxFrequency && minFrequency <= 0)
		{
			mTweenArray[av.TweenComponentID].enabled = true;
			mTweenArray[av.TweenComponentID].loopArray = true;
			mTweenArray[av.TweenComponentID].Start();
			av.IsTweenLoop = true;
		}
		else
		{
			mTweenArray[av.TweenComponentID].enabled = false;
			mTweenArray[av.TweenComponentID].loopArray = false;
		}
		
		mAnimationArray.Add(av);
	}

	public void AddTranslationAnimation(int tweenComponentID, Vector3 translation, float tweenDelay, float tweenTotalTime, Ease easeEffect)
	{
		// The Vector3 argument converts to Vector2 for the main overload, so its z is dropped.
		AddTranslationAnimation(tweenComponentID, translation, tweenDelay, tweenTotalTime, easeEffect, -1, -1);
	}

	/// <summary>
	/// Makes an array of the same element type and copies min(old, new) elements, so a smaller size
	/// truncates.
	/// </summary>
	private static Array ResizeArray(Array oldArray, int newSize) 
	{ 
   		int oldSize = oldArray.Length; 
   		Type elementType = oldArray.GetType().GetElementType(); 
   		Array newArray = Array.CreateInstance(elementType, newSize); 
		
   		int preserveLength = Math.Min(oldSize, newSize); 
		
   		if (preserveLength > 0) 
      		Array.Copy (oldArray, newArray, preserveLength); 
			
   		return newArray; 
	}
	
	public void SetParent(GameObject parent)
	{
		// With a pivot, the pivot carries the sprite, so the pivot is reparented instead.
		if(null == mPivotObject)
		{
			mSprite.client.transform.parent = parent.transform;
		}
		else
		{
			mPivotObject.transform.parent = parent.transform;
		}
	}

	public GameObject GetGameObject()
	{
		if(null == mPivotObject)
		{
			return mSprite.GetGameObject();
		}
		else
		{
			return mPivotObject;
		}
	}

	public void SetTweenCompleteDelegate(int tweenID, int arrayIndex, BaseTweenObject.TweenCompleteDelegate del)
	{
		// Reaches only the translation entries: arrayIndex indexes the positions array of
		// component tweenID.
		mTweenArray[tweenID].positions[arrayIndex].SetTweenCompleteDelegate(del);
	}

	public void StopAnimation(string animName)
	{
		// Scroll calls this when its translation tween completes.
		mSprite.StopAnim();
	}

	public void PlaySoundOnAnimStart(int tweenID, string soundName)
	{
		// Sounds play only when Update triggers a record, so looping tweens never play them;
		// sprite records carry ID -1, so a tweenID of -1 matches them.
		foreach(Animation av in mAnimationArray)
		{
			if(av.TweenComponentID == tweenID)
			{
				av.SoundName = soundName;
			}
		}
	}
	public void PlaySoundOnAnimStart(string animName, string soundName)
	{
		foreach(Animation av in mAnimationArray)
		{
			if(av.AnimationName == animName)
			{
				av.SoundName = soundName;
			}
		}
	}
}
