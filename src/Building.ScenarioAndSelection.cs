/*
 * Chooses, places and animates the sprite for a building according to its BuildingTypeID, reacts
 * to tutorial scenario commands, locks and events, and handles selection, house level pips,
 * resource feedback and priest dispatch. Most branching tests contiguous BuildingTypeID ranges
 * (Level1 through LevelN), so the enum's numeric order is relied on throughout, and the same
 * ranges pick a sprite, a screen offset, a tutorial arrow offset and a menu code. Scenario
 * callbacks set mScenario_* flags, and mScenario_InputLocked gates OnHitByRayCast. A two-hit ray
 * cast dispatches a priest if rent is ready, unselects the other buildings, refreshes the bottom
 * menu and then calls Select. The sprite fields created here (selector, hourglass, level ground
 * and pips) are freed and then set to null, and they are only created while null, so repeated
 * calls do not stack duplicates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Building : MonoBehaviour
{
    /// <summary>
    /// Restarts the building timer from zero and resets the collect timer without starting it. For
    /// markets only, it also resets the trade timer through resetTimeRandom with TimeBeforeDeal and
    /// starts it. OnScenarioLock calls this again for thief hideouts when everything is unlocked.
    /// </summary>
    private void InitTimers()
    {
        // The timer is reset before it is started, so it counts from zero rather than from a
        // leftover value.
        mBuildingTimer.resetTime();
        mBuildingTimer.startTime();   

        // The collect timer is left stopped here. In this file, only the "unlockrentprogress"
        // scenario command starts it.
        mCollectTimer.resetTime();

        if(mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Market)
        {
            // The unchecked cast requires a Market type ID to always carry a MarketBuildingInfo.
            // Any other BuildingInfo type would throw InvalidCastException.
            mTradeTimer.resetTimeRandom(((MarketBuildingInfo)mCurrentBuildingInfo).TimeBeforeDeal);
            mTradeTimer.startTime();
        }
    }
  
    /// <summary>
    /// The range tests run before the IsEmbelish and buildingType fallbacks, so a ranged type never
    /// reaches them. For example, Nomad_Level7 falls inside Nomad_Level1..Nomad_Level99 and gets
    /// the animated "Nomad_Obstacle" sprite. Every branch assigns mCurrentSprite, so the
    /// SetDrawLayer call at the end always has a sprite.
    /// </summary>
    private void InstanciateCurrentSprite(BuildingInfo info)
    {
        if (info.buildingTypeID >= BuildingTypeID.Treasure_Mini_Level1 && info.buildingTypeID <= BuildingTypeID.Treasure_Mini_Level5)
        {
            mCurrentSprite = SpriteSet.InstanciateSprite("Treasure");
        }
        else if (info.buildingTypeID >= BuildingTypeID.Treasure_Ground_Level1 && info.buildingTypeID <= BuildingTypeID.Treasure_Ground_Level30)
        {
            mCurrentSprite = SpriteSet.InstanciateSprite("Treasure_Hidden");
        }
        else if (info.buildingTypeID >= BuildingTypeID.Treasure_Water_Level1 && info.buildingTypeID <= BuildingTypeID.Treasure_Water_Level21)
        {
            mCurrentSprite = SpriteSet.InstanciateSprite("Treasure_HiddenWater");
        }
        else if (info.buildingTypeID >= BuildingTypeID.Nomad_Level1 && info.buildingTypeID <= BuildingTypeID.Nomad_Level99)
        {
            mCurrentSprite = SpriteSet.InstanciateAnimatedSprite("Nomad_Obstacle");
            mCurrentSprite.PlayAnimRandom("nomad_idle");            
            // Only nomads register an animation-complete callback, so NomadAnimComplete is invoked
            // only for nomad sprites.
            mCurrentSprite.SetAnimCompleteDelegate(NomadAnimComplete);
        }
        else if (info.buildingTypeID >= BuildingTypeID.Bridge_Level1 && info.buildingTypeID <= BuildingTypeID.Bridge_Level35)
        {
            // Every bridge level shares the same level-1 obstacle sprite, whatever its level.
            mCurrentSprite = SpriteSet.InstanciateSprite("Bridge_Obstacle_Level1");            
        }
        else if (info.buildingTypeID >= BuildingTypeID.Crocodile_Level1 && info.buildingTypeID <= BuildingTypeID.Crocodile_Level10)
        {
            mCurrentSprite = SpriteSet.InstanciateAnimatedSprite("crocodile");            
            mCurrentSprite.PlayAnimRandom("Idle");
        }
        else if (info.buildingTypeID >= BuildingTypeID.Port_Animation_Level1 && info.buildingTypeID <= BuildingTypeID.Port_Animation_Level6)
        {
            // All six port animation levels use the single "Port_Level3" animated asset.
            mCurrentSprite = SpriteSet.InstanciateAnimatedSprite("Port_Level3");
        }
        else if (info.buildingTypeID >= BuildingTypeID.Thief_Hideout1_Level1 && info.buildingTypeID <= BuildingTypeID.Thief_Hideout1_Level20)
        {
            mCurrentSprite = SpriteSet.InstanciateAnimatedSprite("Thief_Hideout1");
        }
        else if (info.buildingTypeID >= BuildingTypeID.Thief_Hideout2_Level1 && info.buildingTypeID <= BuildingTypeID.Thief_Hideout2_Level20)
        {
            mCurrentSprite = SpriteSet.InstanciateAnimatedSprite("Thief_Hideout2");
        }
        else if (info.buildingTypeID >= BuildingTypeID.Thief_Hideout3_Level1 && info.buildingTypeID <= BuildingTypeID.Thief_Hideout3_Level10)
        {
            mCurrentSprite = SpriteSet.InstanciateAnimatedSprite("Thief_Hideout3");
        }
        else if(info.IsEmbelish)
        {
            // Embellishments get an animated sprite named after their buildingType. All remaining
            // types get a static sprite of the same name.
            mCurrentSprite = SpriteSet.InstanciateAnimatedSprite(info.buildingType);   
        }
        else
        {
            mCurrentSprite = SpriteSet.InstanciateSprite(info.buildingType);
        }
        mCurrentSprite.SetDrawLayer(0);
    }

    /// <summary>
    /// Places the sprite at the tile's top-left screen position, truncated to whole pixels, plus a
    /// per-type offset. For example, a crocodile on a tile whose top-left is (300.7, 200.2) lands
    /// at (270, 190). A rock or nomad on the same tile lands at (275, 175).
    /// </summary>
    private void PositionBuildingSprite(BuildingInfo info, int posX, int posY)
    {
        Vector2 screenTilePos = Grid.Instance().GetScreenTopLeftPosition(posX, posY);
        if (info.buildingTypeID == BuildingTypeID.Rock_Obstacle ||
            (info.buildingTypeID >= BuildingTypeID.Nomad_Level1 && info.buildingTypeID <= BuildingTypeID.Nomad_Level99))
        {
            mCurrentSprite.SetPosition((int)screenTilePos.x - 25, (int)screenTilePos.y - 25);
        }
        else if (info.buildingTypeID >= BuildingTypeID.Thief_Hideout1_Level1 && info.buildingTypeID <= BuildingTypeID.Thief_Hideout3_Level10)
        {
            // One range test from Thief_Hideout1_Level1 through Thief_Hideout3_Level10 covers all
            // three hideout kinds, because they sit contiguously in the enum.
            mCurrentSprite.SetPosition((int)screenTilePos.x, (int)screenTilePos.y - 25);
        }
        else if (info.buildingTypeID >= BuildingTypeID.Bridge_Level1 && info.buildingTypeID <= BuildingTypeID.Bridge_Level35)
        {
            // BridgeOffset and GenericOffset are added after the int truncation, so any fractional
            // part they hold survives.
            mCurrentSprite.SetPosition(new Vector2((int)screenTilePos.x, (int)screenTilePos.y) + BridgeOffset);
        }
        else if (info.buildingTypeID >= BuildingTypeID.Crocodile_Level1 && info.buildingTypeID <= BuildingTypeID.Crocodile_Level10)
        {
            mCurrentSprite.SetPosition((int)screenTilePos.x - 30, (int)screenTilePos.y - 10);
        }
        else
        {
            mCurrentSprite.SetPosition(new Vector2((int)screenTilePos.x, (int)screenTilePos.y) + GenericOffset);
        }
    }

    /// <summary>
    /// Draws a new thief wait between MinimumFrequencyInSeconds and MaximumFrequencyInSeconds, and
    /// resets the building timer so the wait counts from now. Non-thief buildings are left
    /// untouched.
    /// </summary>
    public void UpdateThiefWaitingTime()
    {
        if(mCurrentBuildingInfo is ThiefBuildingInfo)
        {
            mThiefRandomTimeInSeconds = UnityEngine.Random.Range(((ThiefBuildingInfo)mCurrentBuildingInfo).MinimumFrequencyInSeconds, ((ThiefBuildingInfo)mCurrentBuildingInfo).MaximumFrequencyInSeconds);
            mBuildingTimer.resetTime();            
        }
    }

    /// <summary>
    /// The first wait is drawn from 5 up to MinimumFrequencyInSeconds, so the first thief appears
    /// no later than the earliest regular interval. Later waits come from UpdateThiefWaitingTime.
    /// </summary>
    public void UpdateInitialThiefWaitingTime()
    {
        if (mCurrentBuildingInfo is ThiefBuildingInfo)
        {
            
            mThiefRandomTimeInSeconds = UnityEngine.Random.Range(
                5,
                ((ThiefBuildingInfo)mCurrentBuildingInfo).MinimumFrequencyInSeconds);
            mBuildingTimer.resetTime();            
        }
    }

    /// <summary>
    /// Only Simple commands are handled; any other command type returns at once. Action strings
    /// that match no case fall through the switch with no effect. The trail cases check the
    /// building type themselves, so sending them to a building of another type does nothing.
    /// </summary>
    public void OnScenarioCommand(ScenarioManager.ScenarioCommand command)
    {
        ScenarioManager.ScenarioCommand.Simple sc = command as ScenarioManager.ScenarioCommand.Simple;
        if (sc == null)
        {
            return;
        }
        switch (sc.Action)
        {
            case "rentavailable":
                mScenario_RentAvailable = true;
                break;
            case "lockrentat85":
                mScenario_RentLockedAt85 = true;
                // Passes 0.85 times the collection interval to forceTime. For a 60-second
                // interval, that is 51 seconds.
                mCollectTimer.forceTime(mCurrentBuildingInfo.TimeBetweenCollectionInSeconds * 0.85f);
                break;
            case "lockrent":
                mScenario_RentLocked = true;
                break;

            case "trail_sanctuary_gold":
                // No trail is spawned while ScenarioManager.IsSkipping is set. The trail runs from
                // the building centre to the gold counter on the object named "ResourceGUI", which
                // is looked up by name on each command.
                if (mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Sanctuary && !ScenarioManager.IsSkipping)
                {
                    ResourceGUI resGUI = GameObject.Find("ResourceGUI").GetComponent<ResourceGUI>();
                    TrailEffect trail = new TrailEffect();
                    trail.Init(200f, -650f, mBuildingCenterPosition, resGUI.GetGoldPosition(), TrailEffect.Type.Default);
                }
                break;
            case "trail_sanctuary_worker":
                if (mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Sanctuary && !ScenarioManager.IsSkipping)
                {
                    ResourceGUI resGUI = GameObject.Find("ResourceGUI").GetComponent<ResourceGUI>();
                    TrailEffect trail = new TrailEffect();
                    trail.Init(200f, -650f, mBuildingCenterPosition, resGUI.GetWorkerPosition(), TrailEffect.Type.Default);
                }
                break;
            case "trail_sanctuary_stone":
                if (mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Sanctuary && !ScenarioManager.IsSkipping)
                {
                    ResourceGUI resGUI = GameObject.Find("ResourceGUI").GetComponent<ResourceGUI>();
                    TrailEffect trail = new TrailEffect();
                    trail.Init(200f, -650f, mBuildingCenterPosition, resGUI.GetStonePosition(), TrailEffect.Type.Default);
                }
                break;
            case "trail_embellish_joy":
                // The joy trail applies to every type whose enum value lies between Statue and
                // Incense_Offering inclusive.
                if (mCurrentBuildingInfo.buildingTypeID >= BuildingTypeID.Statue && mCurrentBuildingInfo.buildingTypeID <= BuildingTypeID.Incense_Offering && !ScenarioManager.IsSkipping)
                {
                    ResourceGUI resGUI = GameObject.Find("ResourceGUI").GetComponent<ResourceGUI>();
                    TrailEffect trail = new TrailEffect();
                    trail.Init(200f, -650f, mBuildingCenterPosition, resGUI.GetJoyPosition(), TrailEffect.Type.Default);
                }
                break;
            case "trail_market_gold":
                if (mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Market && !ScenarioManager.IsSkipping)
                {
                    ResourceGUI resGUI = GameObject.Find("ResourceGUI").GetComponent<ResourceGUI>();
                    TrailEffect trail = new TrailEffect();
                    trail.Init(200f, -650f, mBuildingCenterPosition, resGUI.GetGoldPosition(), TrailEffect.Type.Default);
                }
                break;
            case "unlockrentprogress":
                // Clears both lock flags and starts the collect timer, which undoes both
                // "lockrent" and "lockrentat85".
                mScenario_RentLocked = false;
                mScenario_RentLockedAt85 = false;
                mCollectTimer.startTime();
                break;

            case "stopeatermechanic":
                // Besides clearing the pause, this case asks CharacterManager to remove every
                // eater tied to this building's mUniqueID, but only while the current state is
                // StateEatingMode.
                mScenario_EaterPaused = false;
                if (CurrentState is StateEatingMode)
                {
                    CharacterManager.Instance().RemoveAllEaterCharacter(mUniqueID);
                }
                break;
            case "pauseeater":
                mScenario_EaterPaused = true;
                break;
            case "restarteater":
                mScenario_EaterPaused = false;
                break;
            case "reduceeatertick":
                // Sets mTickTime to a fixed 2.0. "restoreeatertick" reloads the configured
                // TICK_TIME value instead.
                mTickTime = 2.0f;
                break;
            case "restoreeatertick":
                // config is declared directly in the switch section, so its scope is the whole
                // switch block. Another case that declares a variable named config would not
                // compile.
                GlobalConfig config = GlobalConfig.GetOrCreate();
                mTickTime = config.GetFloatValue("TICK_TIME");
                break;
        }
    }

    /// <summary>
    /// The checks are separate ifs rather than else-ifs, so every test runs against the same
    /// unlock. Everything restarts the timers of thief hideouts and frees input. None and Menu lock
    /// input. Other only clears the rent lock. A Building unlock frees input only under the
    /// conditions tested below.
    /// </summary>
    public void OnScenarioLock(ScenarioManager.ScenarioUnlocked unlock)
    {
        if (unlock is ScenarioManager.ScenarioUnlocked.Everything)
        {
            if (mCurrentBuildingInfo.IsThiefHideout)
            {
                InitTimers();
            }
            mScenario_InputLocked = false;
        }
        if (unlock is ScenarioManager.ScenarioUnlocked.None)
        {
            mScenario_InputLocked = true;
        }
        if (unlock is ScenarioManager.ScenarioUnlocked.Other)
        {
            mScenario_RentLocked = false;
        }
        ScenarioManager.ScenarioUnlocked.Building unlockedBuilding = unlock as ScenarioManager.ScenarioUnlocked.Building;
        // Input is unlocked only when all of these hold: the generic type matches, the building is
        // accessible, its x position exceeds 350, and a tutorial animation was shown for it. The
        // same 350 threshold gates the arrows in OnScenarioEvent.
        if (unlockedBuilding != null && unlockedBuilding.TypeName == mCurrentBuildingInfo.GenericBuildingType && IsAccessible() && mBuildingPosition.x > 350f && mScenario_IsTutorialAnim)
        {
            if (mCurrentBuildingInfo.buildingTypeID >= BuildingTypeID.Nomad_Level1 && mCurrentBuildingInfo.buildingTypeID <= BuildingTypeID.Nomad_Level99)
            {
                // Nomads also require enough gold. With a GoldCost of 100 and 80 gold in stock,
                // input stays locked.
                if (ResourceManager.Instance().GetGold() >= mCurrentBuildingInfo.GoldCost)
                {
                    mScenario_InputLocked = false;
                }
            }
            else 
            {
                mScenario_InputLocked = false;
            }
        }
        if (unlock is ScenarioManager.ScenarioUnlocked.Menu)
        {
            mScenario_InputLocked = true;
        }
    }

    /// <summary>
    /// Any end event clears the rent click animation flag, whatever its content.
    /// </summary>
    public void OnScenarioEndEvent(ScenarioManager.ScenarioEvent scenarioEvent)
    {
        mScenario_DisplayClickAnimOnRent = false;
    }

    /// <summary>
    /// A HUD "rent" target only sets the rent click flag and returns. Otherwise, only Building or
    /// Misc targets go further. The arrow offset is computed for any Building target but is used
    /// only when that target matches this building and its x position exceeds 350.
    /// </summary>
    public void OnScenarioEvent(ScenarioManager.ScenarioEvent scenarioEvent)
    {
        ScenarioManager.ScenarioAnimationTarget.Building building = scenarioEvent.Target as ScenarioManager.ScenarioAnimationTarget.Building;
        ScenarioManager.ScenarioAnimationTarget.HUD hud = scenarioEvent.Target as ScenarioManager.ScenarioAnimationTarget.HUD;
        ScenarioManager.ScenarioAnimationTarget.Misc misc = scenarioEvent.Target as ScenarioManager.ScenarioAnimationTarget.Misc;
        if (hud != null && hud.Target == "rent")
        {
            mScenario_DisplayClickAnimOnRent = true;
            return;
        }
        if (building == null && misc == null)
        {
            return;
        }
        Vector3 buildingCenterOffset = Vector3.zero;
        if (building != null)
        {
            // Anim types from arrow_up to click_only, by enum order, start from (0,-50), or
            // (-40,-25) for arrow_on_top_right, and then add a per-type correction. For example, a
            // bridge with arrow_up gives (0,-50)+(-10,50) = (-10,0). Other anim types use (10,-70)
            // for nomads and (0,-70) for everything else.
            if (scenarioEvent.AnimType >= TutorialAnimationType.arrow_up && scenarioEvent.AnimType <= TutorialAnimationType.click_only)
            {
                if (scenarioEvent.AnimType == TutorialAnimationType.arrow_on_top_right)
                {
                    buildingCenterOffset = new Vector3(-40, -25, 0);
                }
                else
                {
                    buildingCenterOffset = new Vector3(0, -50, 0);
                }
                // chiffre magique, chacun e partaille différente, donc une offset doit être ajou au cas par cas

                if (mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Embelish_Site)
                {
                    buildingCenterOffset += new Vector3(-10, 25, 0);
                }
                else if (mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Port_Level1)
                {
                    buildingCenterOffset += new Vector3(-40, 25, 0);
                }
                else if (mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Totem_Level1 ||
                    mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Lighthouse_Level1)
                {
                    buildingCenterOffset += new Vector3(0, 50, 0);
                }
                else if (mCurrentBuildingInfo.buildingTypeID >= BuildingTypeID.Bridge_Level1 && mCurrentBuildingInfo.buildingTypeID <= BuildingTypeID.Bridge_Level35)
                {
                    buildingCenterOffset += new Vector3(-10, 50, 0);
                }
                else if(mCurrentBuildingInfo.buildingTypeID >= BuildingTypeID.Crocodile_Level1 && mCurrentBuildingInfo.buildingTypeID <= BuildingTypeID.Crocodile_Level10)
                {
                    buildingCenterOffset += new Vector3(-10, 20, 0);
                }
                else if(mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Aquatic_Temple_Level1)
                {
                    buildingCenterOffset += new Vector3(0, 40, 0);
                }
                else if (mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Final_Pyramid1)
                {
                    buildingCenterOffset += new Vector3(0, 60, 0);
                }

            }
            else if (mCurrentBuildingInfo.buildingTypeID >= BuildingTypeID.Nomad_Level1 && mCurrentBuildingInfo.buildingTypeID <= BuildingTypeID.Nomad_Level99)
            {
                // nomad
                buildingCenterOffset = new Vector3(10, -70, 0);
            }
            else
            {
                buildingCenterOffset = new Vector3(0, -70, 0);
            }
        }



        if (building != null && building.Match(mCurrentBuildingInfo) && mBuildingPosition.x > 350f )
        {
            // An inaccessible building still shows every anim type except arrow_down_click.
            if (IsAccessible() || scenarioEvent.AnimType != TutorialAnimationType.arrow_down_click)
            {
                TutorialAnimation tutAnim = GameObject.Find("TutorialAnimation").GetComponent<TutorialAnimation>();
                if ((scenarioEvent.AnimType >= TutorialAnimationType.embellish_flies_to_sanctuary_joy && scenarioEvent.AnimType <= TutorialAnimationType.embellish_flies_to_worker))
                {
                    if (building.Match(mCurrentBuildingInfo))
                    {
                        // The "embellish flies" animations use a fixed (-15,-30) offset from the
                        // centre instead of the computed offset. The result of
                        // DisplayTutorialAnimation is stored in mScenario_IsTutorialAnim, which
                        // OnScenarioLock requires before it unlocks input for a Building unlock.
                        mScenario_IsTutorialAnim = tutAnim.DisplayTutorialAnimation(mBuildingCenterPosition + new Vector3(-15, -30, 0), scenarioEvent.AnimType);
                    }
                }
                else if (mCurrentBuildingInfo.buildingTypeID >= BuildingTypeID.Nomad_Level1 && mCurrentBuildingInfo.buildingTypeID <= BuildingTypeID.Nomad_Level99)
                {
                    // A nomad gets no arrow while gold is below its GoldCost, and
                    // mScenario_IsTutorialAnim then keeps its previous value.
                    if (ResourceManager.Instance().GetGold() >= mCurrentBuildingInfo.GoldCost)
                    {
                        mScenario_IsTutorialAnim = tutAnim.DisplayTutorialAnimation(mBuildingCenterPosition + buildingCenterOffset, scenarioEvent.AnimType);
                    }

                }

                else
                {
                    mScenario_IsTutorialAnim = tutAnim.DisplayTutorialAnimation(mBuildingCenterPosition + buildingCenterOffset, scenarioEvent.AnimType);
                }
            }
        }
        else if (misc != null && misc.Target == "rent")
        {
            // Only the Misc "rent" path records the anim type. The HUD "rent" path at the top
            // leaves mScenario_AnimTypeOnRent at whatever it was before.
            mScenario_DisplayClickAnimOnRent = true;
            mScenario_AnimTypeOnRent = scenarioEvent.AnimType;
        }
    }

    public bool IsRentAvailable()
    {
        // Returns the flag set by the "rentavailable" command. Nothing in this file clears it
        // again.
        return mScenario_RentAvailable;
    }

    /// <summary>
    /// Frees the level ground sprite and the first three pip slots and sets them to null. This lets
    /// SetBuildingUpgradeLevel and AddHouseLevelIndicator recreate them, since both only create
    /// sprites into null slots.
    /// </summary>
    private void RemoveBuildingUpgradeLevel()
    {
        if (mBuildingUpgradeLevelGround != null)
        {
            mBuildingUpgradeLevelGround.FreeSprite();
            mBuildingUpgradeLevelGround = null;
        }
        for (int i = 0; i < 3; ++i)
        {
            if (mBuildingUpgradeLevel[i] != null)
            {
                mBuildingUpgradeLevel[i].FreeSprite();
                mBuildingUpgradeLevel[i] = null;
            }
        }
    }

    private void SetBuildingUpgradeLevel()
    {
        // House types are taken as House_1_1 up to raw enum value 1012. The ground sprite is
        // created once and is drawn 54 pixels below the centre on layer 4.
        if (mCurrentBuildingInfo.buildingTypeID >= BuildingTypeID.House_1_1 && (int)mCurrentBuildingInfo.buildingTypeID <= 1012)
        {
            if (mBuildingUpgradeLevelGround == null)
            {
                mBuildingUpgradeLevelGround = SpriteSet.InstanciateSprite("house_level_ground");
                mBuildingUpgradeLevelGround.SetPosition(mBuildingCenterPosition + new Vector3(0, 54, 0));
                mBuildingUpgradeLevelGround.SetDrawLayer(4);
            }
            // Levels map to pip counts: a type ending in _1 gets 1 pip and one ending in _3 gets
            // 3, so House_2_3 shows three pips. Existing pips are never removed here, so moving to
            // a lower level needs RemoveBuildingUpgradeLevel first.
            if (mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.House_1_1 ||
                mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.House_2_1 ||
                mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.House_3_1)
            {
                this.AddHouseLevelIndicator(1);
            }
            if (mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.House_1_2 ||
                mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.House_2_2 ||
                mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.House_3_2)
            {
                this.AddHouseLevelIndicator(2);
            }
            if (mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.House_1_3 ||
                mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.House_2_3 ||
                mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.House_3_3)
            {
                this.AddHouseLevelIndicator(3);
            }
            if (mSelected)
            {
                // When the building is selected, the bottom menu is refreshed so it reflects the
                // new level.
                UpdateMenuInfo();
            }
        }
    }

    /// <summary>
    /// Fills pip slots 0 to nb-1 that are still null, so raising the level only adds the missing
    /// pips. The offsets step 9 pixels right and 2 down: (5,37), (14,39) and (23,41). The Z value
    /// uses the ground sprite, so mBuildingUpgradeLevelGround must already exist, which
    /// SetBuildingUpgradeLevel ensures.
    /// </summary>
    private void AddHouseLevelIndicator(int nb)
    {
        for (int i = 0; i < nb; ++i)
        {
            if (mBuildingUpgradeLevel[i] == null)
            {
                mBuildingUpgradeLevel[i] = SpriteSet.InstanciateSprite("house_upgrade");
                mBuildingUpgradeLevel[i].SetPosition(mBuildingCenterPosition + new Vector3(5 + i * 9, 37 + i * 2, 0));
                // Each pip starts at zero scale and grows to full size over 0.3 seconds through
                // the tween below, which does not loop.
                mBuildingUpgradeLevel[i].clientTransform.localScale = new Vector3(0, 0, 0);
                mBuildingUpgradeLevel[i].SetDrawLayer(5);
                mBuildingUpgradeLevel[i].SetZ(-mBuildingUpgradeLevelGround.GetPosition().y - 10 - i);
                mBuildingUpgradeLevel[i].Transform();
                UnityTween tween = mBuildingUpgradeLevel[i].GetGameObject().AddComponent<UnityTween>();
                tween.scales = new TweenScaleObject[1];
                TweenScaleObject tweenScale = new TweenScaleObject();
                tweenScale.delay = 0;
                tweenScale.ease = Ease.EaseOutSine;
                tweenScale.totalTime = 0.3f;
                tweenScale.tweenValue.x = 1;
                tweenScale.tweenValue.y = 1;
                tweenScale.tweenValue.z = 0;
                tween.scales[0] = tweenScale;
                tween.loopArray = false;
            }
        }
    }

    public bool IsSelected()
    {
        return mSelected;
    }

    /// <summary>
    /// A zero amount returns without feedback or sound. Otherwise the amount is shown as "+N". When
    /// addToTemple is set, half the amount goes to the temples, using integer division, so 7 gold
    /// sends 3.
    /// </summary>
    public void GoldChanged(int onBoardGold, bool addToTemple)
    {
        if (onBoardGold == 0)
        {
            return;
        }
        ResourceAddedFeedback.CreateFeedback(mBuildingCenterPosition, "gold_add", "+" + onBoardGold);
        AudioManager.PlaySFX("06_money_gained");
        if (addToTemple)
        {
            BuildingManager.Instance().AddGoldToTemples(onBoardGold / 2);
        }
    }

    /// <summary>
    /// Same feedback pattern as GoldChanged, with the stone icon and sound and no temple share.
    /// </summary>
    public void StoneChanged(int onBoardStone)
    {
        if (onBoardStone == 0)
        {
            return;
        }
        ResourceAddedFeedback.CreateFeedback(mBuildingCenterPosition, "stone_add", "+" + onBoardStone);
        AudioManager.PlaySFX("07_stone_gain");
    }

    /// <summary>
    /// mSelected is set and the BuildingClicked trigger is sent on every call. The sounds and the
    /// selector sprite are produced only while mSelectedSprite is null, so they play once per
    /// selection. A crocodile plays both the hiss and "02_lot_choose", because the nomad test is a
    /// separate if.
    /// </summary>
    public void Select()
    {
        mSelected = true;
        if (mSelectedSprite == null)
        {
            if (mCurrentBuildingInfo.buildingTypeID >= BuildingTypeID.Crocodile_Level1 && mCurrentBuildingInfo.buildingTypeID <= BuildingTypeID.Crocodile_Level10)
            {
                AudioManager.PlaySFX("33_Crocodile_hissing"); 
            }

            if (mCurrentBuildingInfo.buildingTypeID >= BuildingTypeID.Nomad_Level1 && mCurrentBuildingInfo.buildingTypeID <= BuildingTypeID.Nomad_Level99)
            {
                AudioManager.PlaySFX("43_nomad_select");
            }
            else
            {
                AudioManager.PlaySFX("02_lot_choose");
            }
            // Selector sizes come from mOrigBuildingInfo, not mCurrentBuildingInfo. The looping
            // tween pulses between the Max and Min scales, 0.5 seconds each way, minus 0.3 on x
            // and 0.4 on y. With Min 1.0 and Max 1.2, x goes 0.7 to 0.9 and back, and y goes 0.6
            // to 0.8 and back.
            BuildingInfo tmp = mOrigBuildingInfo;
            mSelectedSprite = SpriteSet.InstanciateSprite("BuildingSelector");
            mSelectedSprite.clientTransform.localScale = new Vector3(tmp.SelectionScaleMin - 0.3f, tmp.SelectionScaleMin - 0.4f, 1);

            UnityTween tween = mSelectedSprite.GetGameObject().AddComponent<UnityTween>();
            tween.scales = new TweenScaleObject[2];
            TweenScaleObject tweenScale = new TweenScaleObject();
            tweenScale.delay = 0;
            tweenScale.ease = Ease.EaseOutSine;
            tweenScale.totalTime = 0.5f;
            tweenScale.tweenValue.x = tmp.SelectionScaleMax - 0.3f;
            tweenScale.tweenValue.y = tmp.SelectionScaleMax - 0.4f;
            tweenScale.tweenValue.z = 0;
            tween.scales[0] = tweenScale;
            tweenScale = new TweenScaleObject();
            tweenScale.delay = 0.5f;
            tweenScale.ease = Ease.EaseOutSine;
            tweenScale.totalTime = 0.5f;
            tweenScale.tweenValue.x = tmp.SelectionScaleMin - 0.3f;
            tweenScale.tweenValue.y = tmp.SelectionScaleMin - 0.4f;
            tweenScale.tweenValue.z = 0;
            tween.scales[1] = tweenScale;
            tween.loopArray = true;

            // The selector is centred 15 pixels below the building centre plus the per-type
            // selection offset, and its Z value is the negated centre y.
            mSelectedSprite.SetCenterPosition(mBuildingCenterPosition + new Vector3(0f, 15, 0) + new Vector3(tmp.SelectionOffsetX, tmp.SelectionOffsetY, 0));
            mSelectedSprite.SetZ(-mBuildingCenterPosition.y);
        }
        ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.BuildingClicked(this));
    }

    /// <summary>
    /// UnSelect only clears the flag and frees the selector; it leaves the bottom menu as it is.
    /// </summary>
    public void UnSelect()
    {
        mSelected = false;
        if (mSelectedSprite != null)
        {
            mSelectedSprite.FreeSprite();
            mSelectedSprite = null;
        }
    }

    public void OnHitByRayCast(int nbHits)
    {
        // Input is ignored while mHandleInput is false or the scenario input lock is set.
        if (mHandleInput == false || mScenario_InputLocked == true) return;

        // Only a hit count of exactly 2 acts. The steps run in this order: priest dispatch when
        // rent is ready, unselecting the other buildings (excluded by mUniqueID), the menu
        // refresh, and then Select.
        if (nbHits == 2)
        {
            if (CurrentState is StateRentAvailable)
            {
                DispatchPriest();
            }
            BuildingManager.Instance().UnSelectBuildings(mUniqueID);
            UpdateMenuInfo();
            Select();
        }
    }

    private void UpdateMenuInfo()
    {
        // Looks up the object named "BottomMenuGUI" by name on each call and points its current
        // menu at this building.
        BottomMenuGUI bottomMenu = GameObject.Find("BottomMenuGUI").GetComponent<BottomMenuGUI>();
        bottomMenu.SetCurrentMenu(this);       
    }

    /// <summary>
    /// variation is added to the dispatched count, with a negative value meaning a character left.
    /// On departure, the character's EaterID is also removed from mEaterCharactersID. Temples drop
    /// their icon on any change from a character that is neither a thief nor a priest. Special
    /// buildings hide their feedback once the count reaches 0 or below.
    /// </summary>
    public void SetDispatchedCharacter(Character c, int variation)
    {
        mDispatchedCharacter += variation;
        if (variation < 0)
        {
            mEaterCharactersID.Remove(c.EaterID);
        }
        if (mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Temple && !(c is ThiefCharacter) && !(c is PriestCharacter))
        {
            RemoveIcon();
        }
        if (mCurrentBuildingInfo.IsSpecial && mDispatchedCharacter <= 0)
        {
            mSpecialBuildingFeedback.ShowFeedback(false);
        }
    }

    public int GetDispatchedCharacter()
    {
        return mDispatchedCharacter;
    }

    /// <summary>
    /// Acts only in StateRentAvailable. The collect action is set on the building before dispatch,
    /// so it stays set even when no priest is free. If a priest is free, the icon is removed. If
    /// not, one priest is queued, the progress bar is updated with false, and a rotating hourglass
    /// is shown.
    /// </summary>
    public void DispatchPriest()
    {
        if(CurrentState is StateRentAvailable)
        {
            AudioManager.PlaySFX("05_rent_click");
            Character.ActionType newAction = new PriestCharacter.CharacterAction_Collect();
            this.SetAction(newAction);
            if (!CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Priest, newAction, 1, mUniqueID))
            {
                CharacterManager.Instance().EnqueueCharacter(CharacterType.CharacterType_Priest, newAction, 1, mUniqueID);
                UpdateProgressBar(false);
                AddRotatingHourglass();
            }
            else
            {
                RemoveIcon();
            }
        }
    }

    /// <summary>
    /// mIconSprite must exist, because the hourglass is placed at the icon centre plus (25,13). It
    /// is scaled 1.2, fixed at Z -620 on draw layer 10, and spun by ObjectRotator with zAxis -250.
    /// </summary>
    private void AddRotatingHourglass()
    {
        mHourglass = SpriteSet.InstanciateSprite("hourglass");
        mHourglass.SetCenterPosition(mIconSprite.GetCenterPosition() +  new Vector2(25, 13));
        mHourglass.clientTransform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        mHourglass.SetZ(-620);
        mHourglass.Transform();
        mHourglass.SetDrawLayer(10);
        ObjectRotator rotation = mHourglass.GetGameObject().AddComponent<ObjectRotator>();
        rotation.xAxis = 0;
        rotation.yAxis = 0;
        rotation.zAxis = -250;
    }

    /// <summary>
    /// UpdateProgressBar(true) is called only if an hourglass actually existed, which mirrors the
    /// false call made when it was added.
    /// </summary>
    private void RemoveRotatingHourglass()
    {
        if (mHourglass != null)
        {
            mHourglass.FreeSprite();
            mHourglass = null;
            UpdateProgressBar(true);
        }
    }

    /// <summary>
    /// Folds many building types into shared menu codes. The range tests use a strict lower bound,
    /// but each Level1 value falls to the default case, which returns its own value, so the result
    /// is the same. For example, Nomad_Level5 gives Nomad_Level1, and every treasure from
    /// Mini_Level1 through Water_Level21 gives Treasure_Mini_Level1.
    /// </summary>
    public int GetMenuID()
    {
        int code;
        if (mCurrentBuildingInfo.buildingTypeID > BuildingTypeID.Treasure_Mini_Level1 && mCurrentBuildingInfo.buildingTypeID <= BuildingTypeID.Treasure_Water_Level21)
        {
            code = (int)BuildingTypeID.Treasure_Mini_Level1;
        }
        else if (mCurrentBuildingInfo.buildingTypeID > BuildingTypeID.Nomad_Level1 && mCurrentBuildingInfo.buildingTypeID <= BuildingTypeID.Nomad_Level99)
        {
            code = (int)BuildingTypeID.Nomad_Level1;
        }
        else if (mCurrentBuildingInfo.buildingTypeID > BuildingTypeID.Port_Animation_Level1 && mCurrentBuildingInfo.buildingTypeID <= BuildingTypeID.Port_Animation_Level6)
        {
            code = (int)BuildingTypeID.Port_Animation_Level1;
        }
        else if (mCurrentBuildingInfo.buildingTypeID > BuildingTypeID.Bridge_Level1 && mCurrentBuildingInfo.buildingTypeID <= BuildingTypeID.Bridge_Level35)
        {
            code = (int)BuildingTypeID.Bridge_Level1;
        }
        else
        {
            switch (mCurrentBuildingInfo.buildingTypeID)
            {
                // Only the level-3 houses map to their level-1 code. The level-2 houses keep their
                // own value through the default case.
                case BuildingTypeID.House_1_3:
                    code = (int)BuildingTypeID.House_1_1;
                    break;
                case BuildingTypeID.House_2_3:
                    code = (int)BuildingTypeID.House_2_1;
                    break;
                case BuildingTypeID.House_3_3:
                    code = (int)BuildingTypeID.House_3_1;
                    break;
                case BuildingTypeID.Pyramid_1:
                case BuildingTypeID.Pyramid_2:
                case BuildingTypeID.Sphynx_Level1:
                case BuildingTypeID.Sphynx_Level2:
                case BuildingTypeID.Karnak_Temple_Level1:
                case BuildingTypeID.Karnak_Temple_Level2:
                case BuildingTypeID.Statue_Level1:
                case BuildingTypeID.Port_Level1:
                case BuildingTypeID.Port_Level2:
                case BuildingTypeID.Totem_Level1:
                case BuildingTypeID.Totem_Level2:
                case BuildingTypeID.Aquatic_Temple_Level1:
                case BuildingTypeID.Aquatic_Temple_Level2:
                case BuildingTypeID.Mine_Level1:
                case BuildingTypeID.Hatchepsout_Temple1:
                case BuildingTypeID.Hatchepsout_Temple2:
                case BuildingTypeID.Final_Pyramid1:
                case BuildingTypeID.Final_Pyramid2:
                case BuildingTypeID.Final_Pyramid3:
                case BuildingTypeID.Final_Pyramid4:
                case BuildingTypeID.Final_Pyramid5:
                case BuildingTypeID.Lighthouse_Level1:
                case BuildingTypeID.Lighthouse_Level2:
                case BuildingTypeID.Wall_Level1:
                case BuildingTypeID.Wall_Level2:
                    // All listed large buildings share the raw code 1017.
                    code = 1017;
                    break;
                case BuildingTypeID.Statue:
                case BuildingTypeID.Obelisk:
                case BuildingTypeID.Tree:
                case BuildingTypeID.Incense_Offering:
                case BuildingTypeID.Ra_Eye:
                    // Every embellishment listed here, including Ra_Eye, shares the Statue code.
                    code = (int)BuildingTypeID.Statue;
                    break;
                default:
                    code = (int)mCurrentBuildingInfo.buildingTypeID;
                    break;
            }
        }
        return code;
    }

    public BuildingInfo GetPendingBuildingInfo()
    {
        return mPendingBuildingInfo;
    }
    public Character.ActionType GetPendingAction()
    {
        return mPendingAction;
    }
    public CharacterType GetCharacterInTraining()
    {
        return mCharacterInTraining;
    }	
}
