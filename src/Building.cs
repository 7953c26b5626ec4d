/*
 * Holds the state and display of one placed building: its building info, state object, pending
 * character action, sprites, progress bars, timers, trade data and scenario flags. New buildings
 * come from CreateBuilding, which loads the info for a type name, instantiates the prefab under
 * BuildingContainer, places it with SetBuildingInfo, registers it with BuildingManager and then
 * builds its progress bars in Init. CreateBuildingFromSerial instead returns a prefab instance
 * with only a waiting state, a no-op action and empty trade info. The progress bar, its chip
 * sprite, the display name and the info text are all derived from the current state, the pending
 * action and the current, original and pending infos. CleanSprites and Destroy release everything
 * the building drew.
 */
using System.Collections.Generic;
using UnityEngine;
using static RouteEngine;

public partial class Building : MonoBehaviour
{
    private const float GoldStoneProgressRatio = 5.0f;

    /// <summary>
    /// Shared depth for both progress bars and the chip sprite, applied in CreateProgressBar and
    /// UpdateProgressBarChipPosition.
    /// </summary>
    private const float ProgressBarZ = -618f;
    /// <summary>
    /// Depth given to every vertex of the debug outline drawn by DrawColliderBox.
    /// </summary>
    private const float ColliderBoxZ = -650f;

    /// <summary>
    /// Inclusive ranges compared against buildingTypeID after casting the enum to int. Houses
    /// (1001..1012) that are upgrading show the name and text of the type one below, e.g. type 1005
    /// shows the info of 1004, and a new house starts its collect timer.
    /// </summary>
    private const int FirstHouseTypeID = 1001;
    private const int LastHouseTypeID = 1012;
    /// <summary>
    /// Pyramid types in this range get no icon in SetBuildingInfo.
    /// </summary>
    private const int FirstPyramidTypeID = 2100;
    private const int LastPyramidTypeID = 2150;
    /// <summary>
    /// Treasure types in this range get no icon and no input handling in SetBuildingInfo.
    /// </summary>
    private const int FirstTreasureTypeID = 4001;
    private const int LastTreasureTypeID = 4050;
    /// <summary>
    /// A newly placed (not loaded) building in this range starts in StatePortNotActivated instead
    /// of StateWaiting.
    /// </summary>
    private const int FirstPortTypeID = 8001;
    private const int LastPortTypeID = 8006;

    #region ScenarioLock
    [SimpleAttribute]
    private bool mScenario_InputLocked;

    [SimpleAttribute]
    private bool mScenario_RentLocked;

    [SimpleAttribute]
    private bool mScenario_RentLockedAt85;

    [SimpleAttribute]
    private bool mScenario_DisplayClickAnimOnRent;

    [SimpleAttribute]
    private bool mScenario_IsTutorialAnim;

    /// <summary>
    /// The only scenario flag that starts true; the others start false and the animation type
    /// starts as none.
    /// </summary>
    [SimpleAttribute]
    private bool mScenario_RentAvailable = true;

    [SimpleAttribute]
    private bool mScenario_EaterPaused;

    [SimpleAttribute]
    private TutorialAnimationType mScenario_AnimTypeOnRent = TutorialAnimationType.none;
    #endregion

    #region Building

    /// <summary>
    /// Kept across calls so CreateProgressBar can restore the last visibility of non-house
    /// buildings; UpdateProgressBar overwrites it on every call.
    /// </summary>
    [SimpleAttribute]
    private bool mProgressBarVisible;
    [SimpleAttribute]
    private bool mSerializeTraderExists;
    [SimpleAttribute]
    private bool mSerializeAccessible;
    /// <summary>
    /// Read back from the current sprite at the end of placement in SetBuildingInfo; GetPosition
    /// returns it, and progress bar positions are offsets from it.
    /// </summary>
    [Vector3Attribute]
    private Vector3 mBuildingPosition;
    /// <summary>
    /// Sprite center read back in SetBuildingInfo; the box collider center is built from it with
    /// its y sign flipped.
    /// </summary>
    [Vector3Attribute]
    private Vector3 mBuildingCenterPosition;
    [Vector2Attribute]
    private Vector2 mSerializeCenterPos = Vector2.zero;
    [Vector2Attribute]
    private Vector2 mSerializeConstructingSpriteCenterPos = Vector2.zero;
    [Vector2Attribute]
    private Vector2 mSerializeBridgeFrontSpriteCenterPos = Vector2.zero;

    [SimpleAttribute]
    private int mRentModifierMaxJoy;
    [SimpleAttribute]
    private float mRentModifier;

    /// <summary>
    /// Most checks switch on this object's Type, but InfoText, UpdateProgressBar and the chip logic
    /// also test its concrete class (StateWaiting, the port states).
    /// </summary>
    [SingleReferenceAttribute]
    private BuildingStateType _CurrentState;
    [SimpleAttribute]
    private int mUniqueID;

    /// <summary>
    /// Starts as the shared EmptyPayload instance, and the Payload setter replaces null with that
    /// instance, so readers never see null.
    /// </summary>
    [SingleReferenceAttribute(typeof(EmptyPayload))]
    private IPayload mPayload = EmptyPayload.Instance;
    /// <summary>
    /// Info the building currently shows. SetBuildingInfo sets it, and the collider sizing, effects
    /// sprite choice and EntryOffset/EntryLength all read it.
    /// </summary>
    [SingleReferenceAttribute]
    private BuildingInfo mCurrentBuildingInfo;
    private Sprite mCurrentSprite;

    private bool mIsAccessible = true;

