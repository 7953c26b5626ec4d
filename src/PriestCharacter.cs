/*
 * Defines the jobs a priest carries out at a building. Each nested action type gives a fixed Type
 * id, the length of the timed action, the payload the priest brings back and what plays while it
 * waits at the building. The overrides take the acting character as sender, cast it to
 * PriestCharacter, and read or write its mDestination, mActionDuration and Payload. When the timed
 * action ends, the priest paths back to its sanctuary in the Backhome running state. Priests go
 * back to ResourceManager at that point for some actions, on cancel, or when the character is
 * freed while carrying something.
 */
using UnityEngine;

public class PriestCharacter : Character
{
    public abstract class PriestActionType : ActionType
    {
        /// <summary>
        /// Default waiting step for priest actions: the building's collection is started and the
        /// priest loops the Collect animation.
        /// </summary>
        public override void UpdateWaitingCharacter(Character sender)
        {
            PriestCharacter priest = sender as PriestCharacter;

            // Only the priest whose mCharacterID is 0 starts the building-side process, so it runs
            // once even though every priest plays the animation.
            if (priest.mCharacterID == 0) {
                priest.mDestination.StartCollecting();
            }
            priest.PlayAnim("Collect", true);
        }
    }

    public class CharacterAction_Pay_Nomad : PriestActionType
    {
        public override int Type
        {
            get { return 3001; }
        }

        /// <summary>
        /// The standing offset depends on the facing direction, 22 units along one axis; for
        /// example Bottom_Left gives (0, -22). Any direction not listed gets no offset.
        /// </summary>
        public override Vector2 GetPositionOffset(CharacterDirection dirAnim)
        {
            switch (dirAnim) {
                case CharacterDirection.Bottom_Left:
                    return new Vector2(0f, -22f);
                case CharacterDirection.Bottom_Right:
                    return new Vector2(-22f, 0f);
                case CharacterDirection.Top_Left:
                    return new Vector2(22f, 0f);
                case CharacterDirection.Top_Right:
                    return new Vector2(0f, 22f);
            }

            return Vector2.zero;
        }

        public override void UpdateActionDuration(Character sender)
        {
            PriestCharacter priest = sender as PriestCharacter;
            priest.mActionDuration = priest.mDestination.GetBuildingInfo().TimeToCollectInSeconds;
        }

        public override void UpdateWaitingCharacter(Character sender)
        {
            PriestCharacter priest = sender as PriestCharacter;

            // As in the base class, only priest 0 triggers the building call, here StartDemolish
            // on the destination.
            if (priest.mCharacterID == 0) {
                priest.mDestination.StartDemolish();
            }

            Vector2 nilOffset;
            // The facing is taken from the priest's centre without its standing offset toward the
            // building's screen centre. GetDirection's own offset output is not used.
            Vector2 destinationPosition = Grid.Instance().GetScreenCenterPosition(priest.mDestination.gridPosX, priest.mDestination.gridPosY);
            CharacterDirection directionToFace = GetDirection(priest.CenterPosition - priest.mOffset, destinationPosition, out nilOffset);

            switch (directionToFace) {
                case CharacterDirection.Bottom_Left:
                    priest.PlayAnim("TalkBottomLeft", true);
                    break;
                case CharacterDirection.Bottom_Right:
                    priest.PlayAnim("TalkBottomRight", true);
                    break;
                case CharacterDirection.Top_Left:
                    priest.PlayAnim("TalkTopLeft", true);
                    break;
                case CharacterDirection.Top_Right:
                    priest.PlayAnim("TalkTopRight", true);
                    break;
            }
            // The building's nomad animation gets the same direction as the priest's talk
            // animation, so the two stay in step.
            priest.mDestination.PlayNomadAnim(directionToFace);
            if (priest.mCharacterID == 0) {
                // The looping audio handle is kept on the destination in mTraderAudio, and only
                // priest 0 starts it, so several priests don't stack the loop.
                priest.mDestination.mTraderAudio = AudioManager.PlayLoopingSFX("21_Trade_talk");
            }
        }
    }

    public class CharacterAction_Collect : PriestActionType
    {
        public override int Type
        {
            get { return 2003; }
        }

        /// <summary>
        /// Sets the payload to the building's CollectedGold, with zero in the second slot, at
        /// dispatch time and clears the building's icon.
        /// </summary>
        public override void BeginDispatch(Character sender)
        {
            PriestCharacter priest = sender as PriestCharacter;
            priest.Payload = new IncomePayload(priest.mDestination.GetBuildingInfo().CollectedGold, 0);
            priest.mDestination.RemoveIcon();
        }

