/*
 * Drives a thief character that walks from its own building to a target building, takes gold and
 * runs home, unless the player grabs it and shakes the gold back out. CustomDispatchAction places
 * the thief beside its source building and starts the step-out animation. The steal action then
 * waits at the target for a timed period, and TimedActionFinished swaps the income payload for an
 * expense payload. A raycast hit moves the thief into CharacterStateGetCaught, where each drag
 * shake refunds a fifth of the carried gold. Every ending, whether caught, unlucky, freed or
 * scenario-locked, goes through ThiefDisapear and then the tornado callback
 * ThiefDisapearCompleted, which settles the payload and leaves the character invisible.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class ThiefCharacter : Character
{
	public abstract class ThiefActionType : ActionType
	{
	}

	public class CharacterAction_Thief_Steal : ThiefActionType
	{
		public override int Type => 2011;

		public override void EndOfPathReached(Character sender)
		{
			AudioManager.PlaySFX("85_thief_happy");
		}

		public override void FreeCharacter(Character sender)
		{
			ThiefCharacter thiefCharacter = sender as ThiefCharacter;
			thiefCharacter.ThiefDisapear();
		}

		public override void BeginDispatch(Character sender)
		{
			// Sets the starting payload from the source building's GoldPossesed and clears the
			// shake counter and refund total, so a reused thief does not keep values from an
			// earlier run.
			ThiefCharacter thiefCharacter = sender as ThiefCharacter;
			thiefCharacter.Payload = new IncomePayload(((ThiefBuildingInfo)thiefCharacter.mSource.GetBuildingInfo()).GoldPossesed);
			thiefCharacter.mShakeCount = 0;
			thiefCharacter.mAmountBack = 0;
		}

		public override void UpdateActionDuration(Character sender)
		{
			ThiefCharacter thiefCharacter = sender as ThiefCharacter;
			thiefCharacter.mActionDuration = ((ThiefBuildingInfo)thiefCharacter.mSource.GetBuildingInfo()).TimeToStealInSeconds;
		}

		public override void UpdateWaitingCharacter(Character sender)
		{
			ThiefCharacter thiefCharacter = sender as ThiefCharacter;
			// Only the character whose mCharacterID is 0 decides the outcome. A Sanctuary or
			// Temple target starts stealing; any other building type makes the thief give up with
			// the NoLuck animation. Either way the sprite stays hidden while waiting.
			if (thiefCharacter.mCharacterID == 0)
			{
				if (thiefCharacter.mDestination.GetBuildingInfo().buildingTypeID == BuildingTypeID.Sanctuary || thiefCharacter.mDestination.GetBuildingInfo().buildingTypeID == BuildingTypeID.Temple)
				{
					thiefCharacter.mDestination.StartStealing();
				}
				else
				{
					thiefCharacter.State = new CharacterStateThiefDisapear();
					thiefCharacter.PlayAnim("NoLuck", false);
				}
			}
			thiefCharacter.mSprite.hidden = true;
		}
	}

	public class CharacterStateSteal : CharacterState
	{
	}

	public class CharacterStateGetCaught : CharacterState
	{
		/// <summary>
		/// Always uses the 4:3 bounds. ClampOutofGUI3_2 is not called from here.
		/// </summary>
		private static void ClampThiefPosOutofGUI(ThiefCharacter sender)
		{
			ClampOutofGUI4_3(sender);
		}

		private static void ClampOutofGUI4_3(ThiefCharacter sender)
		{
			// Keeps the dragged sprite inside x in [0, 1024 - width] and y in [100, 658 - height].
			// For example, a sprite 60 wide can reach at most x = 964.
			float x = sender.Position.x;
			float y = sender.Position.y;
			float minX = 0f;
			float maxX = 1024f - sender.mSprite.width;
			float minY = 100f;
			float maxY = 658f - sender.mSprite.height;
			x = Mathf.Clamp(x, minX, maxX);
			y = Mathf.Clamp(y, minY, maxY);
			sender.Position = new Vector2(x, y);
		}

		private static void ClampOutofGUI3_2(ThiefCharacter sender)
		{
			float x = sender.Position.x;
			float y = sender.Position.y;
			float minX = 0f;
			float maxX = 960f - sender.mSprite.width;
			float minY = 100f;
			float maxY = 530f - sender.mSprite.height;
			x = Mathf.Clamp(x, minX, maxX);
			y = Mathf.Clamp(y, minY, maxY);
			sender.Position = new Vector2(x, y);
		}

		public override void Restore(Character sender)
		{
		}

		public override void UpdateStateSpecific(Character sender)
		{
			ThiefCharacter thiefCharacter = sender as ThiefCharacter;
			thiefCharacter.mCharacterTimer.Update();
			// Ends the capture after five shakes or once the building's
			// TimeToGetBackMoneyInSeconds has passed. There is no return here, so the drag
			// handling below still runs for this frame.
			if (thiefCharacter.mShakeCount >= 5 || thiefCharacter.mCharacterTimer.getTime() >= (float)((ThiefBuildingInfo)thiefCharacter.mSource.GetBuildingInfo()).TimeToGetBackMoneyInSeconds)
			{
				thiefCharacter.Payload.Destroy();
				thiefCharacter.ThiefDisapear();
				thiefCharacter.AddToZManager();
				AchievementManager.Instance().EventOnThiefBeaten();
			}
			if (!thiefCharacter.mDragged)
			{
				return;
			}
			IncomePayload incomePayload = sender.Payload as IncomePayload;
			ExpensePayload expensePayload = sender.Payload as ExpensePayload;
			// Reads the carried amount once per frame, before any shake. Each refund below is this
			// value divided by 5 with integer division, so carrying 103 gold refunds 20 per shake
			// and 100 over five shakes.
			int carriedGold = incomePayload?.Gold ?? expensePayload.Gold;
			if (Input.GetMouseButtonUp(0))
			{
				thiefCharacter.mDragged = false;
				// Releasing the mouse drops the thief back where it was grabbed and puts it back
				// into Z sorting.
				thiefCharacter.CenterPosition = thiefCharacter.mOriginPosition;
				thiefCharacter.PlayAnim("Caught", true);
				thiefCharacter.AddToZManager();
			}
			else
			{
				thiefCharacter.CenterPosition = GetMouseToScreenPosition();
				ClampThiefPosOutofGUI(thiefCharacter);
				thiefCharacter.mSprite.SetZ(-620f);
			}
			if (thiefCharacter.mShakeCount < 5)
			{
				float sqrMagnitude = (thiefCharacter.mReferencedPosition - thiefCharacter.CenterPosition).sqrMagnitude;
				// The thresholds are squared distances from the last shake point: 40000 is 200
				// pixels, 1225 is 35 pixels and 100 is 10 pixels. A long move always counts as a
				// shake, while a medium move counts only if it reverses direction.
				if (sqrMagnitude >= 40000f || (sqrMagnitude >= 1225f && thiefCharacter.IsShakingOppositDirection()))
				{
					if (thiefCharacter.mShakeCount == 0)
					{
						AudioManager.PlaySFX("49_man_scream_1");
					}
					thiefCharacter.mSprite.SetDrawLayerAsZOrder(value: false);
					// Shifts the reference points so the next direction test compares against this
					// shake. The scream plays only on the first shake.
					thiefCharacter.mPreviousReferencedPosition = thiefCharacter.mReferencedPosition;
					thiefCharacter.mReferencedPosition = thiefCharacter.CenterPosition;
					AudioManager.PlaySFX("81_gold_coins_thief");
					ResourceAddedFeedback.CreateFeedback(thiefCharacter.CenterPosition, "gold_resource_icon", string.Empty);
					IncomePayload goldBack = new IncomePayload(carriedGold / 5);
					// mAmountBack totals the gold refunded by shakes and is shown as a single "+N"
					// when the disappearance completes.
					thiefCharacter.mAmountBack += goldBack.Gold;
					goldBack.Apply();
					thiefCharacter.mShakeCount++;
				}
				else if (sqrMagnitude >= 100f)
				{
					thiefCharacter.mSprite.PlayAnim("Shake", true);
				}
			}
			else if (thiefCharacter.mIPhoneShaked && !thiefCharacter.mIPhoneMovingForward)
			{
				AudioManager.PlaySFX("06_money_gained");
				ResourceAddedFeedback.CreateFeedback(thiefCharacter.CenterPosition, "gold_resource_icon", string.Empty);
				IncomePayload goldBack = new IncomePayload(carriedGold / 5);
				goldBack.Apply();
			}
		}
	}

	public class CharacterStateStepOut : CharacterState
	{
	}

	public class CharacterStateThiefIdle : CharacterState
	{
		public override void UpdateStateSpecific(Character sender)
		{
			ThiefCharacter thiefCharacter = sender as ThiefCharacter;
			thiefCharacter.mCharacterTimer.Update();
			// After two seconds idling, the thief resumes the state stored in PreviousState and
			// restarts the timer. That restart is why DoNearCharacterAction waits another five
			// seconds before idling again.
			if (thiefCharacter.mCharacterTimer.getTime() >= 2f)
			{
				thiefCharacter.State = thiefCharacter.PreviousState;
				thiefCharacter.PlayMovementAnimation(forceUpdate: true);
				thiefCharacter.mCharacterTimer.resetTime();
				thiefCharacter.mCharacterTimer.startTime();
			}
		}

		public override void Restore(Character sender)
		{
		}
	}

	public class CharacterStateThiefDisapear : CharacterState
	{
		public override void UpdateStateSpecific(Character sender)
		{
			ThiefCharacter thiefCharacter = sender as ThiefCharacter;
			thiefCharacter.mSprite.Transform();
			// Acts as a fallback: if the fade has not been triggered after more than one second on
			// mDelayTimer, it is triggered here.
			if (!thiefCharacter.mThiefFadeoutAnimationTriggered && thiefCharacter.mDelayTimer.getTime() > 1f)
			{
				thiefCharacter.ThiefDisapear();
			}
		}
	}

	private const float ACCELEROMETER_UPDATE_INTERVAL = 0.0166666675f;

	private const float LOWPASS_KERNEL_WIDTH_IN_SECONDS = 1f;

	private const float LOWPASS_FILTER_FACTOR = 0.0166666675f;

	private const float TIME_BEFORE_FADEOUT_ANIMATION = 1f;

	/// <summary>
	/// These values match the literals used by DoNearCharacterAction (radius 10000, interval 5
	/// seconds) and CharacterStateThiefIdle (2 seconds).
	/// </summary>
	private const int THIEF_IDLE_RADIUS = 10000;

	private const int THIEF_IDLE_MINIMUM_TIME = 2;

	private const int THIEF_IDLE_MINIMUM_INTERVAL = 5;

	private BoxCollider mBoxCollider;

	[SimpleAttribute]
	private bool mDragged;

	[SimpleAttribute]
	private bool mIPhoneShaked;

	[SimpleAttribute]
	private int mShakeCount;

	[Vector2Attribute]
	private Vector2 mOriginPosition = Vector2.zero;

	[Vector2Attribute]
	private Vector2 mReferencedPosition = Vector2.zero;

	/// <summary>
	/// (1025, 1025) marks "no previous shake point". IsShakingOppositDirection treats it as a
	/// reversal, so the first medium shake counts.
	/// </summary>
	[Vector2Attribute]
	private Vector2 mPreviousReferencedPosition = new Vector2(1025f, 1025f);

	[SimpleAttribute]
	private bool mIsAddedToZManager = true;

	[SimpleAttribute]
	private bool mIPhoneMovingForward = true;

	private Sprite mTornadoSprite;

	[SimpleAttribute]
	private bool mThiefFadeoutAnimationTriggered;

	private ThiefBuildingInfo.ThiefSkin mCharacterSkin = ThiefBuildingInfo.ThiefSkin.None;

	[SimpleAttribute]
	public int mAmountBack;

	protected override void InitSpecific()
	{
		// Every animation key shares one hidden "Thief" sprite until UpdateCharacterSkin replaces
		// it.
		Sprite sprite = null;
		sprite = SpriteSet.InstanciateAnimatedSprite("Thief");
		sprite.hidden = true;
		mAnimationArr["Idle"] = sprite;
		mAnimationArr["StepOutLeft"] = sprite;
		mAnimationArr["StepOutRight"] = sprite;
		mAnimationArr["Shake"] = sprite;
		mAnimationArr["Caught"] = sprite;
		mAnimationArr["NoLuck"] = sprite;
		mAnimationArr["WalkTopLeft"] = sprite;
		mAnimationArr["WalkTopRight"] = sprite;
		mAnimationArr["WalkBottomRight"] = sprite;
		mAnimationArr["WalkBottomLeft"] = sprite;
	}

	public override CharacterType GetCharacterType()
	{
		return CharacterType.CharacterType_Thief;
	}

	protected override void BeginDispatch()
	{
		mThiefFadeoutAnimationTriggered = false;
		// A scenario lock with ScenarioUnlocked.None makes the thief vanish through
		// OnScenarioLock.
		ScenarioManager.RegisterLock(OnScenarioLock);
	}

	public void OnScenarioLock(ScenarioManager.ScenarioUnlocked unlock)
	{
		if (unlock is ScenarioManager.ScenarioUnlocked.None)
		{
			ThiefDisapear();
		}
	}

	protected override bool CustomDispatchAction(int sourceBuildingID)
	{
		if (!(Action is CharacterAction_Thief_Steal))
		{
			return false;
		}
		RouteEngine.Location buildingLocation = GetBuildingLocation(sourceBuildingID);
		// Advances to the first path point after the building so its grid X can decide which side
		// the thief steps out on.
		mNextControlPoint++;
		Debug.Log("CustomDispatchAction :" + buildingLocation.GridPosX + "," + buildingLocation.GridPosY);
		UpdateCharacterSkin();
		AddBoxCollider();
		Vector3 position = mSource.GetPosition();
		// If the next point lies left of the building, the thief appears on the left with the
		// StepOutLeft animation, otherwise on the right. Buildings whose type falls in the range
		// ThiefEstablishingIcon to ThiefRain use different pixel offsets from other buildings.
		if (mPath[mNextControlPoint].GridPosX < buildingLocation.GridPosX)
		{
			BuildingTypeID buildingTypeID2 = mSource.GetBuildingInfo().buildingTypeID;
			if (buildingTypeID2 >= BuildingTypeID.ThiefEstablishingIcon && buildingTypeID2 <= BuildingTypeID.ThiefRain)
			{
				Position = new Vector2(position.x - 47f, position.y - 4f);
			}
			else
			{
				Position = new Vector2(position.x - 58f, position.y - 4f);
			}
			PlayAnim("StepOutLeft", loop: false);
		}
		else
		{
			BuildingTypeID buildingTypeID = mSource.GetBuildingInfo().buildingTypeID;
			if (buildingTypeID >= BuildingTypeID.ThiefEstablishingIcon && buildingTypeID <= BuildingTypeID.ThiefRain)
			{
				Position = new Vector2(position.x + 49f, position.y);
			}
			else
			{
				Position = new Vector2(position.x + 39f, position.y);
			}
			PlayAnim("StepOutRight", loop: false);
		}
		mSprite.SetAnimCompleteDelegate(StepOutComplete);
		// Forcing the timer to 5 already meets DoNearCharacterAction's five-second condition, so
		// the thief can stop to whistle as soon as it is near another character.
		mCharacterTimer.forceTime(5f);
		mCharacterTimer.startTime();
		State = new CharacterStateStepOut();
		return true;
	}

	private void AddBoxCollider()
	{
		// The collider is 1.5 times the sprite size. Resetting the transform to the origin lets
		// the collider center hold CenterPosition directly, with y negated to match
		// GetMouseToScreenPosition.
		mBoxCollider = base.gameObject.AddComponent<BoxCollider>();
		mBoxCollider.size = new Vector3(mSprite.width * 1.5f, mSprite.height * 1.5f, 1f);
		base.gameObject.transform.position = Vector3.zero;
		mBoxCollider.center = new Vector3(CenterPosition.x, 0f - CenterPosition.y, 1f);
	}

	protected override void CancelActionSpecific()
	{
	}

	protected override void UpdateCharacterSkin()
	{
		ThiefBuildingInfo.ThiefSkin randomSkin = ((ThiefBuildingInfo)mSource.GetBuildingInfo()).GetRandomSkin();
		// When the random skin matches the current one, the existing sprites are kept.
		// mCharacterSkin is set before the switch, so for a skin with no case it changes while the
		// sprites stay as they were.
		if (randomSkin == mCharacterSkin)
		{
			return;
		}
		mCharacterSkin = randomSkin;
		Sprite sprite = null;
		switch (mCharacterSkin)
		{
		case ThiefBuildingInfo.ThiefSkin.Normal:
			sprite = SpriteSet.InstanciateAnimatedSprite("Thief");
			break;
		case ThiefBuildingInfo.ThiefSkin.Tree:
			sprite = SpriteSet.InstanciateAnimatedSprite("ThiefTree");
			sprite.hidden = true;
			// Only the Tree skin registers "IdleIntro", which DoNearCharacterAction plays before
			// the regular idle.
			mAnimationArr["IdleIntro"] = sprite;
			break;
		case ThiefBuildingInfo.ThiefSkin.Camel:
			sprite = SpriteSet.InstanciateAnimatedSprite("ThiefCamel");
			break;
		default:
			return;
		}
		sprite.hidden = true;
		mAnimationArr["Idle"] = sprite;
		mAnimationArr["StepOutLeft"] = sprite;
		mAnimationArr["StepOutRight"] = sprite;
		mAnimationArr["Shake"] = sprite;
		mAnimationArr["Caught"] = sprite;
		mAnimationArr["NoLuck"] = sprite;
		mAnimationArr["WalkTopLeft"] = sprite;
		mAnimationArr["WalkTopRight"] = sprite;
		mAnimationArr["WalkBottomRight"] = sprite;
		mAnimationArr["WalkBottomLeft"] = sprite;
	}

	protected override void BeginUpdateState()
	{
		InputUpdate();
	}

	protected override void UpdateDance()
	{
		ThiefDisapear();
	}

	protected override void UpdateCollisionBox()
	{
		if (mSprite != null && mBoxCollider != null)
		{
			mBoxCollider.center = new Vector3(CenterPosition.x, 0f - CenterPosition.y, mSprite.GetZ());
		}
	}

	protected override void TimedActionFinished()
	{
		if (Action is CharacterAction_Thief_Steal)
		{
			// The income payload is destroyed here and replaced with a theft from the target. The
			// return path leads to a random building of the source's type and starts at the
			// thief's current position.
			Payload.Destroy();
			mSprite.hidden = false;
			int maximumGoldStolen = ((ThiefBuildingInfo)mSource.GetBuildingInfo()).MaximumGoldStolen;
			mPath = CalculatePathToDestination(mDestinationLocation, BuildingManager.Instance().GetRandomBuildingOfType(mSource.GetBuildingInfo().buildingType, true).GetLocation());
			mPath[0] = new RouteEngine.Location("CurrentPos", CenterPosition - mOffset);
			if (mDestination.GetBuildingInfo().buildingTypeID == BuildingTypeID.Temple)
			{
				// A MaximumGoldStolen of 0 means no cap. Otherwise the theft is the smaller of the
				// cap and the available gold: with a cap of 50 and 80 gold, 50 is taken; with 30
				// gold, all 30 are taken.
				if (maximumGoldStolen != 0 && mDestination.GetTempleGoldTotal() > maximumGoldStolen)
				{
					Payload = new TempleExpensePayload(mDestination, maximumGoldStolen);
				}
				else
				{
					Payload = new TempleExpensePayload(mDestination, mDestination.GetTempleGoldTotal());
				}
			}
			else if (maximumGoldStolen != 0 && ResourceManager.Instance().GetGold() > maximumGoldStolen)
			{
				Payload = new ExpensePayload(maximumGoldStolen);
			}
			else
			{
				Payload = new ExpensePayload(ResourceManager.Instance().GetGold());
			}
			// If the payload could not be charged, the thief gives up with NoLuck instead of
			// running home.
			if (!Payload.IsCharged)
			{
				State = new CharacterStateThiefDisapear();
				PlayAnim("NoLuck", loop: false);
				return;
			}
			ExpensePayload expensePayload = Payload as ExpensePayload;
			AudioManager.PlaySFX("84_money_theft");
			ResourceAddedFeedback.CreateFeedback(mDestination.GetCenterPosition(), "gold_remove", "-" + expensePayload.Gold);
			if (mDestination.GetBuildingInfo().buildingTypeID == BuildingTypeID.Temple)
			{
				mDestination.UpdateTempleContentText();
			}
			State = new CharacterStateRunning_Backhome();
		}
		else
		{
			mPath = CalculatePathToDestination(mDestinationLocation, GetSanctuaryLocation());
			mPath[0] = new RouteEngine.Location("CurrentPos", CenterPosition - mOffset);
			State = new CharacterStateRunning_Backhome();
		}
	}

	protected override void FreeCharacter()
	{
		UnityEngine.Object.Destroy(mBoxCollider);
		// The steal action's FreeCharacter calls ThiefDisapear, so freeing the thief also runs the
		// tornado exit.
		Action.FreeCharacter(this);
	}

	protected override void DoNearCharacterAction()
	{
		mCharacterTimer.Update();
		// Idles only when at least five seconds have passed, another character is near, and the
		// thief is not already in CharacterStateIdle. The current state is saved so
		// CharacterStateThiefIdle can return to it.
		if (mCharacterTimer.getTime() >= 5f && CharacterManager.Instance().IsPositionNearAnyCharacter(CenterPosition, 10000f) && !(State is CharacterStateIdle))
		{
			mCharacterTimer.resetTime();
			mCharacterTimer.startTime();
			PreviousState = State;
			State = new CharacterStateThiefIdle();
			PlayWhistlingSound();
			if (mCharacterSkin == ThiefBuildingInfo.ThiefSkin.Tree)
			{
				PlayAnimRandom("IdleIntro");
				// The Tree skin plays IdleIntro first, and TreeIdleIntroFinished then switches to
				// the looping Idle.
				mSprite.SetAnimCompleteDelegate(TreeIdleIntroFinished);
			}
			else
			{
				PlayAnimRandom("Idle");
			}
		}
	}

	private void PlayWhistlingSound()
	{
		if (mCharacterSkin == ThiefBuildingInfo.ThiefSkin.Camel)
		{
			// UnityEngine.Random.Range with int arguments excludes the upper bound, so the camel
			// picks from four sounds and the other skins from three.
			switch (UnityEngine.Random.Range(0, 4))
			{
			case 0:
				AudioManager.PlaySFX("83_thief_camel_whistle_V1");
				break;
			case 1:
				AudioManager.PlaySFX("83_thief_camel_whistle_V2");
				break;
			case 2:
				AudioManager.PlaySFX("83_thief_camel_whistle_V3");
				break;
			case 3:
				AudioManager.PlaySFX("83_thief_camel_whistle_V4");
				break;
			}
		}
		else if (mCharacterSkin == ThiefBuildingInfo.ThiefSkin.Tree)
		{
			switch (UnityEngine.Random.Range(0, 3))
			{
			case 0:
				AudioManager.PlaySFX("82_thief_tree_whistle_V1");
				break;
			case 1:
				AudioManager.PlaySFX("82_thief_tree_whistle_V2");
				break;
			case 2:
				AudioManager.PlaySFX("82_thief_tree_whistle_V3");
				break;
			}
		}
		else
		{
			switch (UnityEngine.Random.Range(0, 3))
			{
			case 0:
				AudioManager.PlaySFX("51_thief_whistling");
				break;
			case 1:
				AudioManager.PlaySFX("89_thief_whistle_V2");
				break;
			case 2:
				AudioManager.PlaySFX("90_thief_whistle_V3");
				break;
			}
		}
	}

	public void TreeIdleIntroFinished()
	{
		if (mSprite.CurrentAnimPlayed == "IdleIntro")
		{
			PlayAnimRandom("Idle");
			mSprite.SetAnimCompleteDelegate(null);
		}
	}

	protected override bool WaitAtDestination(Building destination)
	{
		// While the destination building is not in Building.StateWaiting, the thief plays its idle
		// animation and reports that it is still waiting.
		if (!(destination.GetCurrentState() is Building.StateWaiting))
		{
			PlayAnimRandom("Idle");
			return true;
		}
		return false;
	}

	protected override float GetMovementSpeedVariation()
	{
		return ((ThiefBuildingInfo)mSource.GetBuildingInfo()).Speed;
	}

	protected override string GetMovementPrefix()
	{
		return "Walk";
	}

	[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
	private void InputUpdate()
	{
	}

	private void OnHitByRayCast()
	{
		// Grabbing works only while the thief is visible and not inside its timed action. A
		// repeated hit while already caught keeps the capture timer running and does not scream
		// again.
		if (!(State is CharacterStateInvisible) && !(State is CharacterStateInAction))
		{
			if (!(State is CharacterStateGetCaught))
			{
				mCharacterTimer.resetTime();
				mCharacterTimer.startTime();
				AudioManager.PlaySFX("50_man_scream_2");
			}
			State = new CharacterStateGetCaught();
			PlayAnim("Caught", true);
			RemoveFromZManager();
			// The grab point becomes the drop-back position and the first shake reference. The
			// previous-reference sentinel is reset so the first shake is not compared against an
			// old one.
			mOriginPosition = CenterPosition;
			mReferencedPosition = mOriginPosition;
			mPreviousReferencedPosition = new Vector2(1025f, 1025f);
			CenterPosition = GetMouseToScreenPosition();
			mDragged = true;
		}
	}

	private void RemoveFromZManager()
	{
		ZManager.RemoveObject(mSprite.GetGameObject());
		// The dragged thief keeps Z -620 outside ZManager until AddToZManager registers it again.
		mSprite.SetZ(-620f);
		mIsAddedToZManager = false;
	}

	private void AddToZManager()
	{
		if (!mIsAddedToZManager)
		{
			mIsAddedToZManager = true;
			ZManager.AddGameObject(mSprite.GetGameObject(), mSprite);
		}
	}

	private void StepOutComplete()
	{
		mSprite.SetAnimCompleteDelegate(null);
		// Moves on to running only if nothing else changed the state during the step-out
		// animation.
		if (State is CharacterStateStepOut)
		{
			State = new CharacterStateRunning();
		}
	}

	private void ThiefDisapear()
	{
		// A celebrating thief keeps its state, but the fade still runs.
		if (!(State is CharacterStateCelebrate))
		{
			State = new CharacterStateThiefDisapear();
		}
		// mThiefFadeoutAnimationTriggered makes the tornado and fade happen once per dispatch.
		// BeginDispatch clears it again.
		if (!mThiefFadeoutAnimationTriggered)
		{
			mThiefFadeoutAnimationTriggered = true;
			mTornadoSprite = SpriteSet.InstanciateAnimatedSprite("thief_disapear");
			mTornadoSprite.SetPosition(Position);
			// The tornado is placed 10 units lower in Z than the thief, and its completion
			// callback finishes the removal. The alpha tween fades the thief to 0 over 0.4 seconds
			// and is added only if none is attached yet.
			mTornadoSprite.SetZ(mSprite.GetZ() - 10f);
			mTornadoSprite.hidden = false;
			mTornadoSprite.PlayAnim("tornado", mustStartIfCurrentlyNotRunning: false);
			mTornadoSprite.SetAnimCompleteDelegate(ThiefDisapearCompleted);
			if (mSprite.GetGameObject().GetComponent<UnityTween>() == null)
			{
				UnityTween unityTween = mSprite.GetGameObject().AddComponent<UnityTween>();
				unityTween.spriteAlphas = new TweenSpriteAlphaObject[1];
				TweenSpriteAlphaObject tweenSpriteAlphaObject = new TweenSpriteAlphaObject(mSprite);
				tweenSpriteAlphaObject.delay = 0f;
				tweenSpriteAlphaObject.ease = Ease.Linear;
				tweenSpriteAlphaObject.totalTime = 0.4f;
				tweenSpriteAlphaObject.tweenValue = 0f;
				unityTween.spriteAlphas[0] = tweenSpriteAlphaObject;
				unityTween.loopArray = false;
			}
		}
	}

	private void ThiefDisapearCompleted()
	{
		UnityEngine.Object.Destroy(mBoxCollider);
		if (mTornadoSprite != null)
		{
			mTornadoSprite.hidden = true;
			mTornadoSprite.FreeSprite();
			mTornadoSprite = null;
		}
		// An undelivered payload is applied when the thief vanishes. The tween is then removed and
		// the sprite color reset before the thief becomes invisible.
		if (!Payload.IsDelivered)
		{
			Payload.Apply();
		}
		UnityEngine.Object.Destroy(mSprite.GetGameObject().GetComponent<UnityTween>());
		mSprite.SetColor(new Color(0f, 0f, 0f, 1f));
		StopAnimation();
		mSprite.hidden = true;
		if (mAmountBack > 0)
		{
			ResourceAddedFeedback.CreateFeedback(CenterPosition, "gold_add", "+" + mAmountBack);
		}
		mAmountBack = 0;
		State = new CharacterStateInvisible();
	}

	private static Vector2 GetMouseToScreenPosition()
	{
		// Converts the mouse position through the first camera at its near clip plane and negates
		// y into the game's coordinate convention.
		Camera camera = Camera.allCameras[0];
		Vector2 vector = camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, camera.nearClipPlane));
		return new Vector2(vector.x, 0f - vector.y);
	}

	private bool IsShakingOppositDirection()
	{
		if (mPreviousReferencedPosition == new Vector2(1025f, 1025f))
		{
			return true;
		}
		// Compares the direction from the last shake point back to the one before it with the
		// direction to the current position. An angle under 60 degrees means the drag turned back.
		// For example, previous (0,0), reference (100,0) and current (60,10) give an angle of
		// about 14 degrees, which counts as a reversal.
		Vector2 toPrevious = mPreviousReferencedPosition - mReferencedPosition;
		Vector2 toCurrent = CenterPosition - mReferencedPosition;
		float cosine = Vector2.Dot(toPrevious.normalized, toCurrent.normalized);
		float angle = Mathf.Acos(cosine);
		if (Mathf.Rad2Deg * angle < 60f)
		{
			return true;
		}
		return false;
	}

	public override void Restore()
	{
		// Restoring rebuilds what is not stored in fields: the collider for any active state, and
		// the animation-complete callbacks that the step-out and disappear states rely on.
		if (!(State is CharacterStateInactive))
		{
			AddBoxCollider();
		}
		if (State is CharacterStateStepOut)
		{
			mSprite.SetAnimCompleteDelegate(StepOutComplete);
		}
		if (State is CharacterStateThiefDisapear)
		{
			mSprite.SetAnimCompleteDelegate(ThiefDisapearCompleted);
		}
		State.Restore(this);
	}
}
