/*
 * Draws two eye sprites over a background sprite and moves each eye toward a target point, held
 * within MAX_RADIUS of that eye's rest centre. Init must run first because every other method uses
 * the sprites it creates. The mode field is never set in Init, so it starts at its enum default,
 * LookAtMouse. SetEyeOffsetFromCenter fixes a static offset, and SetFreeLookingEye makes a follow
 * GameObject that a tween moves between given points at random intervals. Update, called each
 * frame, either tracks the mouse or retargets the tween and tracks the follow object; both routes
 * end in the three-argument RepositionEye.
 */
using System;
using UnityEngine;

public class EyeMovingCharacter
{
	private Vector3 mLeftEyeCenterPosition = Vector3.zero;
	private Vector3 mRightEyeCenterPosition = Vector3.zero;
	private Vector3 mEyeBackgroundPosition = Vector3.zero;

	private Sprite mRightEyeSprite;
	private Sprite mLeftEyeSprite;
	private Sprite mEyeBackgroundSprite;

	private float mZIndex;

	private EyeMovementType mEyeMovementType;

	/// <summary>
	/// Largest distance an eye may move from its rest centre; RepositionEye compares it squared
	/// against the x/y distance only.
	/// </summary>
	private readonly float MAX_RADIUS = 3f;

	private Vector2[] mLookAtPosition;

	/// <summary>
	/// Threshold compared with mTimer.getTime(), drawn by the int overload of Random.Range, whose
	/// upper bound is excluded: min 2 and max 5 give 2, 3 or 4, while equal bounds give that value.
	/// </summary>
	private int mFrequency;
	private int mMinFrequency;
	private int mMaxFrequency;
	private Timer mTimer = new Timer();

	private GameObject mFollowPoint;
	private UnityTween mTweenComponent;
	private int mCurrentLookAtPosition;

	public enum EyeMovementType
	{
		LookAtMouse,
		LookAtPoint,
		LookAtRandomArrayPoints
	}

	public EyeMovingCharacter()
	{}

	public void Init(string rightEyeSpriteName, string leftEyeSpriteName, string eyeBackgroundSpriteName,
					 Vector2 rightEyeCenterPosition, Vector2 leftEyeCenterPosition, Vector2 eyeBackgroudPosition,
					 float zIndex)
	{
		mZIndex = zIndex;
		mRightEyeCenterPosition = rightEyeCenterPosition;
		mLeftEyeCenterPosition = leftEyeCenterPosition;
		mEyeBackgroundPosition = eyeBackgroudPosition;

		mRightEyeSprite = SpriteSet.InstanciateSprite(rightEyeSpriteName);
		mRightEyeSprite.hidden = false;
		mRightEyeSprite.SetCenterPosition(mRightEyeCenterPosition);
		mRightEyeSprite.SetDrawLayer(1);
		// Eyes sit at zIndex + 1 and the background at zIndex + 2, on draw layers 1 and 0; later
		// moves restore zIndex + 1 so this gap holds.
		mRightEyeSprite.SetZ(mZIndex + 1f);
		mRightEyeSprite.Transform();

		mLeftEyeSprite = SpriteSet.InstanciateSprite(leftEyeSpriteName);
		mLeftEyeSprite.hidden = false;
		mLeftEyeSprite.SetCenterPosition(mLeftEyeCenterPosition);
		mLeftEyeSprite.SetDrawLayer(1);
		mLeftEyeSprite.SetZ(mZIndex + 1f);
		mLeftEyeSprite.Transform();

		mEyeBackgroundSprite = SpriteSet.InstanciateSprite(eyeBackgroundSpriteName);
		mEyeBackgroundSprite.hidden = false;
		// The background is placed with SetPosition, not SetCenterPosition as the eyes are, so its
		// position argument is not a centre.
		mEyeBackgroundSprite.SetPosition(mEyeBackgroundPosition);
		mEyeBackgroundSprite.SetDrawLayer(0);
		mEyeBackgroundSprite.SetZ(mZIndex + 2f);
		mEyeBackgroundSprite.Transform();
	}

	public void Update()
	{
		if(mEyeMovementType == EyeMovementType.LookAtMouse)
		{
			RepositionEye(mRightEyeSprite, mRightEyeCenterPosition);
			RepositionEye(mLeftEyeSprite, mLeftEyeCenterPosition);
		}
		else if(mEyeMovementType == EyeMovementType.LookAtRandomArrayPoints)
		{
			mTimer.Update();
			if(mTimer.getTime() >= mFrequency)
			{
				// The random index may repeat the current point; the tween then moves mFollowPoint
				// from wherever it is toward the new target.
				mCurrentLookAtPosition = UnityEngine.Random.Range(0, mLookAtPosition.Length);
				mTweenComponent.positions[0].tweenValue = mLookAtPosition[mCurrentLookAtPosition];
				mTweenComponent.Start();

				// A fresh interval is drawn after each retarget, so the pauses between glances
				// vary.
				mFrequency = UnityEngine.Random.Range(mMinFrequency, mMaxFrequency);
				mTimer.resetTime();
				mTimer.startTime();
			}

			// Runs every frame, not just on retarget, so the eyes follow the follow point smoothly
			// as the tween moves it.
			LookAt(mFollowPoint.transform.position);
		}
	}

	// Redefines the eye sprite position to look at the mouse
	private void RepositionEye(Sprite eyeSprite, Vector3 eyeCenterPosition)
	{
		//Screen To World position for this resolution independent game
		Vector3 screenPosition = GetMouseToScreenPosition();

		RepositionEye(eyeSprite, eyeCenterPosition, screenPosition);
	}