    private bool mUnselectRequested;
    private bool mSelectRequested;
    /// <summary>
    /// When set, CleanSprites clears it and resets the bottom menu's current building before
    /// freeing sprites.
    /// </summary>
    private bool mSelected = false;
    private Sprite mSelectedSprite;
    /// <summary>
    /// Left empty because Unity creates the component when the prefab is instantiated; setup is
    /// done afterwards by CreateBuilding or CreateBuildingFromSerial.
    /// </summary>
    public Building()
    {
    }

    [SimpleAttribute]
    private int mDispatchedCharacter;
    public AudioSource mTraderAudio;
    private AudioSource mBoatSound;
    private Sprite mEffectsSprite;
    private string mEffectsSpriteAnimName = string.Empty;
    private SpecialBuildingFeedback mSpecialBuildingFeedback;

    [SimpleAttribute]
    private int mTreasureGold = 0;
    [SimpleAttribute]
    private int mTreasureStone = 0;
    #endregion

    #region Nest
    private string mOverrideBuildingIcon = string.Empty;
    /// <summary>
    /// When non-empty, DisplayName returns this ahead of any building info.
    /// </summary>
    private string mOverrideBuildingDisplayName = string.Empty;
    /// <summary>
    /// Checked by InfoText only after the house, market and port cases, so those cases win over it.
    /// </summary>
    [SimpleAttribute]
    private string mOverrideBuildingInfoText = string.Empty;
    /// <summary>
    /// Both factories set this to CharacterAction_None. UpdateProgressbarChip treats that class as
    /// "no action" and otherwise picks a chip from the action's class name.
    /// </summary>
    [SingleReferenceAttribute]
    private Character.ActionType mPendingAction;
    [SimpleAttribute]
    private CharacterType mCharacterInTraining;

    /// <summary>
    /// Grid cell given to SetBuildingInfo; stored as-is after the sprite is positioned.
    /// </summary>
    [SimpleAttribute]
    public int gridPosX;
    [SimpleAttribute]
    public int gridPosY;
    #endregion

    #region Temple
    private Sprite mHourglass;
    private Sprite mIconSprite;
    private TextMesh mIconTextMesh;
    private GameObject mIconTextObject;


    [SimpleAttribute]
    private int mCurrentTempleGoldTotal;
    #endregion

    #region ProgressBar
    /// <summary>
    /// Both bars share one position and one progress delegate; UpdateProgressBar shows at most one
    /// of them at a time.
    /// </summary>
    private ProgressBar mProgressBar;
    private ProgressBar mCollectProgressBar;
    /// <summary>
    /// Kept until the wanted chip name changes; UpdateProgressbarChip frees and re-creates it only
    /// then.
    /// </summary>
    private Sprite mProgressBarChip;
    #endregion

    private Location mLocation;

    [SimpleAttribute]
    private bool mIsDirty;

    private Sprite mTraderSprite;
    private Sprite mBridgeFrontPartSprite;

    [SimpleAttribute]
    private float mThiefRandomTimeInSeconds;
    [SimpleAttribute]
    private float mStealingTimeInSeconds;
    [SimpleAttribute]
    private int mEmbellishAnimTime;
    /// <summary>
    /// Set in SetBuildingInfo with the integer Random.Range, so it lies in 0..29.
    /// </summary>
    [SimpleAttribute]
    private int mRandomAnimTime;

    #region Eaters

    [SimpleAttribute]
    public bool mIsInEaterTransition = false;
    /// <summary>
    /// The 2 only holds until SetBuildingInfo overwrites it with the TICK_TIME config value.
    /// </summary>
    private float mTickTime = 2;
    [ComplexAttribute]
    private Timer mEaterTimer = new Timer();

    [ComplexAttribute]
    private Timer mEaterTransitionTimer = new Timer();
    
    [SimpleAttribute]
    private int mEaterDispatchedCount = 0;
    [SimpleAttribute]
    private int mEaterWorkingCount = 0;

    [SimpleAttribute]
    private int mTotalEatedStone = 0;
    private static readonly Vector2 BridgeOffset = new Vector2(-40, -100);
    private static readonly Vector2 GenericOffset = new Vector2(0, -15);

    /// <summary>
    /// These stone and gold defaults are replaced from GlobalConfig (WORKER_EATED_STONE,
    /// CAMEL_EATEN_GOLD and the rest) whenever SetBuildingInfo runs.
    /// </summary>
    private int mWorkerEatedStone = 50;
    private int mCamelEatedStone = 75;
    private int mElephantEatedStone = 100;
    [SimpleAttribute]
    private int mTotalEatenGold = 0;
    private int mWorkerEatenGold = 50;
    private int mCamelEatenGold = 75;
    private int mElephantEatenGold = 100;

    private AudioSource mLoopingBuildSFX;

    /// <summary>
    /// Overwritten from the TRANSITION_TIME config value in SetBuildingInfo.
    /// </summary>
    private float mTransitionTimeEffect = 0.5f;

    /// <summary>
    /// Exposed through EaterCharactersID as the same list instance, so callers can add or remove
    /// IDs directly.
    /// </summary>
    private List<int> mEaterCharactersID = new List<int>();
    #endregion
    private Sprite mConstructionPending;
    private Sprite mConstructingSprite;
    private Sprite mSmoke;
    private Sprite mBuildingUpgradeLevelGround;
    /// <summary>
    /// Fixed at three slots.
    /// </summary>
    private Sprite[] mBuildingUpgradeLevel = new Sprite[3];
    #region Timers

    /// <summary>
    /// Cleared in SetBuildingInfo for Port_Deco and for treasure types; nothing shown sets it back.
    /// </summary>
    [SimpleAttribute]
    private bool mHandleInput = true;
    /// <summary>
    /// Cleared in SetBuildingInfo for Port_Deco, obstacles, treasures and pyramids.
    /// </summary>
    [SimpleAttribute]
    private bool mShowIcon = true;

