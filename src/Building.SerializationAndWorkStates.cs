/*
 * Saves and restores a building's runtime state, and defines the state objects that drive its
 * per-frame behaviour. PrepareSerialization copies live sprite positions, trader presence and
 * accessibility into the mSerialize fields. After loading, RestoreSerializedValues,
 * RestoreAccessibility and RestoreProgressBar apply those values again. A building is written as
 * its unique ID and found again through BuildingManager. Its current state is written as a name
 * and rebuilt by a string switch that falls back to StateWaiting. The nested state classes receive
 * the owning Building as sender and read and write its fields directly; the structural-work states
 * finish timed jobs, and the eating state consumes stone and gold tick by tick until the costs are
 * met.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class Building : MonoBehaviour
{
    /// <summary>
    /// Puts each sprite back at the center position saved by PrepareSerialization, skipping any
    /// sprite that does not exist. It recreates the trader sprite if one existed at save time. For
    /// an embellishment that is not being built or demolished, it replays the embellish animation
    /// and then sets the finished state.
    /// </summary>
    public void RestoreSerializedValues()
    {
        if (mCurrentSprite != null)
        {
            mCurrentSprite.SetCenterPosition(mSerializeCenterPos);
        }

        if (mConstructingSprite != null)
        {
            mConstructingSprite.SetCenterPosition(mSerializeConstructingSpriteCenterPos);
        }

        if (mBridgeFrontPartSprite != null)
        {
            mBridgeFrontPartSprite.SetCenterPosition(mSerializeBridgeFrontSpriteCenterPos);
        }

        if (mSerializeTraderExists)
            InstanciateTradeSprite(1f);

        // EmbellishAnimFinished is called directly, right after the animation starts, so a loaded
        // embellishment reaches its finished state at once instead of waiting for an animation
        // callback. Buildings under construction or demolition skip this, because
        // StateStructuralWork drives their sprites.
        if (mCurrentBuildingInfo.IsEmbelish && !(CurrentState is StateDemolishing) && !(CurrentState is StateInConstruction))
        {
            PlayEmbelishAnim();
            EmbellishAnimFinished();
        }
    }

    /// <summary>
    /// Copies the saved accessibility flag back. The progress bar is shown only for an accessible
    /// house that is not in RentAvailable. For example, an accessible house in RentAvailable, or
    /// any building that is not accessible, gets UpdateProgressBar(false).
    /// </summary>
    public void RestoreAccessibility()
    {
        mIsAccessible = mSerializeAccessible;
        UpdateProgressBar(mSerializeAccessible && GetBuildingInfo().IsHouse && CurrentState.Type != Building.BuildingState.RentAvailable);
    }

    /// <summary>
    /// Init runs first, before the chip swap and the delegate binding that follow, which use
    /// mProgressBarChip, mProgressBar and mCollectProgressBar. Both bars are then bound to
    /// GetProgress, so each frame they ask the building for its progress.
    /// </summary>
    public void RestoreProgressBar()
    {
        Init();
        RestoreProgressBarChip();

        mProgressBar.SetDelegate(GetProgress);
        mCollectProgressBar.SetDelegate(GetProgress);
    }

    /// <summary>
    /// Only a building that is upgrading into an uncovered treasure gets the treasure chip. The old
    /// chip is freed before the field is overwritten, so the sprite it held is released rather than
    /// dropped.
    /// </summary>
    void RestoreProgressBarChip()
    {
        if (CurrentState.Type == Building.BuildingState.Upgrading && mCurrentBuildingInfo.IsTreasureUncovered)
        {
            mProgressBarChip.FreeSprite();
            mProgressBarChip = SpriteSet.InstanciateSprite("ingame_treasure_chip");
            UpdateProgressBarChipPosition();
        }
    }

    /// <summary>
    /// A building is saved as the decimal text of its unique ID. Deserialize reverses this by
    /// parsing that text and looking the building up in BuildingManager. Int32.Parse throws
    /// FormatException on non-numeric text.
    /// </summary>
    public string Serialize()
    {
        return GetUniqueID().ToString();
    }

    public static object Deserialize(string s)
    {
        return BuildingManager.Instance().GetBuildingByID(System.Int32.Parse(s));
    }

    /// <summary>
    /// GetType returns the runtime type, so a subclass of Building reports its own type name.
    /// </summary>
    public string GetName() { return this.GetType().ToString(); }


    #region BuildingState Classes
    /// <summary>
    /// Base class for building states. Every method takes the owning Building as sender and works
    /// on that building's fields. Subclasses report their enum Type and override only the update or
    /// progress behaviour that differs.
    /// </summary>
    public abstract class BuildingStateType
    {
        private static Dictionary<string, int> di;

        public abstract Building.BuildingState Type { get; }

        /// <summary>
        /// The state is saved as the name of its Type enum value, which Deserialize below maps back
        /// to a new instance.
        /// </summary>
        public string Serialize()
        {
            return this.Type.ToString();
        }

        /// <summary>
        /// Each call returns a new instance, so loaded buildings never share a state object. Any
        /// text not matched by a case falls through to a new StateWaiting; this includes null,
        /// since a switch on a null string matches no case label.
        /// </summary>
        public static object Deserialize(string s)
        {
            switch (s)
            {
                case "Waiting":
                    return new StateWaiting();
                case "Idle":
                    return new StateIdle();
                case "InConstruction":
                    return new StateInConstruction();
                case "InTraining":
                    return new StateInTraining();
                case "Upgrading":
                    return new StateUpgrading();
                case "EatingMode":
                    return new StateEatingMode();
                case "Demolishing":
                    return new StateDemolishing();
                case "DemolishingRock":
                    return new StateDemolishingRock();
                case "PayingNomad":
                    return new StatePayingNomad();
                case "RemoveCrocodile":
                    return new StateRemovingCrocodile();
                case "RentAvailable":
                    return new StateRentAvailable();
                case "WaitingForWorker":
                    return new StateWaitingForWorker();
                case "WaitingForPriest":
                    return new StateWaitingForPriest();
                case "Collecting":
                    return new StateCollecting();
                case "ExtractingRessource_Level1":
                    return new StateExtractingRessource_Level1();
                case "ExtractingRessource_Level2":
                    return new StateExtractingRessource_Level2();
                case "ExtractingRessource_Level3":
                    return new StateExtractingRessource_Level3();
				case "MarketTradeAvailable":
					return new StateMarketTradeAvailable();
                case "StatePortNotActivated":
                    return new StatePortNotActivated();
                case "StatePortWaitingForTrade":
                    return new StatePortWaitingForTrade();
                case "StatePortTradeAvailable":
                    return new StatePortTradeAvailable();
                case "StatePortWaitingForPriest":
                    return new StatePortWaitingForPriest();
                case "StatePortWaitingAndTrading":
                    return new StatePortWaitingAndTrading();
                case "StatePortActivating":
                    return new StatePortActivating();
                case "StatePortWaitingForTradingPriest":
                    return new StatePortWaitingForTradingPriest();
            }

            return new StateWaiting();
        }

        /// <summary>
        /// Does nothing by default. States whose behaviour changes over time override it, and it is
        /// called with the owning building.
        /// </summary>
        public virtual void Update(Building sender)
        {
        }

        /// <summary>
        /// Returns -1 for building types whose enum value lies outside HouseLvl1 to Temple, which
        /// marks them as having no rent progress. Otherwise it returns the collect timer divided by
        /// the collection interval, clamped to 0 to 1, and 0 when the interval is not positive. For
        /// example, 45 s of a 60 s interval gives 0.75, and 90 s gives 1.5, clamped to 1.
        /// </summary>
        public virtual float GetRentProgress(Building sender)
        {
			if (sender.mCurrentBuildingInfo.buildingTypeID < BuildingTypeID.HouseLvl1 ||
			sender.mCurrentBuildingInfo.buildingTypeID > BuildingTypeID.Temple)
			{
                return -1f;
            }

            float p = 0.0f;

            if (sender.mCurrentBuildingInfo.TimeBetweenCollectionInSeconds > 0.0f)
            {
                p = sender.mCollectTimer.getTime() / sender.mCurrentBuildingInfo.TimeBetweenCollectionInSeconds;
            }

            return Mathf.Clamp(p, 0.0f, 1.0f);
        }

        /// <summary>
        /// Returns trade timer over TimeBeforeDeal, with no clamping, so the value passes 1 once
        /// the timer outruns the deal time. The cast throws InvalidCastException if the building
        /// info is not a MarketBuildingInfo.
        /// </summary>
        public virtual float GetTradeProgress(Building sender)
        {
            return sender.mTradeTimer.getTime() / ((MarketBuildingInfo)sender.mCurrentBuildingInfo).TimeBeforeDeal;
        }

        /// <summary>
        /// Both operands are cast to float so the result is a fraction. Integer division would give
        /// 0 until the temple is full. For example, 150 gold with a maximum of 300 gives 0.5.
        /// </summary>
        public virtual float GetTempleProgress(Building sender)
        {
            return ((float)sender.mCurrentTempleGoldTotal / (float)((TempleBuildingInfo)sender.mCurrentBuildingInfo).MaximumGoldKept);
        }

        /// <summary>
        /// Fraction of the port activation time elapsed on mBuildingTimer. It needs
        /// PortBuildingInfo, or the cast throws.
        /// </summary>
        protected virtual float GetActivationPortProgress(Building sender)
        {
            return sender.mBuildingTimer.getTime() / ((PortBuildingInfo)sender.mCurrentBuildingInfo).TimeToActivateInSeconds;
        }

        /// <summary>
        /// Fraction of the interval between port trade offers elapsed on mPortTradeTimer. The value
        /// is not clamped.
        /// </summary>
        public virtual float GetTradePortProgress(Building sender)
        {
            return sender.mPortTradeTimer.getTime() / ((PortBuildingInfo)sender.mCurrentBuildingInfo).TimeBetweenOffersInSeconds;
        }


        /// <summary>
        /// Default progress for non-temple buildings. States with a timed job override this, or
        /// override GetProgress itself.
        /// </summary>
        protected virtual float GetNonTempleProgress(Building sender)
        {
            return 0f;
        }

        /// <summary>
        /// Temples always report their gold fill ratio through this base version. Subclasses that
        /// override GetProgress as a whole, such as the construction and demolition states, bypass
        /// this temple check.
        /// </summary>
        public virtual float GetProgress(Building sender)
        {
            if (sender.mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Temple)
            {
                return(GetTempleProgress(sender));
            }
            else
            {
                return(GetNonTempleProgress(sender));
            }
        }
		
        /// <summary>
        /// Gold is added only while the building is accessible, and the total is capped at
        /// MaximumGoldKept. For example, with a cap of 300 and 280 stored, adding 50 leaves 300.
        /// The coin animation starts only if it is not already playing, so quick repeated deposits
        /// do not restart it. It plays at an offset of (30, -75) from the building center, and
        /// EffectsFinished runs when it ends.
        /// </summary>
        public virtual void AddGoldToTemple(Building sender, int goldToAdd)
        {
            if ( sender.mIsAccessible )
            {
                //nothing is added, if the temple is not accessible.
                sender.mCurrentTempleGoldTotal += goldToAdd;
                if (sender.mCurrentTempleGoldTotal > ((TempleBuildingInfo)sender.GetBuildingInfo()).MaximumGoldKept)
                {
                    sender.mCurrentTempleGoldTotal = ((TempleBuildingInfo)sender.GetBuildingInfo()).MaximumGoldKept;
                }

                sender.UpdateTempleContentText();

                if( !sender.mEffectsSprite.IsAnimPlaying( "coin" ) )
                {
                    sender.mEffectsSprite.hidden = false;
                    sender.mEffectsSprite.PlayAnim( "coin", /* looping = */ false );
                    sender.mEffectsSprite.SetCenterPosition( sender.mCurrentSprite.GetCenterPosition() + new Vector2( 30, -75 ));
                    sender.mEffectsSprite.SetZ(sender.mCurrentSprite.GetZ() - 1);
                    sender.mEffectsSprite.SetAnimCompleteDelegate(sender.EffectsFinished);
                }
            }
        }
        /// <summary>
        /// Called when a character finishes a timed action on this building. It does nothing here;
        /// StateStructuralWork overrides it to remove obstacles.
        /// </summary>
        public virtual void TimedActionFinished(Building sender, Character character) { }
    }

    /// <summary>
    /// Reports only the Idle type, and keeps every default behaviour.
    /// </summary>
    public class StateIdle : BuildingStateType
    {
        public override Building.BuildingState Type { get { return Building.BuildingState.Idle; } }
    }

    /// <summary>
    /// Shared timer-driven work for construction, upgrading, demolition and obstacle removal. When
    /// mBuildingTimer reaches the job duration, Update applies the result, swaps the constructing
    /// sprite in, and sets StateWaiting. Until then, it fades the sprites between the old and new
    /// look.
    /// </summary>
    public abstract class StateStructuralWork : BuildingStateType
    {
        public override void Update(Building sender)
        {
            // Demolition-like states (demolishing, paying the nomad, removing the crocodile,
            // demolishing the rock) use mDemolishingTime. Every other state that reaches here,
            // such as construction or upgrading, uses mContructionTime.
            float t = 0;
            if (sender.CurrentState is StateDemolishing || sender.CurrentState is StatePayingNomad ||
				sender.CurrentState is Building.StateRemovingCrocodile || sender.CurrentState is StateDemolishingRock)
                t = sender.mDemolishingTime;
            else
                t = sender.mContructionTime;

            // Completion branch. Because it ends by setting StateWaiting and restarting the timer,
            // it runs once per job for normal buildings.
            if (sender.mBuildingTimer.getTime() >= t)
            {
                BuildingManager.Instance().SetLastBuildingByType(sender.GetBuildingInfo().buildingTypeID, sender);

                //special actions for some buildings
                if (sender.mCurrentSprite.Name == "Rock_Obstacle" || sender.mCurrentSprite.Name == "Nomad_Obstacle" || sender.mCurrentSprite.Name == "crocodile")
                {
                    // For the rock, nomad and crocodile sprites, only the scenario trigger is
                    // sent. Nothing else in this branch runs: no payload is applied, the state is
                    // not changed and the sprites are not swapped. Removal happens in
                    // TimedActionFinished instead.
                    ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.ObstacleRemoved(sender.mCurrentSprite.Name));
                }
                else
                {
                    // A repaired bridge removes its obstacle from RouteEngine so routes can cross
                    // it, then refreshes which buildings are reachable. Input is turned off, and
                    // if the bridge was selected it is unselected and the bottom menu is closed.
                    if (sender.mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Bridge_Repaired)
                    {
                        RouteEngine.Remove(sender.Obstacle);
                        BuildingManager.Instance().UpdateAccessibleBuildings();

                        sender.mHandleInput = false;

                        if( sender.mSelected )
                        {
                            sender.UnSelect();
                            BottomMenuGUI bottomMenuGUI = GameObject.Find( "BottomMenuGUI" ).GetComponent< BottomMenuGUI >();
                            bottomMenuGUI.CloseMenu();
                        }
                    }

                    //Building state update
                    if (sender.CurrentState is StateDemolishing || sender.CurrentState is StatePayingNomad
						|| sender.CurrentState is StateRemovingCrocodile || sender.CurrentState is StateDemolishingRock )
                    {
                        // Finishing a demolition-like job removes the upgrade level, clears the
                        // effect animation, stops trade and marks the building as just built. The
                        // completion sound plays only for build sites and embellish sites.
                        sender.RemoveBuildingUpgradeLevel();

                        sender.mEffectsSpriteAnimName = string.Empty;

                        if (sender.mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.BuildSite || sender.mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Embelish_Site)
                        {
                            AudioManager.PlaySFX("26_Demolish_completed");
                        }

                        sender.mIsTradeAvailable = false;

                        sender.mIsJustBuilt = true;
                    }
                    else if( sender.CurrentState is StateUpgrading && sender.mCurrentBuildingInfo.buildingTypeID != BuildingTypeID.Bridge_Repaired && !sender.mCurrentBuildingInfo.IsTreasureUncovered )
                    {
                        // The upgrade effect and sound are skipped for bridges and treasures,
                        // which have their own handling in this branch.
                        sender.mEffectsSpriteAnimName = "upgrade";
                        AudioManager.PlaySFX("52_house_upgrade_completion");
                    }
                    else if (sender.CurrentState is StateInConstruction)
                    {
                        // The collect timer restarts at completion, so the first rent cycle counts
                        // from the moment the building is finished.
                        sender.mCollectTimer.resetTime();
                        sender.mCollectTimer.startTime();
                        sender.mEffectsSpriteAnimName = "construction";
                        AudioManager.PlaySFX("24_Constuction_completed");

                        // A fountain or tree loops its building animation. Any other embellishment
                        // plays it once and then calls EmbellishAnimFinished. Only
                        // non-embellishments count toward the buildings-built achievement.
                        if( sender.mCurrentBuildingInfo.IsEmbelish )
                        {
                            if( sender.mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Fountain
                                || sender.mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Tree)
                            {
                                sender.mConstructingSprite.PlayAnim( "building_anim", /* looping = */ true );
                            }
                            else
                            {
                                sender.mConstructingSprite.PlayAnim( "building_anim", /* looping = */ false ); // only once
                                sender.mConstructingSprite.SetAnimCompleteDelegate( sender.EmbellishAnimFinished ); // called on anim complete

                            }
                        }
                        else
                        {
                            AchievementManager.Instance().EventOnBuildingsBuilt();
                        }

                        // A temple gets its own effects sprite, hidden until AddGoldToTemple shows
                        // it for the coin animation. Any previous effects sprite is freed first.
                        // The new one sits at the building center, one Z step off the constructing
                        // sprite, which becomes mCurrentSprite below.
                        if( sender.mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Temple )
                        {
                            if (sender.mEffectsSprite != null)
                            {
                                sender.mEffectsSprite.FreeSprite();
                            }

                            sender.mEffectsSprite = SpriteSet.InstanciateAnimatedSprite("building_effects_temple");
                            sender.mEffectsSprite.hidden = true;
                           
						
                        sender.mEffectsSprite.SetCenterPosition(sender.mCurrentSprite.GetCenterPosition());
						sender.mEffectsSprite.SetZ(sender.mConstructingSprite.GetZ()-1);

                        }
                    }
                    //temple
                    if (sender.mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Temple)
                    {
                        // A temple's icon shows its current stored gold total at an offset of (10,
                        // 10).
                        sender.SetIcon("gold_add", sender.mCurrentTempleGoldTotal.ToString(), new Vector2(10, 10));
                        sender.SetIconTextColor(new Color(255, 255, 255));
                        sender.SetIconTextScale(new Vector3(.22f, .22f, .22f));
                    }else if (sender.mCurrentBuildingInfo.IsTreasureUncovered)
                    {
                        // A treasure pays out its gold and stone through an IncomePayload, then
                        // reports the amounts for feedback. The message uses TREASURE_GOLD when
                        // there is any gold, otherwise TREASURE_STONE, with "%%" replaced by the
                        // amount; for example, 200 gold puts "200" in the gold text. That text
                        // overrides the building info text, and the menu is refreshed if the
                        // building is selected.
                        IncomePayload tGoldPaylaod = new IncomePayload(sender.mTreasureGold, sender.mTreasureStone);
                        tGoldPaylaod.Apply();
                        sender.GoldChanged(tGoldPaylaod.Gold, false);
                        sender.StoneChanged(tGoldPaylaod.Stones);

                        AchievementManager.Instance().EventOnTreasureOpened();

                        string locKeyText = string.Empty;
                        if (sender.mTreasureGold > 0)
                        {
                            locKeyText = LocalizationManager.GetInstance().GetLocalizedText("TREASURE_GOLD").str;
                            locKeyText = locKeyText.Replace("%%", sender.mTreasureGold.ToString());

                            AudioManager.PlaySFX("06_money_gained");
                        }
                        else
                        {
                            locKeyText = LocalizationManager.GetInstance().GetLocalizedText("TREASURE_STONE").str;
                            locKeyText = locKeyText.Replace("%%", sender.mTreasureStone.ToString());

                            AudioManager.PlaySFX("07_stone_gain");
                        }

                        sender.mOverrideBuildingInfoText = locKeyText;

                        if (sender.mSelected)
                        {
                            sender.UpdateMenuInfo();
                        }
                    }

                    //Payloads
                    sender.Payload.Apply();
                    // The payload was applied just above and is cleared here, so the same job's
                    // payload cannot be applied a second time.
                    sender.Payload = null;

                    //Upgrading when done
                    sender.CurrentState = new StateWaiting();
                    // Because CurrentState is now StateWaiting, this completion branch will not
                    // run again on the next Update. The upgrade level is set only after that state
                    // change.
                    sender.SetBuildingUpgradeLevel();

                    //Recalculate happiness
                    ResourceManager.Instance().UpdateJoyAmount();

                    // Types whose enum value is at or before Temple show the progress bar. This
                    // matches the upper bound that GetRentProgress uses.
                    if ((int)sender.mCurrentBuildingInfo.buildingTypeID <= (int)BuildingTypeID.Temple)
                    {
                        sender.UpdateProgressBar(true);
                    }
                    else
                    {
                        sender.UpdateProgressBar(false);
                    }

                    //Start the illustration appearance
                    if (sender.mSmoke != null)
                    {
                        // The smoke's outro plays once, and OutroFinished runs when it ends.
                        sender.mSmoke.PlayAnim("outro", /* looping = */ false);
                        sender.mSmoke.SetAnimCompleteDelegate( sender.OutroFinished );
                    }

                    // The old sprite is freed, and the constructing sprite becomes the building's
                    // sprite at draw layer 0 with alpha 1, the end value of the fade below.
                    // mConstructingSprite is then null, so later code must check it for null, as
                    // RestoreSerializedValues and PrepareSerialization do.
                    sender.mCurrentSprite.FreeSprite();
                    sender.mCurrentSprite = sender.mConstructingSprite;
                    sender.mCurrentSprite.SetDrawLayer(0);
                    sender.mConstructingSprite.SetColor(new Color(0, 0, 0, 1));
                    sender.mConstructingSprite = null;
                    sender.mCurrentSprite.hidden = false;

                    // start timer
                    sender.mBuildingTimer.resetTime();
                    // mBuildingTimer restarts from zero for whatever comes after StateWaiting.
                    sender.mBuildingTimer.startTime();
                }
            }
            else
            {
                //Transition effect

                float at = 0f;

                // While the job runs, the collect timer wraps back to zero each time it reaches
                // the collection interval. For example, with a 60 s interval, a timer at 61 s is
                // reset.
                if (sender.mCurrentBuildingInfo.TimeBetweenCollectionInSeconds > 0.0f &&
                    sender.mCollectTimer.getTime() >= sender.mCurrentBuildingInfo.TimeBetweenCollectionInSeconds)
                {
                    sender.mCollectTimer.resetTime();
                }

                // Length in seconds of the end-of-job fade used below. It is 1 by default and 0.2
                // for the nomad.
                float crocodileTransitionTime = 1;
				if( sender.mCurrentSprite.Name == "Nomad_Obstacle")
				{
					crocodileTransitionTime = .2f;
				}

                // Treasures, the nomad and the crocodile fade only during the final window. For
                // example, with t = 10, the timer at 9.5 and a window of 1, left is 0.5 and at is
                // 0.5. The chest-open sound is guarded by mIsTreasureOpen, so it plays once. The
                // treasure's constructing sprite fades in while the current sprite fades out.
                if (sender.mCurrentBuildingInfo.IsTreasureUncovered || sender.mCurrentSprite.Name == "Nomad_Obstacle" || sender.mCurrentSprite.Name == "crocodile")
                {
                    //for treasure
                    float left = t - sender.mBuildingTimer.getTime();
                    if (left < crocodileTransitionTime)
                    {
                        at = 1 - left / crocodileTransitionTime;

                        if (sender.mCurrentBuildingInfo.IsTreasureUncovered)
                        {
                            if (!sender.mIsTreasureOpen)
                            {
                                AudioManager.PlaySFX("44_treasure_chest_open");
                            }
                            sender.mIsTreasureOpen = true;
                            sender.mConstructingSprite.SetColor(new Color(0, 0, 0, at));
                        }
                        sender.mCurrentSprite.SetColor(new Color(0, 0, 0, 1 - at));
                    }
                }
                else
                {
                    // Other jobs fade linearly over the whole duration: at = elapsed / t. The
                    // constructing sprite fades in unless the original building was a rock, and a
                    // bridge's front part fades in with it. The current sprite keeps 0.25 extra
                    // alpha; for example, at 0.5 it is 0.75, and it stays above 0.25 while this
                    // branch runs.
                    at = (sender.mBuildingTimer.getTime() / t);
                    if (sender.mOrigBuildingInfo.buildingType != "Rock_Obstacle")
                        sender.mConstructingSprite.SetColor(new Color(0, 0, 0, at));

                    if (sender.mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Bridge_Repaired)
                    {
                        sender.mBridgeFrontPartSprite.SetColor(new Color(0, 0, 0, at));
                    }

                    sender.mCurrentSprite.SetColor(new Color(0, 0, 0, 1 - at + 0.25f));
                }
            }
        }

        /// <summary>
        /// When a character's timed action ends on a rock, nomad or crocodile, the obstacle is
        /// destroyed and the matching achievement event is sent. Paying the nomad also fades out
        /// the trader's looping sound over 0.1 s and plays the trade sound.
        /// </summary>
        public override void TimedActionFinished(Building sender, Character character)
        {

            if (sender.mCurrentSprite.Name == "Rock_Obstacle" || sender.mCurrentSprite.Name == "Nomad_Obstacle" || sender.mCurrentSprite.Name == "crocodile")
            {
                sender.DestroyObstacle(false);
                if (sender.mCurrentSprite.Name == "Rock_Obstacle")
                {
                    AchievementManager.Instance().EventOnRockDestroyed();
                }else if (sender.mCurrentSprite.Name == "Nomad_Obstacle")
                {
                    AchievementManager.Instance().EventOnNomadPayed();
                    AudioManager.FadeOutAndDestroyLoopingSFX( sender.mTraderAudio, .1f );
                    AudioManager.PlaySFX("28_Trade_Done");
                }
                else if (sender.mCurrentSprite.Name == "crocodile")
                {
                    AchievementManager.Instance().EventOnCrocodileScared();
                }
            }
        }

    }

    /// <summary>
    /// Progress for construction and upgrading is the building timer over mContructionTime, capped
    /// at 1. For example, 30 s of 60 s gives 0.5. Overriding GetProgress means a temple under
    /// construction shows construction progress rather than gold.
    /// </summary>
    public abstract class StateUpgradeOrConstruct : StateStructuralWork
    {
        public override float GetProgress(Building sender)
        {
            if (sender.mBuildingTimer.getTime() >= sender.mContructionTime)
            {
                return 1.0f;
            }

            return sender.mBuildingTimer.getTime() / sender.mContructionTime;
        }
    }

    /// <summary>
    /// While under construction, the building has no rent progress (-1) and ignores temple gold.
    /// Its timing and progress come from StateUpgradeOrConstruct.
    /// </summary>
    public class StateInConstruction : StateUpgradeOrConstruct
    {
        public override BuildingState Type { get { return Building.BuildingState.InConstruction; } }
        public override void AddGoldToTemple(Building sender, int goldCollected)
        {
            /*Prevent the quick sanctury icon to show up when a building creds is droped */
        }
        public override float GetRentProgress(Building sender)
        {
            return -1f;
        }
    }

    /// <summary>
    /// Upgrading adds only its Type. Update, progress and obstacle handling are inherited.
    /// </summary>
    public class StateUpgrading : StateUpgradeOrConstruct
    {
        public override BuildingState Type { get { return Building.BuildingState.Upgrading; } }
    }

    /// <summary>
    /// While eaters are working, the building consumes stone and gold from ResourceManager in ticks
    /// of mTickTime. The running totals mTotalEatedStone and mTotalEatenGold count toward the
    /// current info's StoneCost and GoldCost. When both are met, the building moves to the next
    /// building info in enum order.
    /// </summary>
    public class StateEatingMode : BuildingStateType
    {
        public override BuildingState Type { get { return Building.BuildingState.EatingMode; } }

        /// <summary>
        /// Shows the feedback and clamps each tick amount to what is still owed. For example, a
        /// cost of 100 with 90 paid and 20 per tick gives 10. Then it plays one hint in priority
        /// order: elephant needed, camel needed while only workers are sprucing, not enough stone,
        /// not enough gold.
        /// </summary>
        private static void CheckAndDisplayResourceFeedback(Building sender)
        {
            sender.mSpecialBuildingFeedback.ShowFeedback(true);

            int stoneEated = sender.GetEatedStone();
            if( stoneEated + sender.mTotalEatedStone > (sender.mCurrentBuildingInfo).StoneCost )
            {
                stoneEated = (sender.mCurrentBuildingInfo).StoneCost - sender.mTotalEatedStone;
            }

            int goldEated = sender.GetEatenGold();
            if (goldEated + sender.mTotalEatenGold > (sender.mCurrentBuildingInfo).GoldCost)
            {
                goldEated = (sender.mCurrentBuildingInfo).GoldCost - sender.mTotalEatenGold;
            }

            if ((sender.mCurrentBuildingInfo).NeedElephant && CharacterManager.Instance().GetCurrentSpruceType() != CharacterType.CharacterType_Elephant)
            {
                sender.mSpecialBuildingFeedback.PlayFeedback(sender.mProgressBar.transform.position, SpecialBuildingFeedback.ResourceType.ElephantSpruce);
            }
            else if ((sender.mCurrentBuildingInfo).NeedCamel && CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Worker)
            {
                sender.mSpecialBuildingFeedback.PlayFeedback(sender.mProgressBar.transform.position, SpecialBuildingFeedback.ResourceType.CamelSpruce);
            }
            else if (ResourceManager.Instance().GetStone() < stoneEated)
            {
                sender.mSpecialBuildingFeedback.PlayFeedback(sender.mProgressBar.transform.position, SpecialBuildingFeedback.ResourceType.Stone);
            }
            else if (ResourceManager.Instance().GetGold() < goldEated)
            {
                sender.mSpecialBuildingFeedback.PlayFeedback(sender.mProgressBar.transform.position, SpecialBuildingFeedback.ResourceType.Gold);
            }
        }

        /// <summary>
        /// With an eater in action, the tick timer runs and the feedback is hidden. Without one,
        /// the timer pauses, the looping build sound fades out over 0.5 s, and resource hints are
        /// shown.
        /// </summary>
        public override void Update(Building sender)
        {
            if (sender.IsEaterInAction())
            {
                sender.mEaterTimer.startTime();
                sender.mSpecialBuildingFeedback.ShowFeedback(false);
            }
            else
            {
				sender.mSpecialBuildingFeedback.Update();
                sender.mEaterTimer.stopTime();
                
                AudioManager.FadeOutAndDestroyLoopingSFX(sender.mLoopingBuildSFX, 0.5f);
                sender.mLoopingBuildSFX = null;

                CheckAndDisplayResourceFeedback(sender);
            }

            //If we gave the right amount of Stone/Gold since the last tick
            if (sender.mEaterTimer.getTime() >= sender.mTickTime)
            {
                //Stone
                int stoneEated = sender.GetEatedStone();
                // Each full tick deducts one tick's stone, clamped to the remaining cost, from the
                // player and adds it to the total. A floating "-N" appears only when the amount is
                // not zero. For example, with 15 per tick, cost 40 and 30 paid, only 10 is taken.
                // The gold block below works the same way.
                if (stoneEated + sender.mTotalEatedStone > (sender.mCurrentBuildingInfo).StoneCost)
                {
                    stoneEated = (sender.mCurrentBuildingInfo).StoneCost - sender.mTotalEatedStone;
                }
                ResourceManager.Instance().ChangeStoneRessource(-stoneEated);
                sender.mTotalEatedStone += stoneEated;
                if (stoneEated != 0)
                {
                    ResourceAddedFeedback.CreateFeedback(sender.mBuildingCenterPosition, "stone_add", "-" + stoneEated);
                }

                //Gold
                int goldEated = sender.GetEatenGold();
                if (goldEated + sender.mTotalEatenGold > (sender.mCurrentBuildingInfo).GoldCost)
                {
                    goldEated = (sender.mCurrentBuildingInfo).GoldCost - sender.mTotalEatenGold;
                }
                ResourceManager.Instance().ChangeGoldRessource(-goldEated);
                sender.mTotalEatenGold += goldEated;
                if (goldEated != 0)
                {
                    ResourceAddedFeedback.CreateFeedback(sender.mBuildingCenterPosition, "gold_add", "-" + goldEated);
                }

                //Reset tick time
                sender.mEaterTimer.resetTime();
                // Restarting the timer starts the next tick from zero.
                sender.mEaterTimer.startTime();
            }


            //Update transition effect
            float lElapsedTimeRatio = sender.mEaterTimer.getTime() / sender.mTickTime;

            // The part of the next tick already elapsed counts as partly eaten, so completion can
            // happen between ticks. For example, 20 stone per tick with half the tick elapsed
            // counts 10. A resource with zero cost counts nothing.
            float stoneEatedThisFrame = sender.GetEatedStone() * lElapsedTimeRatio;
            float goldEatedThisFrame = sender.GetEatenGold() * lElapsedTimeRatio;

            if ((sender.mCurrentBuildingInfo).StoneCost == 0)
            {
                stoneEatedThisFrame = 0;
            }

            if ((sender.mCurrentBuildingInfo).GoldCost == 0)
            {
                goldEatedThisFrame = 0;
            }

            //If we gave the right amount of Stone/Gold
            if (sender.mCurrentBuildingInfo.StoneCost <= sender.mTotalEatedStone + stoneEatedThisFrame &&
				 sender.mCurrentBuildingInfo.GoldCost <= sender.mTotalEatenGold + goldEatedThisFrame)
            {
                // The remaining amounts are taken from the current info before it is replaced just
                // below. After the swap, StoneCost and GoldCost refer to the next stage.
                int ResourceRequiredStone = sender.mCurrentBuildingInfo.StoneCost - sender.mTotalEatedStone;
                int ResourceRequiredGold = sender.mCurrentBuildingInfo.GoldCost - sender.mTotalEatenGold;
                //Apply upgrade
                int selectedBuildingID = (int)sender.mCurrentBuildingInfo.buildingTypeID + 1;
                sender.mCurrentBuildingInfo = BuildingsInfoLoader.GetBuildingInfo((BuildingTypeID)selectedBuildingID);
                // Marks the eater transition and starts the visual transition to the new building
                // type, lasting mTransitionTimeEffect.
                sender.mIsInEaterTransition = true;
                sender.StartTransition (sender.mCurrentBuildingInfo.buildingType, sender.mTransitionTimeEffect);

                //If there is no camel/elephant requirement
                if (sender.mCurrentBuildingInfo.WorkersCost == 0)
                {
                    //Apply the last payload
                    ResourceManager.Instance().ChangeStoneRessource(-ResourceRequiredStone);
                    // When the new stage needs no workers, the last remainder is charged, and both
                    // totals are set to the new info's costs. Feedback shows only non-zero
                    // amounts.
                    sender.mTotalEatedStone = sender.mCurrentBuildingInfo.StoneCost;
                    ResourceManager.Instance().ChangeGoldRessource(-ResourceRequiredGold);
                    sender.mTotalEatenGold = sender.mCurrentBuildingInfo.GoldCost;
                    if (ResourceRequiredStone != 0)
                    {
                        ResourceAddedFeedback.CreateFeedback(sender.mBuildingCenterPosition, "stone_add", "-" + ResourceRequiredStone);
                    }
                    if (ResourceRequiredGold != 0)
                    {
                        ResourceAddedFeedback.CreateFeedback(sender.mBuildingCenterPosition, "gold_add", "-" + ResourceRequiredGold);
                    }
                    // Any old effects sprite is freed before a "construction_finished" effect,
                    // sized to the building, plays once. EffectsFinished runs when it ends.
                    if (sender.mEffectsSprite != null)
                    {
                        sender.mEffectsSprite.FreeSprite();
                    }
                    sender.mEffectsSprite = SpriteSet.InstanciateAnimatedSprite("special_building_effects");
                    sender.mEffectsSprite.SetCenterPosition(sender.mCurrentSprite.GetCenterPosition());
					sender.mEffectsSprite.SetZ(sender.mCurrentSprite.GetZ()-1);
                    sender.mEffectsSprite.PlayAnim("construction_finished", /* looping = */ false);
                    sender.mEffectsSprite.SetSizeXY(sender.mCurrentSprite.width, sender.mCurrentSprite.height);
                    sender.mEffectsSprite.hidden = false;
                    sender.mEffectsSprite.SetAnimCompleteDelegate(sender.EffectsFinished);
                  
                    //Remove all eaters that are on this site.
                    CharacterManager.Instance().RemoveAllEaterCharacter(sender.mUniqueID);

                    //Upgrading when done
                    sender.CurrentState = new StateWaiting();
                    
                    // The eaters are removed and the state is now StateWaiting, so the progress
                    // bar is hidden.
                    sender.UpdateProgressBar(false);

                    //Stop loopping sound
                    AudioManager.FadeOutAndDestroyLoopingSFX(sender.mLoopingBuildSFX, 0.5f);
                    // The loop sound handle is cleared after fading, so later fades do not act on
                    // it again.
                    sender.mLoopingBuildSFX = null;
                    
                    //Play special building completed sound
                    if ((sender.mCurrentBuildingInfo).IsSpecialFinished)
                    {
                        // Only infos flagged IsSpecialFinished play the completion sound and
                        // refresh the selected building's menu text.
                        AudioManager.PlaySFX("25_Special_building_completed");

                        // refresh infos text after upgrade
                        if( sender.mSelected )
                        {
                            sender.UpdateMenuInfo();
                        }
                    }
                }
                else if (sender.mCurrentBuildingInfo.WorkersCost < sender.mEaterDispatchedCount) // if there are too much workers dispatched, kill some of them!
                {
                    //A character got killed

                    int characterKilledCount = sender.mEaterDispatchedCount - sender.mCurrentBuildingInfo.WorkersCost;

                    // If the new stage needs fewer workers than were dispatched, the excess is
                    // removed. For example, with 5 dispatched and a WorkersCost of 3, the IDs from
                    // index 3 on are dropped and 2 eater characters of this building are removed.
                    sender.mEaterCharactersID.RemoveRange(sender.mCurrentBuildingInfo.WorkersCost, characterKilledCount);
                    CharacterManager.Instance().RemoveEaterCharacters(characterKilledCount, sender.mUniqueID);
                }
            }
        }

        /// <summary>
        /// Overall progress toward FinalSpecialBuildingUpgrade, counting 1 stone as 5 gold. The
        /// partial tick is clamped to what the current stage still needs. For example, 10 stone and
        /// 50 gold paid against a final cost of 40 stone and 300 gold gives (50 + 50) / (200 + 300)
        /// = 0.2.
        /// </summary>
        protected override float GetNonTempleProgress(Building sender)
        {
            BuildingInfo nextUpgrade = sender.mCurrentBuildingInfo.FinalSpecialBuildingUpgrade;

            //Update transition effect
            float lElapsedTimeRatio = sender.mEaterTimer.getTime() / sender.mTickTime;

            float stoneEatedThisFrame = sender.GetEatedStone() * lElapsedTimeRatio;
            float goldEatedThisFrame = sender.GetEatenGold() * lElapsedTimeRatio;

            if (sender.mCurrentBuildingInfo.StoneCost <= sender.mTotalEatedStone + stoneEatedThisFrame)
            {
                stoneEatedThisFrame = (sender.mCurrentBuildingInfo).StoneCost - sender.mTotalEatedStone;
            }

            if (sender.mCurrentBuildingInfo.GoldCost <= sender.mTotalEatenGold + goldEatedThisFrame)
            {
                goldEatedThisFrame = (sender.mCurrentBuildingInfo).GoldCost - sender.mTotalEatenGold;
            }

			
			// Weight of one stone in gold units, used in both the numerator and the denominator of
			// the ratio.
			float stoneInGoldEquivalent = 5f;
			
            float lCurrentPercentage = ( ( sender.mTotalEatedStone +  stoneEatedThisFrame ) * stoneInGoldEquivalent + sender.mTotalEatenGold + goldEatedThisFrame )
				/ (float)( ( nextUpgrade.StoneCost ) * stoneInGoldEquivalent + nextUpgrade.GoldCost );

            return lCurrentPercentage;
        }
    }

    /// <summary>
    /// Demolition reports no rent progress. Its progress is the building timer over
    /// mDemolishingTime, capped at 1; for example, 3 s of 12 s gives 0.25.
    /// </summary>
    public class StateDemolishing : StateStructuralWork
    {
        public override BuildingState Type { get { return Building.BuildingState.Demolishing; } }
        public override float GetRentProgress(Building sender)
        {
            return -1f;
        }

        public override float GetProgress(Building sender)
        {
            if (sender.mBuildingTimer.getTime() >= sender.mDemolishingTime)
            {
                return 1.0f;
            }

            return sender.mBuildingTimer.getTime() / sender.mDemolishingTime;
        }
    }

    /// <summary>
    /// Rock demolition has the same no-rent result and capped progress over mDemolishingTime as
    /// StateDemolishing.
    /// </summary>
    public class StateDemolishingRock : StateStructuralWork
    {
        public override BuildingState Type { get { return Building.BuildingState.DemolishingRock; } }
        public override float GetRentProgress(Building sender)
        {
            return -1f;
        }

        public override float GetProgress(Building sender)
        {
            if (sender.mBuildingTimer.getTime() >= sender.mDemolishingTime)
            {
                return 1.0f;
            }

            return sender.mBuildingTimer.getTime() / sender.mDemolishingTime;
        }
    }


    /// <summary>
    /// Crocodile removal times itself over mDemolishingTime with the same capped ratio and no rent
    /// progress.
    /// </summary>
    public class StateRemovingCrocodile : StateStructuralWork
    {
        public override BuildingState Type { get { return Building.BuildingState.RemoveCrocodile; } }

        public override float GetRentProgress(Building sender)
        {
            return -1f;
        }

        public override float GetProgress(Building sender)
        {
            if (sender.mBuildingTimer.getTime() >= sender.mDemolishingTime)
            {
                return 1.0f;
            }

            return sender.mBuildingTimer.getTime() / sender.mDemolishingTime;
        }
    }


    /// <summary>
    /// Paying the nomad also uses mDemolishingTime for its capped progress and has no rent
    /// progress.
    /// </summary>
    public class StatePayingNomad : StateStructuralWork
    {
        public override BuildingState Type { get { return Building.BuildingState.PayingNomad; } }
        public override float GetRentProgress(Building sender)
        {
            return -1f;
        }

        public override float GetProgress(Building sender)
        {
            if (sender.mBuildingTimer.getTime() >= sender.mDemolishingTime)
            {
                return 1.0f;
            }

            return sender.mBuildingTimer.getTime() / sender.mDemolishingTime;
        }
    }

    public partial class StateInTraining : BuildingStateType
    {
        public override BuildingState Type { get { return Building.BuildingState.InTraining; } }

        /// <summary>
        /// Training time depends on mCharacterInTraining: workers use HireWorkerTimeInSecond,
        /// priests HirePriestTimeInSecond and camels TimeToSpruceToCamel. Any other value uses
        /// TimeToSpruceToElephant. Each result is the building timer over that time, capped at 1,
        /// and all branches cast the info to SanctuaryBuildingInfo.
        /// </summary>
        protected override float GetNonTempleProgress(Building sender)
        {
            if (sender.mCharacterInTraining == CharacterType.CharacterType_Worker)
            {
                if (sender.mBuildingTimer.getTime() >= ((SanctuaryBuildingInfo)sender.mCurrentBuildingInfo).HireWorkerTimeInSecond)
                {
                    return 1.0f;
                }

                return sender.mBuildingTimer.getTime() / ((SanctuaryBuildingInfo)sender.mCurrentBuildingInfo).HireWorkerTimeInSecond;
            }
            else if (sender.mCharacterInTraining == CharacterType.CharacterType_Priest)
            {
                if (sender.mBuildingTimer.getTime() >= ((SanctuaryBuildingInfo)sender.mCurrentBuildingInfo).HirePriestTimeInSecond)
                {
                    return 1.0f;
                }

                return sender.mBuildingTimer.getTime() / ((SanctuaryBuildingInfo)sender.mCurrentBuildingInfo).HirePriestTimeInSecond;
            }
            else if (sender.mCharacterInTraining == CharacterType.CharacterType_Camel)
            { 
                if (sender.mBuildingTimer.getTime() >= ((SanctuaryBuildingInfo)sender.mCurrentBuildingInfo).TimeToSpruceToCamel)
                {
                    return 1.0f;
                }

                return sender.mBuildingTimer.getTime() / ((SanctuaryBuildingInfo)sender.mCurrentBuildingInfo).TimeToSpruceToCamel;
            }
            else
            {
                if (sender.mBuildingTimer.getTime() >= ((SanctuaryBuildingInfo)sender.mCurrentBuildingInfo).TimeToSpruceToElephant)
                {
                    return 1.0f;
                }

                return sender.mBuildingTimer.getTime() / ((SanctuaryBuildingInfo)sender.mCurrentBuildingInfo).TimeToSpruceToElephant;
            }
        }
    }

    #endregion


    /// <summary>
    /// Copies live values into the mSerialize fields before saving. A sprite that does not exist
    /// leaves its saved position unchanged. Trader presence is stored as a bool, so
    /// RestoreSerializedValues only recreates the trader sprite and does not keep any of its state.
    /// </summary>
    public void PrepareSerialization()
    {
        if (mCurrentSprite != null)
            mSerializeCenterPos = mCurrentSprite.GetCenterPosition();

        if (mConstructingSprite != null)
            mSerializeConstructingSpriteCenterPos = mConstructingSprite.GetCenterPosition();

        if (mBridgeFrontPartSprite != null)
            mSerializeBridgeFrontSpriteCenterPos = mBridgeFrontPartSprite.GetCenterPosition();

        mSerializeTraderExists = mTraderSprite != null;

        mSerializeAccessible = mIsAccessible;

    }

}
