/*
 * Drives a worker character whose look follows the current spruce type (worker, camel or
 * elephant), and defines the actions a worker can carry out at a destination, plus a state that
 * cross-fades between skins. For an action, UpdateActionDuration fills mActionDuration,
 * UpdateWaitingCharacter starts the building-side work and plays the matching animation, and
 * BeginDispatch loads the worker's Payload. TimedActionFinished then either parks the worker or
 * sends it back toward the sanctuary. Several paths return one builder to ResourceManager through
 * FreeBuilders(1): cancelling, finishing while empty-handed, and freeing a character that carries
 * stuff in the trade and rock actions. SpruceUpCharacter rebuilds the animation table, and
 * CharacterStateSprucing_Up fades the old sprite out over 0.5 timer units before restoring the
 * saved state.
 */
using UnityEngine;

/// <summary>
/// Worker flavour of Character; its animation table depends on CharacterManager's current spruce
/// type, while GetCharacterType reports Worker in all cases.
/// </summary>
public class WorkerCharacter : Character {
	/// <summary>
	/// Outgoing sprite during a skin cross-fade; set by SpruceUpCharacter and freed and cleared by
	/// CharacterStateSprucing_Up once the fade ends, null otherwise.
	/// </summary>
	private Sprite mPendingSprite = null;

	public WorkerCharacter () : base() {}

    #region Override

    /// <summary>
    /// Fills mAnimationArr for the current spruce type, then always adds the worker-only entries; a
    /// single sprite instance is shared by many keys, and each new sprite starts hidden so only the
    /// one being played shows. Each call instantiates fresh sprites and overwrites existing keys,
    /// which is how SpruceUpCharacter swaps skins.
    /// </summary>
    protected override void InitSpecific()
    {
        Sprite spruceSprite = null;
        //worker skin
        switch(CharacterManager.Instance().GetCurrentSpruceType())
        {
            // Plain worker: one sheet covers build, idle, walk and run; only the camel and
            // elephant branches register Spit keys.
            case CharacterType.CharacterType_Worker:
                spruceSprite = SpriteSet.InstanciateAnimatedSprite("worker");
                spruceSprite.hidden = true;
                mAnimationArr["Build"] = spruceSprite;
                mAnimationArr["Idle"] = spruceSprite;
                mAnimationArr["WalkTopLeft"] = spruceSprite;
                mAnimationArr["WalkTopRight"] = spruceSprite;
                mAnimationArr["WalkBottomRight"] = spruceSprite;
                mAnimationArr["WalkBottomLeft"] = spruceSprite;
                mAnimationArr["RunTopLeft"] = spruceSprite;
                mAnimationArr["RunTopRight"] = spruceSprite;
                mAnimationArr["RunBottomRight"] = spruceSprite;
                mAnimationArr["RunBottomLeft"] = spruceSprite;
                break;
            // Camel: the "camel" sheet holds movement, idle, build and the bottom-right spit,
            // while the other three spit directions come from "camel2".
            case CharacterType.CharacterType_Camel:
                spruceSprite = SpriteSet.InstanciateAnimatedSprite("camel");
                spruceSprite.hidden = true;
                mAnimationArr["Build"] = spruceSprite;
                mAnimationArr["Idle"] = spruceSprite;
                mAnimationArr["WalkTopLeft"] = spruceSprite;
                mAnimationArr["WalkTopRight"] = spruceSprite;
                mAnimationArr["WalkBottomRight"] = spruceSprite;
                mAnimationArr["WalkBottomLeft"] = spruceSprite;
                mAnimationArr["RunTopLeft"] = spruceSprite;
                mAnimationArr["RunTopRight"] = spruceSprite;
                mAnimationArr["RunBottomRight"] = spruceSprite;
                mAnimationArr["RunBottomLeft"] = spruceSprite;
                mAnimationArr["SpitBottomRight"] = spruceSprite;

                // Reassigning spruceSprite does not touch the keys already stored, which keep
                // pointing at the first camel sheet.
                spruceSprite = SpriteSet.InstanciateAnimatedSprite("camel2");
                spruceSprite.hidden = true;
                mAnimationArr["SpitTopRight"] = spruceSprite;
                mAnimationArr["SpitTopLeft"] = spruceSprite;
                mAnimationArr["SpitBottomLeft"] = spruceSprite;
                break;

            // Elephant: "elephant" holds movement and the two bottom spit directions, and
            // "elephant2" holds the top spits plus Idle and Build.
            case CharacterType.CharacterType_Elephant:
                spruceSprite = SpriteSet.InstanciateAnimatedSprite("elephant");
                spruceSprite.hidden = true;
                mAnimationArr["WalkTopLeft"] = spruceSprite;
                mAnimationArr["WalkTopRight"] = spruceSprite;
                mAnimationArr["WalkBottomRight"] = spruceSprite;
                mAnimationArr["WalkBottomLeft"] = spruceSprite;
                mAnimationArr["RunTopLeft"] = spruceSprite;
                mAnimationArr["RunTopRight"] = spruceSprite;
                mAnimationArr["RunBottomRight"] = spruceSprite;
                mAnimationArr["RunBottomLeft"] = spruceSprite;
                mAnimationArr["SpitBottomRight"] = spruceSprite;
                mAnimationArr["SpitBottomLeft"] = spruceSprite;

                spruceSprite = SpriteSet.InstanciateAnimatedSprite("elephant2");
                spruceSprite.hidden = true;
                mAnimationArr["SpitTopRight"] = spruceSprite;
                mAnimationArr["SpitTopLeft"] = spruceSprite;
                mAnimationArr["Idle"] = spruceSprite;
                mAnimationArr["Build"] = spruceSprite;
                break;
        }

        //Worker only skin
		spruceSprite = SpriteSet.InstanciateAnimatedSprite("worker");
        // Dig, OpenTreasure and IdleWorkerOnly always come from worker sheets whatever the spruce
        // type, which is why AddIdleAnimal draws a separate animal sprite next to the worker
        // during those actions.
        spruceSprite.hidden = true;
		mAnimationArr["IdleWorkerOnly"] = spruceSprite;
		mAnimationArr["OpenTreasure"] = spruceSprite;

		//2nd frame for some characters with more animations
		spruceSprite = SpriteSet.InstanciateAnimatedSprite("worker2");
		spruceSprite.hidden = true;
		mAnimationArr["DigTopRight"] = spruceSprite;

		spruceSprite = SpriteSet.InstanciateAnimatedSprite("worker3");
		spruceSprite.hidden = true;
		mAnimationArr["DigBottomRight"] = spruceSprite;
		mAnimationArr["DigTopLeft"] = spruceSprite;

		spruceSprite = SpriteSet.InstanciateAnimatedSprite("worker4");
		spruceSprite.hidden = true;
		mAnimationArr["DigBottomLeft"] = spruceSprite;

        spruceSprite = SpriteSet.InstanciateAnimatedSprite("worker_dance");
        spruceSprite.hidden = true;
        mAnimationArr["worker_celebrate"] = spruceSprite;
    }