    [SimpleAttribute]
    private float mExtractingTime;
    [SimpleAttribute]
    private float mDemolishingTime;
    [SimpleAttribute]
    private float mContructionTime;

    [SimpleAttribute]
    private bool mIsJustBuilt = true;

    [ComplexAttribute]
    private Timer mBuildingTimer = new Timer();

    /// <summary>
    /// Reset and started in SetBuildingInfo only for houses placed fresh (not loaded from a save).
    /// </summary>
    [ComplexAttribute]
    private Timer mCollectTimer = new Timer();
    #endregion

    #region Ture Modifier

    /// <summary>
    /// Rolled once per instance when the field is initialized; the integer Random.Range excludes
    /// its upper bound, so the value is 0, 1 or 2.
    /// </summary>
    private int mMaxCelebrate = UnityEngine.Random.Range(0, 3);
    public int MaxCelebrate
    {
        get
        {
            return mMaxCelebrate;
        }
    }

    #endregion
    #region Feature Market

    /// <summary>
    /// When set, DisplayName and InfoText prefer this info over the current one, after the override
    /// checks.
    /// </summary>
    [SingleReferenceAttribute("Serialize", "Deserialize")]
    private BuildingInfo mPendingBuildingInfo;
    /// <summary>
    /// Info the building was created with. CreateBuilding copies it from the current info;
    /// SetBuildingInfo with useOrig uses it for sprites and flags; UpdateProgressBar positions bars
    /// from it for obstacles and treasures.
    /// </summary>
    [SingleReferenceAttribute]
    private BuildingInfo mOrigBuildingInfo;

    /// <summary>
    /// Special buildings are matched on the type of their final upgrade first. A special type not
    /// listed falls through to the generic-type switch, e.g. a special building whose final upgrade
    /// is Statue_Level1 and whose generic type is Quarry gets 0.1. Any other case gets 0.0.
    /// </summary>
    public float EntryOffset
    {
        get
        {
            if (mCurrentBuildingInfo.IsSpecial)
            {
                switch (mCurrentBuildingInfo.FinalSpecialBuildingUpgrade.buildingTypeID)
                {
                    case BuildingTypeID.Port_Level2:
                        return -1.0f;
                    case BuildingTypeID.Wall_Level2:
                        return 0.4f;
                    case BuildingTypeID.Sphynx_Level2:
                        return 0.5f;
                    case BuildingTypeID.Mine_Level1:
                        return 1.0f;
                    case BuildingTypeID.Lighthouse_Level2:
                        return 0.5f;
                    case BuildingTypeID.Hatchepsout_Temple2:
                        return 0.5f;
                    case BuildingTypeID.Final_Pyramid5:
                        return 1.0f;
                }
            }

            switch (mCurrentBuildingInfo.GenericBuildingType)
            {
                case "Port":
                    return -1.0f;
                case "Quarry":
                    return 0.1f;
                case "Sanctuary":
                    return 0.3f;
                default:
                    return 0.0f;
            }
        }
    }

    /// <summary>
    /// Same two-step lookup as EntryOffset: the final special upgrade type first, then the generic
    /// type, with 1.0 for anything unlisted. For example, Sanctuary gets 1.5 and Treasure gets 0.5.
    /// </summary>
    public float EntryLength
    {
        get
        {
            if (mCurrentBuildingInfo.IsSpecial)
            {
                switch (mCurrentBuildingInfo.FinalSpecialBuildingUpgrade.buildingTypeID)
                {
                    case BuildingTypeID.Wall_Level2:
                        return 1.75f;
                    case BuildingTypeID.Sphynx_Level2:
                        return 1.5f;
                    case BuildingTypeID.Statue_Level1:
                        return 0.5f;
                    case BuildingTypeID.Totem_Level2:
                        return 0.5f;
                    case BuildingTypeID.Mine_Level1:
                        return 1.75f;
                    case BuildingTypeID.Lighthouse_Level2:
                        return 0.5f;
                    case BuildingTypeID.Hatchepsout_Temple2:
                        return 1.75f;
                    case BuildingTypeID.Final_Pyramid5:
                        return 1.5f;
                }
            }

            switch (mCurrentBuildingInfo.GenericBuildingType)
            {
                case "Embelish_Site":
                    return 0.5f;
                case "Treasure":
                    return 0.5f;
                case "Sanctuary":
                    return 1.5f;
                case "Quarry":
                    return 1.7f;
                default:
                    return 1.0f;
            }
        }
    }

    [ComplexAttribute]
    public MarketTradeInfo mMarketTradeInfo;
    [SimpleAttribute]
    private bool mIsTradeAvailable = false;

    /// <summary>
    /// Trade timer for the market feature.
    /// </summary>
    [ComplexAttribute]
    private Timer mTradeTimer = new Timer();
    #endregion

    #region Feature Port

    [ComplexAttribute]
    public PortTradeInfo mCurrentPortTradeInfo;

    /// <summary>
    /// Plain list of port trade offers; only mCurrentPortTradeInfo carries the ComplexAttribute
    /// marker.
    /// </summary>
    private List<PortTradeInfo> mPortTradeList = new List<PortTradeInfo>();

    [ComplexAttribute]
    private Timer mPortTradeTimer = new Timer();

    private Sprite mShipSprite;
    #endregion

    #region Feature Nests
    [SimpleAttribute]
    public bool mIsObstacleDestroyed = false;
    /// <summary>
    /// Set to true at the end of CleanSprites.
    /// </summary>
    public bool mObstacleSpritesCleaned = false;

    public Obstacle Obstacle { get; set; }
    #endregion

    #region Properties