        public override void UpdateActionDuration(Character sender)
        {
            PriestCharacter priest = sender as PriestCharacter;
            priest.mActionDuration = priest.mDestination.GetBuildingInfo().TimeToCollectInSeconds;
        }
    }

    public class CharacterAction_Collect_Temple : PriestActionType
    {
        public override int Type
        {
            get { return 2004; }
        }

        /// <summary>
        /// Temple collection passes the gold to the sanctuary with GoldChanged and false as the
        /// second argument.
        /// </summary>
        protected override void AddGold(Building sanctuary, int gold)
        {
            sanctuary.GoldChanged(gold, false);
        }

        public override void UpdateActionDuration(Character sender)
        {
            PriestCharacter priest = sender as PriestCharacter;
            priest.mActionDuration = priest.mDestination.GetBuildingInfo().TimeToCollectInSeconds;
        }
    }

    public abstract class PriestTradeActionType : PriestActionType
    {
        /// <summary>
        /// Market trades carry the given gold amount. The destination's building info must be a
        /// MarketBuildingInfo, or the cast throws InvalidCastException.
        /// </summary>
        public static void UpdateTradeActionDuration(PriestCharacter sender, int gold)
        {
            sender.Payload = new IncomePayload(gold, 0);
            sender.mActionDuration = ((MarketBuildingInfo)sender.mDestination.GetBuildingInfo()).TimeToCollectInSeconds;
        }

        /// <summary>
        /// Port exchanges take their duration from PortBuildingInfo, which has the same cast
        /// requirement. Gold goes in the first payload slot and Stone in the second. Any other
        /// resource type leaves Payload as it was.
        /// </summary>
        public static void UpdatePortTradeActionDuration(PriestCharacter sender, int amount, Building.PortTradeResource type)
        {
            sender.mActionDuration = ((PortBuildingInfo)sender.mDestination.GetBuildingInfo()).TimeToExchangeInSeconds;
            switch (type) {
                case Building.PortTradeResource.Gold:
                    sender.Payload = new IncomePayload(amount, 0);
                    break;
                case Building.PortTradeResource.Stone:
                    sender.Payload = new IncomePayload(0, amount);
                    break;
            }
        }

        protected override void AddGold(Building sanctuary, int gold)
        {
            sanctuary.GoldChanged(gold, false);
        }

    }

    public class CharacterAction_PriestTrade_Level1 : PriestTradeActionType
    {
        public override int Type
        {
            get { return 2005; }
        }

        public override void UpdateActionDuration(Character sender)
        {
            PriestCharacter priest = sender as PriestCharacter;
            // The three trade levels differ only in which gold amount they read from the
            // destination's mMarketTradeInfo: Trade_1_Gold, Trade_2_Gold or Trade_3_Gold.
            UpdateTradeActionDuration(priest, priest.mDestination.mMarketTradeInfo.Trade_1_Gold);
        }
    }

    public class CharacterAction_PriestTrade_Level2 : PriestTradeActionType
    {
        public override int Type
        {
            get { return 2006; }
        }

        public override void UpdateActionDuration(Character sender)
        {
            PriestCharacter priest = sender as PriestCharacter;
            UpdateTradeActionDuration(priest, priest.mDestination.mMarketTradeInfo.Trade_2_Gold);
        }
    }

    public class CharacterAction_PriestTrade_Level3 : PriestTradeActionType
    {
        public override int Type
        {
            get { return 2007; }
        }

        public override void UpdateActionDuration(Character sender)
        {
            PriestCharacter priest = sender as PriestCharacter;
            UpdateTradeActionDuration(priest, priest.mDestination.mMarketTradeInfo.Trade_3_Gold);
        }
    }

    public class CharacterAction_Priest_ActivatePort : PriestTradeActionType
    {
        public override int Type
        {
            get { return 8001; }
        }

        public override void UpdateActionDuration(Character sender)
        {
            PriestCharacter priest = sender as PriestCharacter;
            // Activation uses TimeToActivateInSeconds and sets no payload here.
            priest.mActionDuration = ((PortBuildingInfo)priest.mDestination.GetBuildingInfo()).TimeToActivateInSeconds;
        }

        public override void UpdateWaitingCharacter(Character sender)
        {
            PriestCharacter priest = sender as PriestCharacter;

            if (priest.mCharacterID == 0) {
                priest.mDestination.ActivatePort();
            }

            // The talk animation always faces top-right, whatever the priest's position.
            priest.PlayAnim("TalkTopRight", true);
        }
    }

    public class CharacterAction_Priest_ExchangePort : PriestTradeActionType
    {
        public override int Type
        {
            get { return 8002; }
        }