    /// <summary>
    /// Fixed value; a camel or elephant skin does not change it.
    /// </summary>
    public override CharacterType GetCharacterType()
    {
        return CharacterType.CharacterType_Worker;
    }

    /// <summary>
    /// Cancelling returns this worker's builder slot to the pool.
    /// </summary>
    protected override void CancelActionSpecific()
    {
        ResourceManager.Instance().FreeBuilders(1);
    }

    protected override void UpdateCharacterSkin()
    {

    }

    /// <summary>
    /// Celebration always uses the worker_dance sheet, even under an animal skin.
    /// </summary>
    protected override void UpdateDance()
    {
        PlayAnimRandom("worker_celebrate");
    }

    /// <summary>
    /// Builds the return route from the action's destination to the sanctuary.
    /// </summary>
    protected override void TimedActionFinished()
    {
		mPath = CalculatePathToDestination(mDestinationLocation, GetSanctuaryLocation());
		// The first node is replaced with where the character actually stands (its center minus
		// mOffset), because an action's position offset leaves it away from the destination's
		// node.
		mPath[0] = new RouteEngine.Location("CurrentPos", CenterPosition - mOffset);

		// The trigger is sent before the state change below, on both branches.
		ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.CharacterActionDone(this));

        //We needed resource : we stay in case resource has come
        if (Action is WorkerActionType && !CarriesStuff)
        {
			// The builder slot is released here even though the worker stays in place in
			// CharacterDelayAction.
			ResourceManager.Instance().FreeBuilders(1);
            State = new CharacterDelayAction(this);
        }
        else
        {
            // Leaving for home: the animal sprite shown beside the worker during the action is
            // freed first, so it does not stay behind.
            if (mIdleAnimalSprite != null)
            {
                mIdleAnimalSprite.FreeSprite();
                mIdleAnimalSprite = null;
            }
            State = new CharacterStateRunning_Backhome();
        }
    }

	protected override void FreeCharacter()
	{
		Action.FreeCharacter(this);
	}

	/// <summary>
	/// Speed multiplier: 0.3 while celebrating, 0.7 when carrying stuff home, otherwise 1; a loaded
	/// worker going home at base speed 100 moves at 70.
	/// </summary>
	protected override float GetMovementSpeedVariation()
	{
		// Celebrate is tested first, so a celebrating worker that also carries stuff still gets
		// 0.3.
		if(State is CharacterStateRunning_Celebrate)
			return 0.3f;
		else if (CarriesStuff && State is CharacterStateRunning_Backhome)
			return 0.7f;
		else
			return 1f;
	}

	/// <summary>
	/// InitSpecific registers keys with both prefixes (for example WalkTopLeft and RunTopLeft);
	/// only a loaded worker heading home walks, any other movement runs.
	/// </summary>
	protected override string GetMovementPrefix()
	{
		if(CarriesStuff && State is CharacterStateRunning_Backhome)
			return "Walk";
		else
			return "Run";
	}
    #endregion

    /// <summary>
    /// Switches the skin with a cross-fade. The order matters: PreviousState must be saved before
    /// State is replaced, since CharacterStateSprucing_Up restores it, and the timer restarts so
    /// the fade begins at zero.
    /// </summary>
    public void SpruceUpCharacter(CharacterType spruceToType)
    {
        PreviousState = State;
        State = new CharacterStateSprucing_Up();

        InitSpecific();
        mCharacterTimer.resetTime();
        mCharacterTimer.startTime();

        //Worker has just been built
        if ((PreviousState is CharacterStateInactive))
        {
            // A freshly built worker takes the new skin at once, with no pending sprite to fade
            // out.
            return;
        }

        //InitSpecific has created the new SpruceSprite !
        mPendingSprite = mSprite;
        // The outgoing sprite is pinned to the current position and keeps looping its current
        // animation while it fades.
        mPendingSprite.SetCenterPosition(CenterPosition);
        mPendingSprite.PlayAnim(mSprite.CurrentAnimPlayed, true);

        //If worker is running : we need correct action duration (and tweens)
        if (PreviousState is CharacterStateRunning)
        {
            // Recomputes the duration while a run is in progress, because several actions scale or
            // pick their time by spruce type.
            Action.UpdateActionDuration(this);
        }

        // The incoming sprite is the new table's entry for the same animation name, so the pose
        // carries over; it starts fully transparent and CharacterStateSprucing_Up raises its
        // alpha.
        mSprite = (Sprite)mAnimationArr[mPendingSprite.CurrentAnimPlayed];
        mSprite.SetColor(new Color(0f, 0f, 0f, 0f));
        CenterPosition = mPendingSprite.GetCenterPosition();
        PlayAnim(mPendingSprite.CurrentAnimPlayed, true);
    }

    /// <summary>
    /// True only when the previous state was an action and the current animation is one drawn from
    /// the worker-only sheets, the cases where the animal has no part in the worker's own sprite.
    /// </summary>
    private bool IsActionNeedIdleAnimal()
    {
        //Check case
        if(PreviousState is CharacterStateInAction)
        {
            if (mSprite.CurrentAnimPlayed == "DigTopLeft" ||
                mSprite.CurrentAnimPlayed == "DigTopRight" ||
                mSprite.CurrentAnimPlayed == "DigBottomLeft" ||
                mSprite.CurrentAnimPlayed == "DigBottomRight" ||
                mSprite.CurrentAnimPlayed == "OpenTreasure" ||
                mSprite.CurrentAnimPlayed == "IdleWorkerOnly")
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Draws the animal as a separate sprite at position, playing a random Idle2. Only camel and
    /// elephant create one; for the plain worker mIdleAnimalSprite is left unchanged.
    /// </summary>
    private void AddIdleAnimal(Vector2 position)
    {
        switch(CharacterManager.Instance().GetCurrentSpruceType())
        {
            case CharacterType.CharacterType_Camel:
                mIdleAnimalSprite = SpriteSet.InstanciateAnimatedSprite("camel");
                mIdleAnimalSprite.PlayAnimRandom("Idle2");
                mIdleAnimalSprite.SetPosition(position);
                break;
            case CharacterType.CharacterType_Elephant:
                mIdleAnimalSprite = SpriteSet.InstanciateAnimatedSprite("elephant2");
                mIdleAnimalSprite.PlayAnimRandom("Idle2");
                mIdleAnimalSprite.SetPosition(position);
                break;
        }
    }
 
    /// <summary>
    /// Where the idle animal stands relative to the worker for each facing; for example, a worker
    /// at (100, 200) facing Bottom_Left gets the animal at (132, 168). Other directions give no
    /// offset.
    /// </summary>
    private static Vector2 GetIdleAnimalPositionOffset(CharacterDirection dirAnim)
    {
        switch (dirAnim)
        {
            case CharacterDirection.Bottom_Left:
                return new Vector2(32f, -32f);
            case CharacterDirection.Bottom_Right:
                return new Vector2(-32f, -20f);
            case CharacterDirection.Top_Left:
                return new Vector2(32f, 20f);
            case CharacterDirection.Top_Right:
                return new Vector2(-10f, 28f);
            default:
                return Vector2.zero;
        }
    }

    /// <summary>
    /// Base for every worker action; adds only the end-of-path rule below.
    /// </summary>
    public abstract class WorkerActionType : ActionType
	{
        /// <summary>
		/// EndOfPath reached specific Worker behaviour.
		/// When worker reaches destination with no action (origin == dest), he disappears 
		/// because he has reached backhome
		/// </summary>
		/// <param name="sender">Sender.</param>
		public override void EndOfPathReached(Character sender)
		{
			// The cast assumes the sender is a WorkerCharacter; any other Character throws
			// InvalidCastException.
			WorkerCharacter worker = (WorkerCharacter)sender;
			//Case when worker must reach an action but another worker starts the action
			//And go directly to the backhome path!
			if (worker.mOriginLocation != worker.mDestinationLocation || worker.mOriginLocation == BuildingManager.GetSanctuaryLocation() )
			{
				// When origin equals destination and that place is not the sanctuary, nothing
				// runs, so the worker gets no arrival handling at that spot.
				base.EndOfPathReached(sender);
			}
		}
	}

    /// <summary>
    /// Tears down the destination building using its own build time.
    /// </summary>
    public class CharacterAction_Demolish : WorkerActionType
    {
        public override int Type
        {
            get
            {
                return (int)BuildingTypeID.BuildingType_Demolish;
            }
        }

        public override void UpdateWaitingCharacter(Character sender)
        {
            WorkerCharacter worker = (WorkerCharacter)sender;
            // Only the character with ID 0 starts the demolition, so several workers on one
            // building start it once; every worker plays the Build loop.
            if (worker.mCharacterID == 0)
            {
                worker.mDestination.StartDemolish();
            }
            worker.PlayAnim("Build", true);
        }

        public override void UpdateActionDuration(Character sender)
        {
            WorkerCharacter worker = (WorkerCharacter)sender;
            // Scaled build time: a building needing 10 seconds with a speedup factor of 0.5 gives
            // 5.
            worker.mActionDuration = worker.mDestination.GetBuildingInfo().TimeToBuildInSeconds * CharacterManager.Instance().GetCharacterTypeSpeedup();
        }
    }

    /// <summary>
    /// Keeps the worker eating at the destination with no finite duration.
    /// </summary>
    public class CharacterAction_EaterMode : WorkerActionType
    {
        public override int Type
        {
            get
            {
                return (int)BuildingTypeID.BuildingType_Eater;
            }
        }

        public override void UpdateWaitingCharacter(Character sender)
        {
            WorkerCharacter worker = (WorkerCharacter)sender;
            // Unlike the build actions there is no ID check, so each arriving worker calls
            // StartEating.
            worker.mDestination.StartEating((BuildingTypeID)Type);
            worker.PlayAnimRandom("Build");
        }

        public override void UpdateActionDuration(Character sender)
        {
            WorkerCharacter worker = (WorkerCharacter)sender;
            // Uses int.MaxValue, the largest int, instead of a building time.
            worker.mActionDuration = int.MaxValue;
        }
    }

	/// <summary>
	/// Shared by all construction actions; each subclass only supplies Type, which is cast to
	/// BuildingTypeID when starting construction.
	/// </summary>
	public abstract class WorkerBuildActionType : WorkerActionType
	{
        public override void UpdateWaitingCharacter(Character sender)
        {
            WorkerCharacter worker = (WorkerCharacter)sender;
            if (worker.mCharacterID == 0)
            {
                // Only character ID 0 starts construction, so the building is started once however
                // many workers arrive.
                worker.mDestination.StartConstruction((BuildingTypeID)Type);
            }
            worker.PlayAnim("Build", true);
        }
    }

    /// <summary>
    /// Each class below differs only in the BuildingTypeID its Type returns.
    /// </summary>
    public class CharacterAction_Build_Home_1 : WorkerBuildActionType
    {
        public override int Type
        {
            get
            {
                return (int)BuildingTypeID.BuildingType_House1;
            }
        }
    }

    public class CharacterAction_Build_Home_2 : WorkerBuildActionType
    {
        public override int Type
        {
            get
            {
                return (int)BuildingTypeID.BuildingType_House2;
            }
        }
    }

	public class CharacterAction_Build_Home_3 : WorkerBuildActionType
	{
		public override int Type
		{
			get
			{
				return (int)BuildingTypeID.BuildingType_House3;
			}
		}
	}

    public class CharacterAction_Build_Sanctuary : WorkerBuildActionType
    {
        public override int Type
        {
            get
            {
                return (int)BuildingTypeID.BuildingType_Sanctuary;
            }
        }
    }

    public class CharacterAction_Build_Quarry : WorkerBuildActionType
    {
        public override int Type
        {
            get
            {
                return (int)BuildingTypeID.BuildingType_Quarry;
            }
        }
    }

    public class CharacterAction_Build_Market : WorkerBuildActionType
    {
        public override int Type
        {
            get
            {
                return (int)BuildingTypeID.BuildingType_Market;
            }
        }
    }

    public class CharacterAction_Build_Pyramid : WorkerBuildActionType
    {
        public override int Type
        {
            get
            {
                return (int)BuildingTypeID.BuildingType_Pyramid;
            }
        }
    }

    public class CharacterAction_Build_Temple : WorkerBuildActionType
    {
        public override int Type
        {
            get
            {
                return (int)BuildingTypeID.BuildingType_Temple;
            }
        }
    }

    public class CharacterAction_Build_Fountain : WorkerBuildActionType
    {
        public override int Type
        {
            get
            {
                return (int)BuildingTypeID.BuildingType_Fountain;
            }
        }
    }

	public class CharacterAction_Build_Statue : WorkerBuildActionType
	{
		public override int Type
		{
			get
			{
				return (int)BuildingTypeID.BuildingType_Statue;
			}
		}
	}

	public class CharacterAction_Build_Obelisk : WorkerBuildActionType
	{
		public override int Type
		{
			get
			{
				return (int)BuildingTypeID.BuildingType_Obelisk;
			}
		}
	}

	public class CharacterAction_Plant_Tree : WorkerBuildActionType
    {
        public override int Type
        {
            get
            {
                return (int)BuildingTypeID.BuildingType_Tree;
            }
        }
    }

    public class CharacterAction_Incense_Offering : WorkerBuildActionType
    {
        public override int Type
        {
            get
            {
                return (int)BuildingTypeID.BuildingType_IncenseOffering;
            }
        }
    }

    public class CharacterAction_Build_Ra_Eye : WorkerBuildActionType
    {
        public override int Type
        {
            get
            {
                return (int)BuildingTypeID.BuildingType_RaEye;
            }
        }
    }

    /// <summary>
    /// Clears a rock: the worker digs beside it and comes back with the building's CollectedStone
    /// as payload.
    /// </summary>
    public class CharacterAction_Demolish_Rock : WorkerActionType
    {
        public override int Type
        {
            get
            {
                return (int)BuildingTypeID.BuildingType_RockDemolish;
            }
        }

        /// <summary>
        /// Shifts the worker next to the rock by facing; for example, Bottom_Right moves it 51
        /// units left. Other directions give no shift.
        /// </summary>
        public override Vector2 GetPositionOffset(CharacterDirection dirAnim)
        {
			switch (dirAnim)
			{
                case CharacterDirection.Bottom_Left:
                    return new Vector2(0f, -32f);
                case CharacterDirection.Bottom_Right:
                    return new Vector2(-51f, 0f);
                case CharacterDirection.Top_Left:
                    return new Vector2(51f, 0f);
                case CharacterDirection.Top_Right:
                    return new Vector2(0f, 32f);
                default:
				return Vector2.zero;
			}
        }

		/// <summary>
		/// A worker freed while carrying stone gives its builder back and reports the action as
		/// done; an empty-handed one does neither.
		/// </summary>
		public override void FreeCharacter(Character sender)
		{
			WorkerCharacter worker = (WorkerCharacter)sender;
			//If carried a stone we freed a builder !
			if (worker.CarriesStuff)
			{
				ResourceManager.Instance().FreeBuilders(1);
				ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.CharacterActionDone(sender));
			}
		}

        public override void UpdateWaitingCharacter(Character sender)
        {
            WorkerCharacter worker = (WorkerCharacter)sender;
			Vector2 directionVector;
			// Facing is measured from the worker's un-offset center to the rock's grid cell
			// center, so the dig animation faces the rock.
			Vector2 destCenter = Grid.Instance().GetScreenCenterPosition(worker.mDestination.gridPosX, worker.mDestination.gridPosY);
			CharacterDirection direction = Character.GetDirection(worker.CenterPosition-worker.mOffset, destCenter, out directionVector);
			// Places the animal beside the worker for that facing; this has no effect for the
			// plain worker skin.
			worker.AddIdleAnimal(worker.Position + GetIdleAnimalPositionOffset(direction));
			// A direction outside the four diagonals plays no dig animation and keeps the current
			// one.
			switch (direction)
			{
				case CharacterDirection.Top_Left:
					worker.PlayAnim("DigTopLeft", true);
					break;
				case CharacterDirection.Top_Right:
					worker.PlayAnim("DigTopRight", true);
					break;
				case CharacterDirection.Bottom_Right:
					worker.PlayAnim("DigBottomRight", true);
					break;
				case CharacterDirection.Bottom_Left:
					worker.PlayAnim("DigBottomLeft", true);
					break;
			}
			// The demolition starts after the animation is chosen, and only once, from character
			// ID 0.
			if (worker.mCharacterID == 0)
            {
                worker.mDestination.StartDemolish();
            }
        }

		public override void BeginDispatch(Character sender)
		{
			WorkerCharacter worker = (WorkerCharacter)sender;
			// Stone amount goes in the second argument and zero in the first.
			worker.Payload = new IncomePayload(0, worker.mDestination.GetBuildingInfo().CollectedStone);
		}

        public override void UpdateActionDuration(Character sender)
        {
            WorkerCharacter worker = (WorkerCharacter)sender;
            worker.mActionDuration = worker.mDestination.GetBuildingInfo().TimeToBuildInSeconds * CharacterManager.Instance().GetCharacterTypeSpeedup();
        }

    }

    /// <summary>
    /// Upgrades the destination; character ID 0 starts it with ShopUpgrade as the type and every
    /// worker plays Build.
    /// </summary>
    public class CharacterAction_Upgrade : WorkerActionType
    {
        public override int Type
        {
            get
            {
                return (int)BuildingTypeID.BuildingType_ShopUpgrade;
            }
        }

        public override void UpdateWaitingCharacter(Character sender)
        {
            WorkerCharacter worker = (WorkerCharacter)sender;
            if (worker.mCharacterID == 0)
            {
                worker.mDestination.StartUpgrade((BuildingTypeID)Type);
            }
            worker.PlayAnim("Build", true);
        }
    }

    /// <summary>
    /// Base for the quarry trade levels: the worker digs beside the quarry, and each level picks
    /// payload and time per spruce type.
    /// </summary>
    public abstract class WorkerTradeActionType : WorkerActionType
    {
        public override void FreeCharacter(Character sender)
        {
            WorkerCharacter worker = (WorkerCharacter)sender;
            // Only a loaded worker gives its builder back when freed; no scenario trigger is sent
            // here, unlike the rock action.
            if (worker.CarriesStuff)
            {
                ResourceManager.Instance().FreeBuilders(1);
            }
        }

        public override void UpdateWaitingCharacter(Character sender)
        {
            WorkerCharacter worker = (WorkerCharacter)sender;

            Vector2 directionVector;
            // Unlike the rock and bridge actions, facing is measured from the raw center to the
            // building's own center, with no mOffset subtracted.
            CharacterDirection direction = Character.GetDirection(worker.CenterPosition, (Vector2)worker.mDestination.GetCenterPosition(), out directionVector);
            worker.AddIdleAnimal(worker.Position + GetIdleAnimalPositionOffset(direction));
            switch (direction)
            {
                case CharacterDirection.Top_Left:
                    worker.PlayAnim("DigTopLeft", true);
                    break;
                case CharacterDirection.Top_Right:
                    worker.PlayAnim("DigTopRight", true);
                    break;
                case CharacterDirection.Bottom_Right:
                    worker.PlayAnim("DigBottomRight", true);
                    break;
                case CharacterDirection.Bottom_Left:
                    worker.PlayAnim("DigBottomLeft", true);
                    break;
            }
            if (worker.mCharacterID == 0)
            {
                // Passes the worker's mActionDuration as it stands at this moment, so the
                // building's dig time matches whatever UpdateActionDuration last set.
                worker.mDestination.StartDigging(this, worker.mActionDuration);
            }
        }
    }

    public class CharacterAction_WorkerTrade_Level1 : WorkerTradeActionType
    {
        public override int Type
        {
            get
            {
                return (int)BuildingTypeID.BuildingType_WorkerTradeLevel1;
            }
        }

        /// <summary>
        /// Stone payload depends on the skin; the cast needs the destination's info to be a
        /// QuarryBuildingInfo. Any other spruce type leaves Payload as it was.
        /// </summary>
        public override void BeginDispatch(Character sender)
        {
            WorkerCharacter worker = (WorkerCharacter)sender;
            switch (CharacterManager.Instance().GetCurrentSpruceType())
            {
                case CharacterType.CharacterType_Worker:
                    worker.Payload = new IncomePayload(0, ((QuarryBuildingInfo)worker.mDestination.GetBuildingInfo()).Trade_1_Stone);
                    break;
                case CharacterType.CharacterType_Camel:
                    worker.Payload = new IncomePayload(0, ((QuarryBuildingInfo)worker.mDestination.GetBuildingInfo()).Trade_1_Camel_Stone);
                    break;
                case CharacterType.CharacterType_Elephant:
                    worker.Payload = new IncomePayload(0, ((QuarryBuildingInfo)worker.mDestination.GetBuildingInfo()).Trade_1_Elephant_Stone);
                    break;
            }
        }

        /// <summary>
        /// Time comes straight from the quarry's per-skin field, with no speedup factor applied,
        /// unlike the build-time actions.
        /// </summary>
        public override void UpdateActionDuration(Character sender)
        {
            WorkerCharacter worker = (WorkerCharacter)sender;
            switch (CharacterManager.Instance().GetCurrentSpruceType())
            {
                case CharacterType.CharacterType_Worker:
                    worker.mActionDuration = ((QuarryBuildingInfo)worker.mDestination.GetBuildingInfo()).Trade_1_TimeInSecond;
                    break;
                case CharacterType.CharacterType_Camel:
                    worker.mActionDuration = ((QuarryBuildingInfo)worker.mDestination.GetBuildingInfo()).Trade_1_Camel_TimeInSecond;
                    break;
                case CharacterType.CharacterType_Elephant:
                    worker.mActionDuration = ((QuarryBuildingInfo)worker.mDestination.GetBuildingInfo()).Trade_1_Elephant_TimeInSecond;
                    break;
            }
        }
    }

    /// <summary>
    /// Same pattern as level 1, reading the Trade_2 fields.
    /// </summary>
    public class CharacterAction_WorkerTrade_Level2 : WorkerTradeActionType
    {
        public override int Type
        {
            get
            {
                return (int)BuildingTypeID.BuildingType_WorkerTradeLevel2;
            }
        }

        public override void BeginDispatch(Character sender)
        {
            WorkerCharacter worker = (WorkerCharacter)sender;
            switch (CharacterManager.Instance().GetCurrentSpruceType())
            {
                case CharacterType.CharacterType_Worker:
                    worker.Payload = new IncomePayload(0, ((QuarryBuildingInfo)worker.mDestination.GetBuildingInfo()).Trade_2_Stone);
                    break;
                case CharacterType.CharacterType_Camel:
                    worker.Payload = new IncomePayload(0, ((QuarryBuildingInfo)worker.mDestination.GetBuildingInfo()).Trade_2_Camel_Stone);
                    break;
                case CharacterType.CharacterType_Elephant:
                    worker.Payload = new IncomePayload(0, ((QuarryBuildingInfo)worker.mDestination.GetBuildingInfo()).Trade_2_Elephant_Stone);
                    break;
            }
        }

        public override void UpdateActionDuration(Character sender)
        {
            WorkerCharacter worker = (WorkerCharacter)sender;
            switch (CharacterManager.Instance().GetCurrentSpruceType())
            {
                case CharacterType.CharacterType_Worker:
                    worker.mActionDuration = ((QuarryBuildingInfo)worker.mDestination.GetBuildingInfo()).Trade_2_TimeInSecond;
                    break;
                case CharacterType.CharacterType_Camel:
                    worker.mActionDuration = ((QuarryBuildingInfo)worker.mDestination.GetBuildingInfo()).Trade_2_Camel_TimeInSecond;
                    break;
                case CharacterType.CharacterType_Elephant:
                    worker.mActionDuration = ((QuarryBuildingInfo)worker.mDestination.GetBuildingInfo()).Trade_2_Elephant_TimeInSecond;
                    break;
            }
        }
    }

    /// <summary>
    /// Same pattern as level 1, reading the Trade_3 fields.
    /// </summary>
    public class CharacterAction_WorkerTrade_Level3 : WorkerTradeActionType
    {
        public override int Type
        {
            get
            {
                return (int)BuildingTypeID.BuildingType_WorkerTradeLevel3;
            }
        }

        public override void BeginDispatch(Character sender)
        {
            WorkerCharacter worker = (WorkerCharacter)sender;
            switch (CharacterManager.Instance().GetCurrentSpruceType())
            {
                case CharacterType.CharacterType_Worker:
                    worker.Payload = new IncomePayload(0, ((QuarryBuildingInfo)worker.mDestination.GetBuildingInfo()).Trade_3_Stone);
                    break;
                case CharacterType.CharacterType_Camel:
                    worker.Payload = new IncomePayload(0, ((QuarryBuildingInfo)worker.mDestination.GetBuildingInfo()).Trade_3_Camel_Stone);
                    break;
                case CharacterType.CharacterType_Elephant:
                    worker.Payload = new IncomePayload(0, ((QuarryBuildingInfo)worker.mDestination.GetBuildingInfo()).Trade_3_Elephant_Stone);
                    break;
            }
        }

        public override void UpdateActionDuration(Character sender)
        {
            WorkerCharacter worker = (WorkerCharacter)sender;
            switch (CharacterManager.Instance().GetCurrentSpruceType())
            {
                case CharacterType.CharacterType_Worker:
                    worker.mActionDuration = ((QuarryBuildingInfo)worker.mDestination.GetBuildingInfo()).Trade_3_TimeInSecond;
                    break;
                case CharacterType.CharacterType_Camel:
                    worker.mActionDuration = ((QuarryBuildingInfo)worker.mDestination.GetBuildingInfo()).Trade_3_Camel_TimeInSecond;
                    break;
                case CharacterType.CharacterType_Elephant:
                    worker.mActionDuration = ((QuarryBuildingInfo)worker.mDestination.GetBuildingInfo()).Trade_3_Elephant_TimeInSecond;
                    break;
            }
        }
    }

    /// <summary>
    /// Opens a treasure: character ID 0 upgrades the building to its own current type, and the
    /// worker plays OpenTreasure.
    /// </summary>
    public class CharacterAction_Dig_Treasure : WorkerActionType
    {
        public override int Type
        {
            get
            {
                return (int)BuildingTypeID.BuildingType_DigTreasure;
            }
        }

        public override void UpdateWaitingCharacter(Character sender)
        {
            WorkerCharacter worker = (WorkerCharacter)sender;
            if (worker.mCharacterID == 0)
            {
                worker.mDestination.StartUpgrade(worker.mDestination.GetBuildingInfo().buildingTypeID);
            }
            worker.PlayAnim("OpenTreasure", true);
            // Uses the worker's current facing rather than a direction computed toward the
            // building.
            worker.AddIdleAnimal(worker.Position + GetIdleAnimalPositionOffset(worker.mCurrentDirection));
        }

        public override void UpdateActionDuration(Character sender)
        {
            WorkerCharacter worker = (WorkerCharacter)sender;
            worker.mActionDuration = worker.mDestination.GetBuildingInfo().TimeToBuildInSeconds * CharacterManager.Instance().GetCharacterTypeSpeedup();
        }
    }

    /// <summary>
    /// Repairs a bridge; its Type comes from PendingBuildingType rather than BuildingTypeID.
    /// </summary>
    public class CharacterAction_Repair_Bridge : WorkerActionType
    {
        public override int Type
        {
            get
            {
                return (int)PendingBuildingType.Repair_Bridge;
            }
        }

        /// <summary>
        /// Only Bottom_Right and Top_Left have offsets; any other facing logs an error and the
        /// worker stays unshifted.
        /// </summary>
        public override Vector2 GetPositionOffset(CharacterDirection dirAnim)
        {
            switch (dirAnim)
            {
                case CharacterDirection.Bottom_Right:
                    return new Vector2(-45f, 0f);
                case CharacterDirection.Top_Left:
                    return new Vector2(55f, 10f);
                default:
                    Debug.LogError("DIRECTION NOT REDEFINED : " + dirAnim);
                    return Vector2.zero;
            }
        }

        public override void UpdateWaitingCharacter(Character sender)
        {
            WorkerCharacter worker = (WorkerCharacter)sender;
            if (worker.mCharacterID == 0)
            {
                // Character ID 0 starts the upgrade before the animation is chosen, the reverse of
                // the rock action's order.
                worker.mDestination.StartUpgrade((BuildingTypeID)Type);
            }

            Vector2 directionVector;
            Vector2 destCenter = Grid.Instance().GetScreenCenterPosition(worker.mDestination.gridPosX, worker.mDestination.gridPosY);
            CharacterDirection direction = Character.GetDirection(worker.CenterPosition - worker.mOffset, destCenter, out directionVector);
            worker.AddIdleAnimal(worker.Position + GetIdleAnimalPositionOffset(direction));
            switch (direction)
            {
                case CharacterDirection.Top_Left:
                    worker.PlayAnim("DigTopLeft", true);
                    break;
                case CharacterDirection.Top_Right:
                    worker.PlayAnim("DigTopRight", true);
                    break;
                case CharacterDirection.Bottom_Right:
                    worker.PlayAnim("DigBottomRight", true);
                    break;
                case CharacterDirection.Bottom_Left:
                    worker.PlayAnim("DigBottomLeft", true);
                    break;
            }
        }

        public override void UpdateActionDuration(Character sender)
        {
            WorkerCharacter worker = (WorkerCharacter)sender;
            // Time is read from the pending building info, scaled by the spruce speedup.
            worker.mActionDuration = worker.mDestination.GetPendingBuildingInfo().TimeToBuildInSeconds * CharacterManager.Instance().GetCharacterTypeSpeedup();
        }
    }

    /// <summary>
    /// Removes a crocodile with the spit animations and a looping attack sound.
    /// </summary>
    public class CharacterAction_Remove_Crocodile : WorkerActionType
    {
        public override int Type
        {
            get
            {
                return (int)BuildingTypeID.BuildingType_RemoveCrocodile;
            }
        }

        public override Vector2 GetPositionOffset(CharacterDirection dirAnim)
        {
            switch (dirAnim)
            {
                case CharacterDirection.Bottom_Left:
                    return new Vector2(0f, -32f);
                case CharacterDirection.Bottom_Right:
                    return new Vector2(-45f, 0f);
                case CharacterDirection.Top_Left:
                    return new Vector2(55f, 10f);
                case CharacterDirection.Top_Right:
                    return new Vector2(0f, 32f);
                default:
                    return Vector2.zero;
            }
        }

        public override void UpdateWaitingCharacter(Character sender)
        {
            WorkerCharacter worker = (WorkerCharacter)sender;
            if (worker.mCharacterID == 0)
            {
                // Character ID 0 starts the removal before the spit animation is picked.
                worker.mDestination.StartDemolish();
            }

            Vector2 directionVector = Vector2.zero;
            Vector2 destCenter = Grid.Instance().GetScreenCenterPosition(worker.mDestination.gridPosX, worker.mDestination.gridPosY);
            CharacterDirection direction = Character.GetDirection(worker.CenterPosition - worker.mOffset, destCenter, out directionVector);
            // Spit keys are registered only under camel and elephant skins.
            switch (direction)
            {
                case CharacterDirection.Top_Left:
                    worker.PlayAnim("SpitTopLeft", true);
                    break;
                case CharacterDirection.Top_Right:
                    worker.PlayAnim("SpitTopRight", true);
                    break;
                case CharacterDirection.Bottom_Right:
                    worker.PlayAnim("SpitBottomRight", true);
                    break;
                case CharacterDirection.Bottom_Left:
                    worker.PlayAnim("SpitBottomLeft", true);
                    break;
            }
            // The looping handle is kept in mSpitAudio; any spruce type other than Camel plays the
            // elephant sound.
            if(CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Camel)
            {
                worker.mSpitAudio = AudioManager.PlayLoopingSFX("36_Camel_attack");
            }
            else
            {
                worker.mSpitAudio = AudioManager.PlayLoopingSFX("40_Elephant_attack");
            }
        }

        public override void UpdateActionDuration(Character sender)
        {
            WorkerCharacter worker = (WorkerCharacter)sender;
            // Scaled by the spruce speedup, like demolition.
            worker.mActionDuration = worker.mDestination.GetBuildingInfo().TimeToBuildInSeconds * CharacterManager.Instance().GetCharacterTypeSpeedup();
        }
    }
    #region SpruceStates
    /// <summary>
    /// Cross-fade state entered from SpruceUpCharacter; every update advances the worker's timer
    /// and blends the old and new sprites until the timer reaches 0.5.
    /// </summary>
    public class CharacterStateSprucing_Up : CharacterState
    {
        public override void UpdateStateSpecific(Character sender)
        {
            WorkerCharacter worker = sender as WorkerCharacter;
            // The timer was reset and started in SpruceUpCharacter, so getTime measures time since
            // the skin change began.
            worker.mCharacterTimer.Update();
            //In All cases : time is 50% so it is the right moment to stop transition ! 
            if (worker.mCharacterTimer.getTime() >= 0.5f)
            {
                if (worker.mPendingSprite != null)
                {
                    // The old sprite is freed only once the fade ends, so it stays visible while
                    // fading.
                    worker.mPendingSprite.FreeSprite();
                    worker.mPendingSprite = null;
                }
                // Control returns to whatever state was active before sprucing.
                worker.State = worker.PreviousState;
                //restart CurrentSound
                if (worker.Payload.IsCharged)
                {
                    if (worker.mWalkingSound != null)
                    {
                        worker.StopWalkingSound();
                        worker.PlayWalkingSound();
                    }
                }
                else
                {
                    if (worker.mRunningSound != null)
                    {
                        worker.StopRunningSound();
                        worker.PlayRunningSound();
                    }
                }
                // The new sprite is forced to full alpha, whatever value the last fade step left
                // it at.
                worker.mSprite.SetColor(new Color(0f, 0f, 0f, 1f));
            }
            else
            {
                float transition = 0f;
                // Maps 0 to 0.5 onto 0 to 1; at time 0.25 the value is 0.5, so the old sprite is
                // at alpha 0.5 while the new one rises to 0.5.
                transition = worker.mCharacterTimer.getTime() / 0.5f;
                if (worker.mPendingSprite != null)
                {
                    worker.mPendingSprite.SetColor(new Color(0f, 0f, 0f, 1f - transition));
                }
                // With an idle animal present, the animal fades in instead of mSprite, which keeps
                // its alpha until the end step sets it to 1.
                if(worker.mIdleAnimalSprite != null)
                {
                    worker.mIdleAnimalSprite.SetColor(new Color(0f, 0f, 0f, transition));
                }
                else
                {
                    worker.mSprite.SetColor(new Color(0f, 0f, 0f, transition));
                }
            }
        }
    }
    #endregion SpruceStates
}