    public IPayload Payload
    {
        get
        {
            return mPayload;
        }
        // The warning only fires when the old payload is charged and not yet delivered; the new
        // value replaces it either way.
        set
        {
            // warn when a payload is dropped before being delivered:
            if (this.mPayload != null && !this.mPayload.IsDelivered && this.mPayload.IsCharged)
            {
                Debug.LogWarning("Payload was dropped while not delivered!");
            }

            // Null is stored as the shared EmptyPayload instance, which keeps the getter non-null.
            if (value == null)
            {
                this.mPayload = EmptyPayload.Instance;
            }
            else
            {
                this.mPayload = value;
            }
        }
    }

    public BuildingStateType CurrentState
    {
        get
        {
            return _CurrentState;
        }
        // Only this class can set the state; the factories and SetBuildingInfo assign StateWaiting
        // or StatePortNotActivated.
        private set
        {
            _CurrentState = value;
        }
    }

    public IList<int> EaterCharactersID
    {
        get { return mEaterCharactersID; }
    }

    /// <summary>
    /// Priority: the non-empty override name, then the pending info, then, for an upgrading house,
    /// the info of the type one below, then the current info. Example: a house of type 1003 that is
    /// upgrading shows the name of type 1002.
    /// </summary>
    public string DisplayName
    {
        get
        {
            if (!string.IsNullOrEmpty(mOverrideBuildingDisplayName))
            {
                return this.mOverrideBuildingDisplayName;
            }

            if (this.mPendingBuildingInfo != null)
            {
                return this.mPendingBuildingInfo.DisplayName;
            }

            // House IDs count up by level, so subtracting one gives the level being replaced while
            // the upgrade runs.
            if (this.CurrentState.Type == BuildingState.Upgrading && (int)this.mCurrentBuildingInfo.buildingTypeID >= FirstHouseTypeID && (int)this.mCurrentBuildingInfo.buildingTypeID <= LastHouseTypeID)
            {
                return BuildingsInfoLoader.GetBuildingInfo(this.mCurrentBuildingInfo.buildingTypeID - 1).DisplayName;
            }
            return this.mCurrentBuildingInfo.DisplayName;
        }
    }

    /// <summary>
    /// Priority: an upgrading house shows the previous level's text; a house waiting for a worker
    /// shows its current text; an inaccessible market and the three port activation states show
    /// nothing; then the override text, the pending info and the current info. Unlike DisplayName,
    /// the house cases are checked before the override and pending info.
    /// </summary>
    public string InfoText
    {
        get
        {
            if (this.CurrentState.Type == BuildingState.Upgrading && (int)this.mCurrentBuildingInfo.buildingTypeID >= FirstHouseTypeID && (int)this.mCurrentBuildingInfo.buildingTypeID <= LastHouseTypeID)
            {
                return BuildingsInfoLoader.GetBuildingInfo(this.mCurrentBuildingInfo.buildingTypeID - 1).InfoText;
            }
            else if (this.CurrentState.Type == BuildingState.WaitingForWorker && (int)this.mCurrentBuildingInfo.buildingTypeID >= FirstHouseTypeID && (int)this.mCurrentBuildingInfo.buildingTypeID <= LastHouseTypeID)
            {
                return this.mCurrentBuildingInfo.InfoText;
            }
            else if (this.mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Market && !IsAccessible())
            {
                return string.Empty;
            }
            else if (this.CurrentState is StatePortActivating || this.CurrentState is StatePortNotActivated || this.CurrentState is StatePortWaitingForPriest)
            {
                return string.Empty;
            }
            else if (!string.IsNullOrEmpty(this.mOverrideBuildingInfoText))
            {
                return this.mOverrideBuildingInfoText;
            }
            else if (this.mPendingBuildingInfo != null)
            {
                return this.mPendingBuildingInfo.InfoText;
            }
            return this.mCurrentBuildingInfo.InfoText;
        }
    }

    public Location Location
    {
        get { return mLocation; }
        set { mLocation = value; }
    }

    [SimpleAttribute]
    private bool mIsTreasureOpen;

    #endregion

    /// <summary>
    /// The order matters: SetBuildingInfo must run before the original info is copied, because it
    /// sets the current info. Init runs last because the progress bars read the position, state and
    /// pending action set earlier.
    /// </summary>
    public static Building CreateBuilding(string type, int posX, int posY)
    {
        BuildingInfo newInfo = BuildingsInfoLoader.GetBuildingInfo(type);

        GameObject container = GameObject.Find("BuildingContainer");
        GameObject go = Instantiate(AssetLoader.Load<GameObject>("Prefabs/Building")) as GameObject;
        go.transform.parent = container.transform;
        Building building = go.GetComponent<Building>();
        // A fresh placement: savegame false gives a new state, timers and collect timer; useOrig
        // false because no original info exists yet.
        building.SetBuildingInfo(newInfo, posX, posY, false, false);
        building.mOrigBuildingInfo = building.mCurrentBuildingInfo;
        BuildingManager.Instance().AddBuilding(building);
        // Must be set before Init, whose chip lookup reads the pending action.
        building.mPendingAction = new Character.CharacterAction_None();
        building.Init();
        return building;
    }

    /// <summary>
    /// Skips SetBuildingInfo, AddBuilding and Init. It only gives the instance a waiting state, a
    /// no-op action and empty market and port trade info.
    /// </summary>
    public static Building CreateBuildingFromSerial()
    {
        GameObject container = GameObject.Find("BuildingContainer");
        GameObject go = Instantiate(AssetLoader.Load<GameObject>("Prefabs/Building")) as GameObject;
        go.transform.parent = container.transform;
        Building building = go.GetComponent<Building>();
        building.mOrigBuildingInfo = building.mCurrentBuildingInfo;
        building.CurrentState = new StateWaiting();
        building.mPendingAction = new Character.CharacterAction_None();
        building.mMarketTradeInfo = new MarketTradeInfo();
        building.mCurrentPortTradeInfo = new PortTradeInfo();
        return building;
    }