        public override void UpdateActionDuration(Character sender)
        {
            PriestCharacter priest = sender as PriestCharacter;
            // The payload comes from the right-hand side of the destination's current port trade,
            // both its amount and its resource type.
            UpdatePortTradeActionDuration(priest, priest.mDestination.mCurrentPortTradeInfo.amountRight, priest.mDestination.mCurrentPortTradeInfo.resourceRight);
        }

        public override void UpdateWaitingCharacter(Character sender)
        {
            PriestCharacter priest = sender as PriestCharacter;

            if (priest.mCharacterID == 0) {
                priest.mDestination.Exchange();
            }

            priest.PlayAnim("TalkTopRight", true);
        }
    }

    public PriestCharacter()
        : base()
    {
    }

    protected override void InitSpecific()
    {
        Sprite spriteToAdd = null;

        // All walk, run, idle and collect keys map to one shared "priest" sprite instance. Talk
        // keys share "priest2", and celebrating uses "priest_dance". Each sprite starts hidden.
        spriteToAdd = SpriteSet.InstanciateAnimatedSprite("priest");
        spriteToAdd.hidden = true;
        mAnimationArr["WalkTopLeft"] = spriteToAdd;
        mAnimationArr["WalkTopRight"] = spriteToAdd;
        mAnimationArr["WalkBottomRight"] = spriteToAdd;
        mAnimationArr["WalkBottomLeft"] = spriteToAdd;
        mAnimationArr["RunTopLeft"] = spriteToAdd;
        mAnimationArr["RunTopRight"] = spriteToAdd;
        mAnimationArr["RunBottomRight"] = spriteToAdd;
        mAnimationArr["RunBottomLeft"] = spriteToAdd;
        mAnimationArr["Idle"] = spriteToAdd;
        mAnimationArr["Collect"] = spriteToAdd;

        spriteToAdd = SpriteSet.InstanciateAnimatedSprite("priest2");
        spriteToAdd.hidden = true;
        mAnimationArr["TalkTopLeft"] = spriteToAdd;
        mAnimationArr["TalkTopRight"] = spriteToAdd;
        mAnimationArr["TalkBottomRight"] = spriteToAdd;
        mAnimationArr["TalkBottomLeft"] = spriteToAdd;

        spriteToAdd = SpriteSet.InstanciateAnimatedSprite("priest_dance");
        spriteToAdd.hidden = true;
        mAnimationArr["priest_celebrate"] = spriteToAdd;

    }

    public override CharacterType GetCharacterType()
    {
        return CharacterType.CharacterType_Priest;
    }

    protected override void CancelActionSpecific()
    {
        // Cancelling returns one priest to the ResourceManager pool.
        ResourceManager.Instance().FreePriests(1);

    }

    protected override void UpdateCharacterSkin()
    {
    }

    protected override void UpdateDance()
    {
        PlayAnimRandom("priest_celebrate");
    }

    protected override void TimedActionFinished()
    {
        // The return path runs from the action's location to the sanctuary. The trigger is sent
        // before the state switches to running back home.
        mPath = CalculatePathToDestination(mDestinationLocation, GetSanctuaryLocation());
        ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.CharacterActionDone(this));
        State = new CharacterStateRunning_Backhome();

        // For a temple, the payload is replaced by whatever CollectGoldFromTemple returns, with
        // zero in the second slot.
        if (mDestination.GetBuildingInfo().buildingTypeID == BuildingTypeID.Temple) {
            Payload = new IncomePayload(mDestination.CollectGoldFromTemple(), 0);
        }
        // Pay_Nomad and ActivatePort release their priest as soon as the timed action ends. Other
        // actions release one here only through FreeCharacter, and only when CarriesStuff is true.
        if (Action is CharacterAction_Pay_Nomad) {
            ResourceManager.Instance().FreePriests(1);
        }

        if (Action is CharacterAction_Priest_ActivatePort) {
            ResourceManager.Instance().FreePriests(1);
        }
    }

    protected override void FreeCharacter()
    {
        // A priest that carries nothing is freed without a trigger or a release.
        if (CarriesStuff) {
            ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.CharacterActionDone(this));
            ResourceManager.Instance().FreePriests(1);
        }
    }

    protected override float GetMovementSpeedVariation()
    {
        // Speed factor: 0.3 while celebrating, 0.7 while carrying a load home, and 1 in every
        // other case.
        if (State is CharacterStateRunning_Celebrate) {
            return 0.3f;
        } else if (CarriesStuff && State is CharacterStateRunning_Backhome) {
            return 0.7f;
        }

        return 1f;
    }

    protected override string GetMovementPrefix()
    {
        // Carrying a load home walks and everything else runs. This matches the 0.7 speed factor
        // above.
        return (CarriesStuff && State is CharacterStateRunning_Backhome) ? "Walk" : "Run";
    }

}