	private Vector3 GetMouseToScreenPosition()
	{
		Camera tmpCamera = Camera.allCameras[0];
		// Uses the first camera in Camera.allCameras and projects the mouse onto its near clip
		// plane.
		Vector3 tmpPosition = tmpCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, tmpCamera.nearClipPlane));

		// y and z are negated so the point uses the same sign convention as the sprite positions;
		// the translation tween in MenuGUIAnimatedObject also negates y.
		return new Vector3(tmpPosition.x, -tmpPosition.y, -tmpPosition.z);
	}

	private void RepositionEye(Sprite eyeSprite, Vector3 eyeCenterPosition, Vector3 screenPosition)
	{
		//Angle between the upward direction of the eye and the target position
		float angle = GetCircleAngle(eyeCenterPosition - new Vector3(0, MAX_RADIUS) - eyeCenterPosition, screenPosition - eyeCenterPosition);

		// The reference vector reduces to (0, -MAX_RADIUS), and Acos only returns 0 to π, so
		// targets left of the centre are mirrored to 2π − angle. A target straight right gives
		// π/2; straight left also gives π/2 from Acos, which becomes 3π/2.
		if(screenPosition.x < eyeCenterPosition.x)
		{
			angle = 2f * Mathf.PI - angle;
		}

		//Limit the mouse position to a closed limit defined by a radius from the middle of the eye
		if(((Vector2)(eyeCenterPosition - screenPosition)).sqrMagnitude > MAX_RADIUS * MAX_RADIUS)
		{
			// For MAX_RADIUS 3, centre (0,0) and target (10,0), the angle is π/2 and the eye goes
			// to (3,0) on the circle's edge.
			eyeSprite.SetCenterPosition(GetCircumferencePoints(MAX_RADIUS, eyeCenterPosition, angle));
		}
		else
		{
			// A target inside the circle is used as is, so the eye sits exactly on it.
			eyeSprite.SetCenterPosition(screenPosition);
		}
		// Restores the eye depth whatever z the target carried.
		eyeSprite.SetZ(mZIndex + 1f);
	}

	/// <summary>
	/// Both eyes get the same target, but each computes its own angle and clamp from its own
	/// centre.
	/// </summary>
	public void LookAt(Vector3 screenPosition)
	{
		RepositionEye(mRightEyeSprite, mRightEyeCenterPosition, screenPosition);
		RepositionEye(mLeftEyeSprite, mLeftEyeCenterPosition, screenPosition);
	}

	/// <summary>
	/// LookAtPoint has no branch in Update, so this offset stays until the mode changes; the offset
	/// is not clamped to MAX_RADIUS.
	/// </summary>
	public void SetEyeOffsetFromCenter(Vector3 eyeOffset)
	{
		mEyeMovementType = EyeMovementType.LookAtPoint;
		mRightEyeSprite.SetCenterPosition(mRightEyeCenterPosition + eyeOffset);
		mRightEyeSprite.SetZ(mZIndex + 1f);
		mLeftEyeSprite.SetCenterPosition(mLeftEyeCenterPosition + eyeOffset);
		mLeftEyeSprite.SetZ(mZIndex + 1f);
	}

	/// <summary>
	/// Needs Init first and at least one position; each call creates a new follow GameObject.
	/// </summary>
	public void SetFreeLookingEye(Vector2[] positions, int minFrequency, int maxFrequency)
	{
		mEyeMovementType = EyeMovementType.LookAtRandomArrayPoints;
		
		mFollowPoint = new GameObject("MovingEyeFollowPoint");

		mLookAtPosition = positions;
		mCurrentLookAtPosition = UnityEngine.Random.Range(0, positions.Length);
		mFollowPoint.transform.position = positions[mCurrentLookAtPosition];
		mTweenComponent = mFollowPoint.AddComponent<UnityTween>();
		// A single position entry is used; Update overwrites its tweenValue at each retarget, and
		// the tween runs over 1 with no delay.
		mTweenComponent.positions = new TweenPositionObject[1];

		mTweenComponent.positions[0] = new TweenPositionObject();
		mTweenComponent.positions[0].delay = 0f;
		mTweenComponent.positions[0].ease = Ease.EaseInOutSine;
		mTweenComponent.positions[0].totalTime = 1f;
		
		// Snaps the eyes to the starting point at once instead of waiting for the first interval.
		LookAt(mFollowPoint.transform.position);
		
		mMinFrequency = minFrequency;
		mMaxFrequency = maxFrequency;
		mLookAtPosition = positions;
		mFrequency = UnityEngine.Random.Range(minFrequency, maxFrequency);
		mTimer.resetTime();
		mTimer.startTime();
	}

	// Returns the angle between v1 and v2 in radian
	private float GetCircleAngle(Vector2 v1, Vector2 v2)
	{
		// Acos of the dot product of the unit vectors gives the unsigned angle, in the range 0 to
		// π.
		float cosangle = Vector2.Dot(v1.normalized,v2.normalized);
		
		float angle = Mathf.Acos(cosangle);
		
		return angle;
	}

	// Returns the coordinates of a point on the circumference of a circle
	private Vector2 GetCircumferencePoints(float Radius, Vector2 Origin, float Angle)
	{
		Vector2 v;     //empty vector store values we needed.
		
		// Angle 0 gives (Origin.x, Origin.y − R), matching the reference direction in
		// RepositionEye; π/2 gives (Origin.x + R, Origin.y).
		v.x = Origin.x + Radius * Mathf.Sin(Angle);
		v.y = Origin.y + Radius * -Mathf.Cos(Angle);
		
		return v;
	}

}