    private void Init()
    {
        CreateProgressBar();
    }

    /// <summary>
    /// Creates two bars from the same prefab and feeds both from GetProgress. It places them at the
    /// current info's offsets and then calls UpdateProgressBar, which recomputes the final position
    /// and visibility.
    /// </summary>
    private void CreateProgressBar()
    {
        GameObject goProgressBar = Instantiate(AssetLoader.Load<GameObject>("GUI/ProgressBar")) as GameObject;
        this.mProgressBar = goProgressBar.GetComponent<ProgressBar>();

        GameObject goCollectProgressBar = Instantiate(AssetLoader.Load<GameObject>("GUI/ProgressBar")) as GameObject;
        this.mCollectProgressBar = goCollectProgressBar.GetComponent<ProgressBar>();

        // Both bars read the same GetProgress delegate; only their sprites differ.
        mProgressBar.SetDelegate(GetProgress);
        mCollectProgressBar.SetDelegate(GetProgress);

        // Calculate progress bar position
        Vector2 progressPosition = new Vector2(GetPosition().x + mCurrentBuildingInfo.ProgressbarOffsetX,
                                               GetPosition().y + mCurrentBuildingInfo.ProgressbarOffsetY);

        // Init Progress bars
        mProgressBar.Init("ingame_progress_background", "ingame_progress_bar", "ingame_progress_ornement", progressPosition, new Vector2(1, 1), ProgressBar.Orientation.Horizontal, ProgressBar.Direction.Fill);
        mCollectProgressBar.Init("ingame_collect_progress_background", "ingame_collect_progress_bar", "ingame_collect_progress_ornement", progressPosition, new Vector2(1, 1), ProgressBar.Orientation.Horizontal, ProgressBar.Direction.Fill);

        mProgressBar.SetZ(ProgressBarZ);
        mCollectProgressBar.SetZ(ProgressBarZ);

        // Creates the chip before UpdateProgressBar runs, so that the call can set the chip's
        // hidden flag and position.
        UpdateProgressbarChip();
        // A house shows its bar exactly when it is accessible; other buildings restore the stored
        // mProgressBarVisible.
        if (mCurrentBuildingInfo.IsHouse)
        {
            UpdateProgressBar(IsAccessible());
        }
        else
        {
            UpdateProgressBar(mProgressBarVisible);
        }

        // A building already in RentAvailable refreshes its collect display right away.
        if (this.CurrentState.Type == BuildingState.RentAvailable)
        {
            UpdateCollect();
        }
    }

    /// <summary>
    /// Hides both bars, repositions them and then shows one only if the building is accessible and
    /// isVisible is true. The collect bar is shown when the state is StateWaiting and no eaters are
    /// dispatched; otherwise the main bar is shown. The chip's hidden flag follows isVisible even
    /// when the building is inaccessible.
    /// </summary>
    private void UpdateProgressBar(bool isVisible)
    {
        mProgressBarVisible = isVisible;
       
        mCollectProgressBar.SetVisible(false);
        mProgressBar.SetVisible(false);

        BuildingInfo buildingInfo = mCurrentBuildingInfo;
        // Obstacles and treasures keep the bar offsets of the info they were created with, even
        // after their current info changes.
        if(mOrigBuildingInfo!=null)
            if(mOrigBuildingInfo.IsObstacle || mOrigBuildingInfo.IsTreasure)
                buildingInfo=mOrigBuildingInfo;

        Vector2 position = new Vector2(GetPosition().x + buildingInfo.ProgressbarOffsetX,
                                       GetPosition().y + buildingInfo.ProgressbarOffsetY);
        // Adjusts the position through CalculatetIPhonePosition before applying it to both bars.
        position = CalculatetIPhonePosition(position, 36f, 47f);

        mCollectProgressBar.SetPosition(position);
        mProgressBar.SetPosition(position);

        if (this.mProgressBarChip != null)
        {
            this.mProgressBarChip.hidden = !isVisible;
            UpdateProgressBarChipPosition();
        }

        if (IsAccessible())
        {
            if (isVisible)
            {
                if ((this.CurrentState is StateWaiting) && (this.mEaterDispatchedCount == 0))
                {
                    mCollectProgressBar.SetVisible(true);
                }
                else
                {
                    mProgressBar.SetVisible(true);
                }
            }
            UpdateProgressbarChip();
        }
    }

    /// <summary>
    /// Picks a chip name from the state type when there is no pending action, and from the action's
    /// class name otherwise. It then swaps the sprite only if the name changed. A replacement chip
    /// keeps the old chip's hidden flag; the first chip starts hidden.
    /// </summary>
    private void UpdateProgressbarChip()
    {
        string chipName = string.Empty;

        if (GetPendingAction() is Character.CharacterAction_None)
        {
            switch (GetCurrentState().Type)
            {
                case BuildingState.Demolishing:
                    chipName = "ingame_demolish_chip";
                    break;
                case BuildingState.DemolishingRock:
                    chipName = "ingame_demolish_rock_chip";
                    break;
                case BuildingState.InConstruction:
                    chipName = "ingame_build_chip";
                    break;
                case BuildingState.Upgrading:
                    chipName = "ingame_upgrade_chip";
                    break;
                case BuildingState.InTraining:
                    // A worker in training shows the chip of the current spruce type. If that type
                    // is none of worker, camel or elephant, chipName stays empty.
                    if (GetCharacterInTraining() == CharacterType.CharacterType_Worker)
                    {
                        if (CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Worker)
                        {
                            chipName = "ingame_worker_chip";
                        }
                        else if (CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Camel)
                        {
                            chipName = "ingame_camel_chip";
                        }
                        else if (CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Elephant)
                        {
                            chipName = "ingame_elephant_chip";
                        }
                    }
                    else if (GetCharacterInTraining() == CharacterType.CharacterType_Priest)
                    {
                        chipName = "ingame_priest_chip";
                    }
                    else if (GetCharacterInTraining() == CharacterType.CharacterType_Camel)
                    {
                        chipName = "ingame_camel_chip";
                    }
                    else if (GetCharacterInTraining() == CharacterType.CharacterType_Elephant)
                    {
                        chipName = "ingame_elephant_chip";
                    }
                    break;
                case BuildingState.ExtractingRessource_Level1:
                    chipName = "ingame_stones1_chip";
                    break;
                case BuildingState.ExtractingRessource_Level2:
                    chipName = "ingame_stones2_chip";
                    break;
                case BuildingState.ExtractingRessource_Level3:
                    chipName = "ingame_stones3_chip";
                    break;
                case BuildingState.RentAvailable:
                    chipName = "ingame_collect_chip";
                    break;
                case BuildingState.Waiting:
                    chipName = "ingame_collect_chip";
                    break;
                case BuildingState.StatePortWaitingForTrade:
                    chipName = "ingame_ship_chip";
                    break;
                case BuildingState.Stealing:
                    chipName = "ingame_gold_remove_chip";
                    break;
                case BuildingState.StatePortActivating:
                    chipName = "ingame_ship_chip";
                    break;
                default:
                    chipName = "ingame_collect_chip";
                    break;
            }
        }
        else
        {
            // Matches on the runtime class name as a string, so a renamed action class lands in
            // the default branch, which logs and uses the collect chip.
            switch (GetPendingAction().GetType().Name)
            {
                case "CharacterAction_Build_Home_1":
                case "CharacterAction_Build_Home_2":
                case "CharacterAction_Build_Home_3":
                case "CharacterAction_Build_Market":
                case "CharacterAction_Build_Pyramid":
                case "CharacterAction_Build_Quarry":
                case "CharacterAction_Build_Sanctuary":
                case "CharacterAction_Build_Temple":
                case "CharacterAction_Build_Fountain":
                case "CharacterAction_Build_Statue":
                case "CharacterAction_Build_Obelisk":
                case "CharacterAction_Plant_Tree":
                case "CharacterAction_Incense_Offering":
                case "CharacterAction_Build_Ra_Eye":
                case "CharacterAction_Repair_Bridge":
                    chipName = "ingame_build_chip";
                    break;
                case "CharacterAction_EaterMode":
                    chipName = "ingame_special_building_chip";
                    break;
                case "CharacterAction_Demolish":
                    chipName = "ingame_demolish_chip";
                    break;
                case "CharacterAction_Demolish_Rock":
                    chipName = "ingame_demolish_rock_chip";
                    break;
                case "CharacterAction_Upgrade":
                    chipName = "ingame_upgrade_chip";
                    break;
                case "CharacterAction_PriestTrade_Level1":
                case "CharacterAction_PriestTrade_Level2":
                case "CharacterAction_PriestTrade_Level3":
                case "CharacterAction_Pay_Nomad":
                case "CharacterAction_Priest_ExchangePort":
                    chipName = "ingame_deal_chip";
                    break;
                case "CharacterAction_WorkerTrade_Level1":
                    chipName = "ingame_stones1_chip";
                    break;
                case "CharacterAction_WorkerTrade_Level2":
                    chipName = "ingame_stones2_chip";
                    break;
                case "CharacterAction_WorkerTrade_Level3":
                    chipName = "ingame_stones3_chip";
                    break;
                case "CharacterAction_Collect":
                    chipName = "ingame_collect_done_chip";
                    break;
                case "CharacterAction_Collect_Temple":
                    chipName = "ingame_gold_add_chip";
                    break;
                case "CharacterAction_Priest_ActivatePort":
                    chipName = "ingame_ship_chip";
                    break;
                case "CharacterAction_Remove_Crocodile":
                    chipName = "ingame_crocodile_chip";
                    break;
                case "CharacterAction_Dig_Treasure":
                    chipName = "ingame_treasure_chip";
                    break;
                default:
                    UnityEngine.Debug.Log("No chip for character action : " + GetPendingAction().GetType().Name);
                    chipName = "ingame_collect_chip";
                    break;
            }
        }

        bool hidden = true;
        if (this.mProgressBarChip != null)
        {
            // Same chip already shown: returning early avoids freeing and re-instantiating an
            // identical sprite.
            if (this.mProgressBarChip.Name == chipName)
            {
                return;
            }
            hidden = this.mProgressBarChip.hidden;
            this.mProgressBarChip.FreeSprite();
        }

        this.mProgressBarChip = SpriteSet.InstanciateSprite(chipName);
        this.mProgressBarChip.hidden = hidden;
        UpdateProgressBarChipPosition();
    }

    private void UpdateProgressBarChipPosition()
    {
        // Offsets the chip from the main bar's screen position; both bars share one position, so
        // it lines up with whichever bar is visible.
        mProgressBarChip.SetPosition(mProgressBar.ScreenPosition.x - 28, mProgressBar.ScreenPosition.y - 12);
        // Because building are drawn on a specific layer by tile, we have to outsmart the drawLayer system to have to correct one on progressbar.
        mProgressBarChip.SetDrawLayer(5);
        mProgressBarChip.SetZ(ProgressBarZ);
    }

    /// <summary>
    /// Deselects first, so the bottom menu no longer points at this building. It then frees each
    /// sprite and nulls its field, and destroys both bars through their own Destroy before removing
    /// the component. A second call finds nulls and skips those steps.
    /// </summary>
    public void CleanSprites()
    {
        if (mSelected)
        {
            mSelected = false;
            BottomMenuGUI menu = GameObject.Find("BottomMenuGUI").GetComponent<BottomMenuGUI>();
            menu.SetCurrentMenu((Building)null);
        }

        RemoveSprite(this.mCurrentSprite);
        this.mCurrentSprite = null;
        RemoveSprite(this.mSelectedSprite);
        this.mSelectedSprite = null;
        RemoveSprite(this.mConstructionPending);
        this.mConstructionPending = null;
        RemoveSprite(this.mConstructingSprite);
        this.mConstructingSprite = null;
        RemoveSprite(this.mSmoke);
        this.mSmoke = null;
        RemoveIcon();
        RemoveBuildingUpgradeLevel();
        RemoveSprite(this.mProgressBarChip);
        this.mProgressBarChip = null;

        if (mCollectProgressBar != null)
        {
            mCollectProgressBar.Destroy();
            Destroy(mCollectProgressBar);
            mCollectProgressBar = null;
        }

        if (mProgressBar != null)
        {
            mProgressBar.Destroy();
            Destroy(mProgressBar);
            mProgressBar = null;
        }

        this.mObstacleSpritesCleaned = true;
    }

    /// <summary>
    /// Called with an argument, Destroy resolves to UnityEngine.Object.Destroy rather than this
    /// parameterless method, so the sprites are released before the GameObject goes.
    /// </summary>
    public void Destroy()
    {
        CleanSprites();

        Destroy(this.gameObject);
    }

    /// <summary>
    /// Ignores null. In the level editor it also unregisters the sprite from SpriteUpdater after
    /// freeing it.
    /// </summary>
    private static void RemoveSprite(Sprite sp)
    {
        if (sp != null)
        {
            sp.FreeSprite();

            if (ConfigSwitcher.LevelDesign.IsLevelEditor)
            {
                SpriteUpdater.Instance().RemoveSprite(sp);
            }
        }
    }

    /// <summary>
    /// Also renames the GameObject to the ID, e.g. ID 42 gives a GameObject named "42".
    /// </summary>
    public void SetUniqueID(int ID)
    {
        mUniqueID = ID;
        this.gameObject.name = this.mUniqueID.ToString();
    }

    public Vector3 GetPosition()
    {
        return mBuildingPosition;
    }

    public Vector3 GetCenterPosition()
    {
        return mBuildingCenterPosition;
    }

    /// <summary>
    /// Needs mCurrentSprite, which SetBuildingInfo creates.
    /// </summary>
    public float GetZ()
    {
        return this.mCurrentSprite.GetZ();
    }

    public int GetUniqueID()
    {
        return mUniqueID;
    }

    public BuildingInfo GetBuildingInfo()
    {
        return mCurrentBuildingInfo;
    }

    public BuildingInfo GetOrigBuildingInfo()
    {
        return mOrigBuildingInfo;
    }

    /// <summary>
    /// When useOrig is true, the original info drives the sprite, its position, the special
    /// feedback and the input and icon flags. The current info still drives the effects sprite, the
    /// collider and the config-based values. Pass savegame true when the state and timers are
    /// restored from a save, so they are not reset here.
    /// </summary>
    public void SetBuildingInfo(BuildingInfo info, int posX, int posY, bool savegame, bool useOrig)
    {
        this.mCurrentBuildingInfo = info;
        BuildingInfo originalInfo = info;
        if (useOrig)
        {
            originalInfo = this.mOrigBuildingInfo;
        }

        InstanciateCurrentSprite(originalInfo);
        PositionBuildingSprite(originalInfo, posX, posY);

        string Effectsprite = "building_effects";
        // Temples use the "building_effects_temple" animation instead of the plain one.
        if (mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Temple)
        {
            Effectsprite += "_temple";
        }

        mEffectsSprite = SpriteSet.InstanciateAnimatedSprite(Effectsprite);
        this.mEffectsSprite.hidden = true;
        this.mEffectsSprite.SetCenterPosition(this.mCurrentSprite.GetCenterPosition());
        // Effects start hidden, centered on the building, with a Z one less than the building
        // sprite's.
        this.mEffectsSprite.SetZ(this.mCurrentSprite.GetZ() - 1);

        if (originalInfo.IsSpecial)
        {
            mSpecialBuildingFeedback = new SpecialBuildingFeedback();
        }

        // Read back after PositionBuildingSprite, because the sprite holds the final placement.
        mBuildingPosition = this.mCurrentSprite.GetPosition();
        this.mBuildingCenterPosition = this.mCurrentSprite.GetCenterPosition();
        BoxCollider collider = this.gameObject.GetComponent<BoxCollider>();
        collider.size = new Vector3(this.mCurrentSprite.width * this.mCurrentBuildingInfo.ColliderScaleX,
                                    this.mCurrentSprite.height * this.mCurrentBuildingInfo.ColliderScaleY, 1);
        // The y sign is flipped from sprite space. Example: sprite center (100, 200) with collider
        // offsets (5, 10) gives a collider center of (105, -190).
        collider.center = new Vector3(this.mBuildingCenterPosition.x + this.mCurrentBuildingInfo.ColliderOffsetX,
                                      -this.mBuildingCenterPosition.y + this.mCurrentBuildingInfo.ColliderOffsetY, 1);

        // Puts the object at the world origin, so the collider center above, which is local to
        // this transform, lands at those coordinates.
        this.gameObject.transform.position = Vector3.zero;

        this.gridPosX = posX;
        this.gridPosY = posY;

        // Only fresh placements pick an initial state and reset their timers; loaded buildings
        // keep what was restored.
        if (savegame == false)
        {
            if ((int)GetBuildingInfo().buildingTypeID >= FirstPortTypeID && (int)GetBuildingInfo().buildingTypeID <= LastPortTypeID)
            {
                CurrentState = new StatePortNotActivated();
            }
            else
            {
                CurrentState = new StateWaiting();
            }

            InitTimers();
        }

        mRandomAnimTime = Random.Range(0, 30);

        if (info.buildingTypeID == BuildingTypeID.Temple)
        {
            // Temples get a gold icon whose text starts at "0".
            SetIconInfo("gold_add", "0", new Vector2(10, 10), new Vector3(0.22f, 0.22f, 0.22f), new Color(255, 255, 255));
        }

        SetBuildingUpgradeLevel();

        if (originalInfo.buildingTypeID == BuildingTypeID.Port_Deco)
        {
            mHandleInput = false;
            mShowIcon = false;
        }

        // Obstacles have no icon
        if (originalInfo.IsObstacle)
        {
            mShowIcon = false;
        }

        // Treasures have no icon and ignore input
        if ((int)originalInfo.buildingTypeID >= FirstTreasureTypeID && (int)originalInfo.buildingTypeID <= LastTreasureTypeID)
        {
            mHandleInput = false;
            mShowIcon = false;
        }

        // Pyramids have no icon
        if ((int)originalInfo.buildingTypeID >= FirstPyramidTypeID && (int)originalInfo.buildingTypeID <= LastPyramidTypeID)
        {
            mShowIcon = false;
        }

        // Houses start their collect timer from zero when placed fresh.
        if (savegame == false)
        {
            // Init Collect time.
            if ((int)originalInfo.buildingTypeID >= FirstHouseTypeID && (int)originalInfo.buildingTypeID <= LastHouseTypeID)
            {
                this.mCollectTimer.resetTime();
                this.mCollectTimer.startTime();
            }
        }

        // Config values are re-read on every call and replace the field defaults declared above.
        GlobalConfig scConfig = GlobalConfig.GetOrCreate();
        this.mTickTime = scConfig.GetFloatValue("TICK_TIME");
        this.mWorkerEatedStone = scConfig.GetIntValue("WORKER_EATED_STONE");
        this.mCamelEatedStone = scConfig.GetIntValue("CAMEL_EATED_STONE");
        this.mElephantEatedStone = scConfig.GetIntValue("ELEPHANT_EATED_STONE");
        this.mWorkerEatenGold = scConfig.GetIntValue("WORKER_EATEN_GOLD");
        this.mCamelEatenGold = scConfig.GetIntValue("CAMEL_EATEN_GOLD");
        this.mElephantEatenGold = scConfig.GetIntValue("ELEPHANT_EATEN_GOLD");

        this.mTransitionTimeEffect = scConfig.GetFloatValue("TRANSITION_TIME");

        this.mRentModifierMaxJoy = scConfig.GetIntValue("RENT_MODIFIER_MAX_JOY");
        this.mRentModifier = scConfig.GetFloatValue("RENT_MODIFIER");

        // Registers this building's scenario callbacks each time SetBuildingInfo runs.
        ScenarioManager.RegisterLock(OnScenarioLock);
        ScenarioManager.RegisterCommand(OnScenarioCommand);
        ScenarioManager.RegisterBeginEvent(OnScenarioEvent);
        ScenarioManager.RegisterEndEvent(OnScenarioEndEvent);
    }

    /// <summary>
    /// Debug helper that draws the box collider as a closed five-point line loop; the first corner
    /// is repeated as the last point. The loop is parented under the given object.
    /// </summary>
    public void DrawColliderBox(GameObject parent)
    {
        BoxCollider collider = this.gameObject.GetComponent<BoxCollider>();

        GameObject go = Instantiate(AssetLoader.Load<GameObject>("Debug/RoadRenderer")) as GameObject;
        go.name = "Collider Box / " + this.mCurrentSprite.Name;
        LineRenderer line = go.GetComponent<LineRenderer>();
        line.SetVertexCount(5);
        line.SetPosition(0, new Vector3(collider.center.x - collider.extents.x, collider.center.y - collider.extents.y,
                                        ColliderBoxZ));
        line.SetPosition(1, new Vector3(collider.center.x - collider.extents.x, collider.center.y + collider.extents.y,
                                        ColliderBoxZ));
        line.SetPosition(2, new Vector3(collider.center.x + collider.extents.x, collider.center.y + collider.extents.y,
                                        ColliderBoxZ));
        line.SetPosition(3, new Vector3(collider.center.x + collider.extents.x, collider.center.y - collider.extents.y,
                                        ColliderBoxZ));
        line.SetPosition(4, new Vector3(collider.center.x - collider.extents.x, collider.center.y - collider.extents.y,
                                        ColliderBoxZ));
        go.transform.parent = parent.transform;
    }

    #region Feature Port
    /// <summary>
    /// Ship tuning for the port feature follows.
    /// </summary>
    [SimpleAttribute]
    private bool shipStarted = false;

    /// <summary>
    /// Shared by all buildings; apart from this readonly offset, these statics can be changed at
    /// runtime by any code.
    /// </summary>
    public static readonly Vector2 mShipOffsetFromDock = new Vector2(410, 60);
    public static float TIME_SHIP_IS_STAYING_AT_DOCKS = 2;
    public static int WIDTH_FOR_SHIP_TO_TRAVEL = 315;
    public static float TIME_FOR_SHIP_TO_ARRIVE = 5;
    #endregion
}
