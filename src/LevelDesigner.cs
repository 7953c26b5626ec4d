/*
 * A Unity level editor that shows a side panel with seven editing modes, one per
 * ILevelDesignerState implementation, and passes each frame's Update and OnGUI calls to whichever
 * mode is active. Switching modes goes through ChangeState, which calls LeaveState on the old mode
 * and then EnterState on the new one. The Store methods collect placed items into lists shared
 * with those modes. Buttons in ShowMenu only raise flags, and Update consumes them. Saving turns
 * the stored data into a flat list of section and value Nodes that ConfigManager writes to a .txt
 * file, which can also be posted through a WWW form upload.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class LevelDesigner : MonoBehaviour, IDisposable
{
    #region Enum
    /// <summary>
    /// The SelectionGrid in ShowMenu casts to and from these values by index, so member order must
    /// match its label array order; Count has no button and no case in CheckInputForStateChange.
    /// </summary>
    public enum eLevelDesignerState
    {
        DecorationPlacement, //0
        Objectives,          //1
        StartingRessources,  //2
        BgAndTile,           //3  
        BuildingPlacement,   //4
        WaypointAndRoadsPlacement , //5
		
		DecoAnimPlacement , //6
		
        Count                //7
    }
    #endregion

    #region Interface
    /// <summary>
    /// Update is driven from LevelDesigner.Update and DrawGUI from OnGUI, both only while the state
    /// is current; EnterState and LeaveState are called by ChangeState around each switch.
    /// </summary>
    public interface ILevelDesignerState
    {
        void Update(LevelDesigner ui);
        void DrawGUI(LevelDesigner ui);
		
        void EnterState(LevelDesigner ui);

        void LeaveState(LevelDesigner ui);
    }
    #endregion

    #region Variables
    /// <summary>
    /// Virtual screen size used for every GUI rectangle; the panel spans from DockingPoint to this
    /// corner, e.g. 1360 - 1024 = 336 pixels wide.
    /// </summary>
    public Vector2 Resolution = new Vector2(1360, 768);

    public Vector2 DockingPoint = new Vector2(1024, 0);

    /// <summary>
    /// Stays null until Init or the first menu change; every call through it is null-checked.
    /// </summary>
    private LevelDesigner.ILevelDesignerState mCurrentState = null;
	/// <summary>
	/// Flipped between the two camera layouts by ToggleInGameGUI and passed to the in-game GUI
	/// objects.
	/// </summary>
	private AutoAdjustingCamera.CameraType mCamType = AutoAdjustingCamera.CameraType.iPadCamera;
    
	/// <summary>
	/// Both start equal, so CheckInputForStateChange creates no state until the selection changes.
	/// </summary>
	private eLevelDesignerState mSelectedState = LevelDesigner.eLevelDesignerState.BgAndTile;
    private eLevelDesignerState mPreviousState = LevelDesigner.eLevelDesignerState.BgAndTile;

    private ParamsObject mParams;

    /// <summary>
    /// While false, DisableRaycasting switches off RayCasterManager raycasting on every Update.
    /// </summary>
    bool mRaycastingDisabled = false;
    /// <summary>
    /// Set from GUI.Button results in ShowMenu, which are true only for the click event, and
    /// consumed in Update; the save methods reset their own flag.
    /// </summary>
    bool mSaveToFile = false;
	bool mSaveToWeb = false;
    bool mToggleGUI = false;
    bool mToggleGrid = false;

    /// <summary>
    /// Base name without extension; SaveLevelToFile appends ".txt".
    /// </summary>
    string mLocalFileName = string.Empty;
	/// <summary>
	/// Free text from the panel, sent as the upload's FILENAME field after "Level-".
	/// </summary>
	string mLevelNumber = string.Empty;
	
    /// <summary>
    /// Set by StoreBackgroundInfo; AddBackgroundToFile reads its position, so it must be stored
    /// before any save.
    /// </summary>
    public GameObject mBackground;

    /// <summary>
    /// Untyped lists: each save method casts elements to the type named in its foreach, so an
    /// element of another type throws InvalidCastException while saving.
    /// </summary>
    public ArrayList mRoadMarkersList = new ArrayList();
    public ArrayList mDecorList = new ArrayList();
    public ArrayList mBuildingsList = new ArrayList();
    public ArrayList mWaypointsList = new ArrayList();
    public ArrayList mConnectionsList = new ArrayList();
    /// <summary>
    /// Filled by StoreStartingResoucesInfo and written by AddStartingResToFile.
    /// </summary>
    public int mTime;
    public int mTimerSoundThreshold;
    public int mGold;
    public int mStones;
    public int mPriests;
    public int mBuilders;
    public int mJoy;

    public ArrayList mObjectiveList = new ArrayList();
    public ArrayList mDecorAnimList = new ArrayList();
    /// <summary>
    /// Maps the keys Mask, Ground, Road, Water and WaterMask to texture names; filled by
    /// StoreBackgroundInfo and read back by AddBackgroundToFile.
    /// </summary>
    public Hashtable mTextures = new Hashtable();

    /// <summary>
    /// Most recent upload request; ShowMenu polls isDone on it, and Dispose releases it.
    /// </summary>
    WWW uploadwww = null;
    #endregion

    #region Informations
    /// <summary>
    /// Reads the texture names bound to the background material's shader slots. Water entries are
    /// kept only when both water textures are present; otherwise both are set to empty strings, so
    /// the saved file gets empty values instead of nulls.
    /// </summary>
    public void StoreBackgroundInfo(GameObject bg)
    {
        mBackground = bg;
        mTextures["Mask"] = mBackground.renderer.material.GetTexture("_BlendTex").name;
        mTextures["Ground"] = mBackground.renderer.material.GetTexture("_MainTex").name;
        mTextures["Road"] = mBackground.renderer.material.GetTexture("_TileTex").name;

        if (mBackground.renderer.material.GetTexture("_WaterTex") != null
            && mBackground.renderer.material.GetTexture("_WaterBlendTex") != null)
        {
            mTextures["Water"] = mBackground.renderer.material.GetTexture("_WaterTex").name;
            mTextures["WaterMask"] = mBackground.renderer.material.GetTexture("_WaterBlendTex").name;
        }
        else
        {
            mTextures["Water"] = string.Empty;
            mTextures["WaterMask"] = string.Empty;
        }
    }

    /// <summary>
    /// The Store methods only append and never check for duplicates, so storing the same item twice
    /// writes it twice.
    /// </summary>
    public void StoreDecoInfo(Sprite sp)
    {
        mDecorList.Add(sp);
    }

    public void StoreDecoAnimInfo(DecorAnim da)
    {
        mDecorAnimList.Add(da);
    }

    public void StoreStartingResoucesInfo(int gold, int stones, int joy, int priest, int builders, int time , int timerSoundThreshold)
    {
        mGold = gold;
        mStones = stones;
        mBuilders = builders;
        mPriests = priest;
        mJoy = joy;
        mTime = time;
        mTimerSoundThreshold = timerSoundThreshold;
    }

    /// <summary>
    /// Wraps the location in an EditLocation and swaps it into RouteEngine in place of the
    /// original, so the route engine and mWaypointsList hold the same wrapper object.
    /// </summary>
    public void StoreWayPoints(RouteEngine.Location loc)
    {
        WPAndRoadState.EditLocation editor = new WPAndRoadState.EditLocation(loc);
        RouteEngine.Remove(loc);
        RouteEngine.Add(editor);
        mWaypointsList.Add(editor);
    }

    /// <summary>
    /// Same swap as StoreWayPoints: the RouteEngine connection is replaced by its EditConnection
    /// wrapper, which is also kept for saving.
    /// </summary>
    public void StoreConnections(RouteEngine.Connection cons)
    {
        WPAndRoadState.EditConnection conEditor = new WPAndRoadState.EditConnection(cons);
        RouteEngine.Remove(cons);
        RouteEngine.Add(conEditor);
        mConnectionsList.Add(conEditor);
    }

    public void StoreObjective(Objective obj)
    {
        mObjectiveList.Add(obj);
    }

    public void StoreBuildingInfo(Building b)
    {
        mBuildingsList.Add(b);
    }
    #endregion

    #region Methods
    /// <summary>
    /// Needs a GameObject named ParamObject carrying ParamsObject. Splitting on '.' keeps only the
    /// text before the first dot, e.g. "Level-3.txt" becomes "Level-3". The built-in check runs
    /// second, so it wins if both flags are set.
    /// </summary>
    void Start()
    {
        SelectList.SetStyles();
        mParams = GameObject.Find("ParamObject").GetComponent<ParamsObject>();
        if (mParams.mLoadLevelFromLocalFile)
        {
            mLocalFileName = mParams.mFilePath;
            string[] tmpStr = mLocalFileName.Split('.');
            mLocalFileName = tmpStr[0];
        }
        if (mParams.mLoadedFromBuiltInLevel)
        {
            mLocalFileName = "Level-" + mParams.mLevelToLoad;
			mLevelNumber = mParams.mLevelToLoad.ToString();
        }
    }

    /// <summary>
    /// Starts in the roads mode and syncs the menu selection to it.
    /// </summary>
    public void Init()
    {
        this.ChangeState(new WPAndRoadState());
        mSelectedState = eLevelDesignerState.WaypointAndRoadsPlacement;
    }

    void DisableRaycasting()
    {
        if (mRaycastingDisabled == false)
        {
            RayCasterManager.Instance().mRaycasting = false;
        }
    }

    void ShowMenu()
    {
        // Seven labels in four columns give two rows; the returned index is cast back to the enum,
        // which is why enum order matters.
        mSelectedState = (eLevelDesignerState)GUI.SelectionGrid(new Rect(DockingPoint.x, DockingPoint.y+5, Resolution.x - DockingPoint.x, 80),
            (int)mSelectedState, new string[] {"Deco" ,"Objectives" ,"Resources", "BGTile",
                                                                "Buildings", "Roads" , "Anim"}, 4);

        mSaveToFile = GUI.Button(new Rect(DockingPoint.x+20, Resolution.y - 60, 100, 20), "Save To File");
        mSaveToWeb = GUI.Button(new Rect(DockingPoint.x+20, Resolution.y - 30, 100, 20), "Save To Web");
        GUI.Label(new Rect(DockingPoint.x+140, Resolution.y-60, 80, 20), "Filename :") ;
        GUI.Label(new Rect(DockingPoint.x+140, Resolution.y-30, 80, 20), "Level # :") ;
        mLocalFileName = GUI.TextField(new Rect(DockingPoint.x+220, Resolution.y - 60, 100, 20) , mLocalFileName);
        mLevelNumber = GUI.TextField(new Rect(DockingPoint.x+220, Resolution.y-30, 100, 20), mLevelNumber);
		
		// The "T" marker appears once the last upload request has finished.
		if(uploadwww != null && uploadwww.isDone == true)
		{
			GUI.Label(new Rect(DockingPoint.x+325, Resolution.y-30, 20, 20), "T");
		}

        mToggleGUI = GUI.Button(new Rect(DockingPoint.x+20,Resolution.y-90, 130, 20), "Toggle InGame GUI");
        mToggleGrid = GUI.Button(new Rect(DockingPoint.x+160,Resolution.y-90,130, 20), "Toggle Grid");
    }

    /// <summary>
    /// The old state is left before the field changes, so it can clean up while still current;
    /// passing null leaves the current state and ends with none active.
    /// </summary>
    public void ChangeState(LevelDesigner.ILevelDesignerState newState)
    {
        if (mCurrentState != null)
            mCurrentState.LeaveState(this);        

        mCurrentState = newState;

        if (mCurrentState != null)
            mCurrentState.EnterState(this);
    }

    /// <summary>
    /// Order per frame: state logic, then a mode switch requested by the menu, then the save and
    /// toggle actions from button flags. Ctrl+Alt+Q loads the LevelEditorLoader scene.
    /// </summary>
    void Update()
    {
        DisableRaycasting();

        if (mCurrentState != null)
            mCurrentState.Update(this);

        CheckInputForStateChange();

        if (mSaveToFile == true)
            SaveLevelToFile(mLocalFileName);

        if (mSaveToWeb == true)
            SaveToWeb();

        if (mToggleGUI == true)
            ToggleInGameGUI();

        if (mToggleGrid == true)
            ToggleGrid();

		if(Input.GetKeyDown(KeyCode.Q) && Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftAlt))
		{
			Application.LoadLevel("LevelEditorLoader");
		}
    }

    /// <summary>
    /// Alternates the camera layout and repositions both in-game GUIs; needs objects named
    /// BottomMenuGUI and ResourceGUI in the scene.
    /// </summary>
    private void ToggleInGameGUI()
    {
        if (mCamType == AutoAdjustingCamera.CameraType.iPadCamera)
        {
            mCamType = AutoAdjustingCamera.CameraType.iPhoneCamera;
        }
        else
        {
            mCamType = AutoAdjustingCamera.CameraType.iPadCamera;
        }
        GameObject.Find("BottomMenuGUI").GetComponent<BottomMenuGUI>().PositionGUI(mCamType);
        GameObject.Find("ResourceGUI").GetComponent<ResourceGUI>().PositionGUI(mCamType);
    }

    private static void ToggleGrid()
    {
        Grid.Instance().ToggleGrid();
    }

    /// <summary>
    /// A fresh state object is built on each switch, so no state is reused. Reselecting the current
    /// mode does nothing because the selection equals mPreviousState.
    /// </summary>
    void CheckInputForStateChange()
    {
        if (mSelectedState != mPreviousState)
        {
            switch (mSelectedState)
            {
                case LevelDesigner.eLevelDesignerState.BgAndTile:
                    ChangeState(new BgAndTileState());
                    break;
                case LevelDesigner.eLevelDesignerState.BuildingPlacement:
                    ChangeState(new BuildingPlacementState());
                    break;
                case LevelDesigner.eLevelDesignerState.DecorationPlacement:
                    ChangeState(new DecorationPlacementState());
                    break;
                case LevelDesigner.eLevelDesignerState.Objectives:
                    ChangeState(new ObjectivesState());
                    break;
                case LevelDesigner.eLevelDesignerState.StartingRessources:
                    ChangeState(new StartingResourcesState());
                    break;
                case LevelDesigner.eLevelDesignerState.WaypointAndRoadsPlacement:
                    ChangeState(new WPAndRoadState());
                    break;
				case LevelDesigner.eLevelDesignerState.DecoAnimPlacement:
                    ChangeState(new DecoAnimPlacementState());
                    break;

            }
        }
        mPreviousState = mSelectedState;
    }

    /// <summary>
    /// Draws the panel background first, then the state's own GUI, then the menu on top.
    /// </summary>
    void OnGUI()
    {
        GUI.Box(new Rect(DockingPoint.x, DockingPoint.y, Resolution.x - DockingPoint.x, Resolution.y - DockingPoint.y), string.Empty);
        GUI.Box(new Rect(DockingPoint.x, DockingPoint.y, Resolution.x - DockingPoint.x, Resolution.y - DockingPoint.y), string.Empty);
        if (mCurrentState != null)
            mCurrentState.DrawGUI(this);

        ShowMenu();
    }

    #region Save
    /// <summary>
    /// The file is one LEVEL section wrapping, in order: starting resources, objectives,
    /// background, buildings, decors, waypoints, connections and animated decors. Each sub-section
    /// pairs a Section node with a Section_end node of the same name.
    /// </summary>
    void SaveLevelToFile(string filename)
    {
        IList<Node> datatoSave = new List<Node>();
        datatoSave.Add(new Node { name = "LEVEL", type = NodeType.Section });

        AddStartingResToFile(datatoSave);
        AddObjectivesToFile(datatoSave);
        AddBackgroundToFile(datatoSave);
        AddBuildingsToFile(datatoSave);
        AddDecorsToFile(datatoSave);
        AddWaypointsToFile(datatoSave);
        AddConnectionsToFile(datatoSave);
		AddAnimDecor(datatoSave);
       
		datatoSave.Add(new Node {type = NodeType.Section_end , name = "LEVEL" });
		
        ConfigManager.saveConfig(datatoSave, filename + ".txt");
        mSaveToFile = false;
    }

    /// <summary>
    /// Writes a temporary file, uploadFile reads its whole text into the form, and then the file is
    /// deleted. The request continues asynchronously in uploadwww without the file.
    /// </summary>
    void SaveToWeb()
    {
        string tmpfilename = "uploadingthisleveltoweb1562512";
        SaveLevelToFile(tmpfilename);
        uploadFile("http://dev.levels.example/pyramid/upload.php", tmpfilename, mLevelNumber);
		File.Delete(tmpfilename + ".txt");
        mSaveToWeb = false;
    }

    /// <summary>
    /// Each value is written as its default integer string, e.g. 250 gold becomes "250".
    /// </summary>
    void AddStartingResToFile(IList<Node> datatoSave)
    {
        datatoSave.Add(new Node { name = "StartingResources", type = NodeType.Section });
        datatoSave.Add(new Node { type = NodeType.Value, value = mGold.ToString() , name = "Gold" });
        datatoSave.Add(new Node { name = "Stones" , type = NodeType.Value , value = mStones.ToString() });
        datatoSave.Add(new Node { name = "Joy" , type = NodeType.Value , value = mJoy.ToString()});
        datatoSave.Add(new Node { name = "Builders" , type = NodeType.Value , value = mBuilders.ToString() });
        datatoSave.Add(new Node { name = "Priests" , type = NodeType.Value , value = mPriests.ToString() });
        datatoSave.Add(new Node { name = "LevelTimeInSecond" , type = NodeType.Value , value = mTime.ToString() });
        datatoSave.Add(new Node { name = "TimerSoundThreshold" , type = NodeType.Value , value = mTimerSoundThreshold.ToString() });
        datatoSave.Add(new Node { name = "StartingResources", type = NodeType.Section_end });
    }

    /// <summary>
    /// One OBJECTIVE section per stored objective, in list order; the special building count is
    /// written under the REQUIRED_PYRAMID key.
    /// </summary>
    void AddObjectivesToFile(IList<Node> datatoSave)
    {
        foreach (Objective obj in mObjectiveList)
        {
            datatoSave.Add(new Node(NodeType.Section, "OBJECTIVE"));
            datatoSave.Add(new Node(NodeType.Value, "DESCRIPTION", obj.Description));

            datatoSave.Add(new Node(NodeType.Value, "REQUIRED_GOLD", obj.RequiredGold.ToString()));
            datatoSave.Add(new Node(NodeType.Value, "REQUIRED_STONE", obj.RequiredStone.ToString()));
            datatoSave.Add(new Node(NodeType.Value, "REQUIRED_JOY", obj.RequiredJoy.ToString()));
            datatoSave.Add(new Node(NodeType.Value, "REQUIRED_BUILDER", obj.RequiredBuilder.ToString()));
            datatoSave.Add(new Node(NodeType.Value, "REQUIRED_PRIEST", obj.RequiredPriest.ToString()));

            datatoSave.Add(new Node(NodeType.Value, "REQUIRED_HOUSE_LEVEL_1_0", obj.RequiredHouseLevel1_0.ToString()));
            datatoSave.Add(new Node(NodeType.Value, "REQUIRED_HOUSE_LEVEL_1_1", obj.RequiredHouseLevel1_1.ToString()));
            datatoSave.Add(new Node(NodeType.Value, "REQUIRED_HOUSE_LEVEL_1_2", obj.RequiredHouseLevel1_2.ToString()));
            datatoSave.Add(new Node(NodeType.Value, "REQUIRED_HOUSE_LEVEL_1_3", obj.RequiredHouseLevel1_3.ToString()));

            datatoSave.Add(new Node(NodeType.Value, "REQUIRED_HOUSE_LEVEL_2_0", obj.RequiredHouseLevel2_0.ToString()));
            datatoSave.Add(new Node(NodeType.Value, "REQUIRED_HOUSE_LEVEL_2_1", obj.RequiredHouseLevel2_1.ToString()));
            datatoSave.Add(new Node(NodeType.Value, "REQUIRED_HOUSE_LEVEL_2_2", obj.RequiredHouseLevel2_2.ToString()));
            datatoSave.Add(new Node(NodeType.Value, "REQUIRED_HOUSE_LEVEL_2_3", obj.RequiredHouseLevel2_3.ToString()));

            datatoSave.Add(new Node(NodeType.Value, "REQUIRED_HOUSE_LEVEL_3_0", obj.RequiredHouseLevel3_0.ToString()));
            datatoSave.Add(new Node(NodeType.Value, "REQUIRED_HOUSE_LEVEL_3_1", obj.RequiredHouseLevel3_1.ToString()));
            datatoSave.Add(new Node(NodeType.Value, "REQUIRED_HOUSE_LEVEL_3_2", obj.RequiredHouseLevel3_2.ToString()));
            datatoSave.Add(new Node(NodeType.Value, "REQUIRED_HOUSE_LEVEL_3_3", obj.RequiredHouseLevel3_3.ToString()));

            
            datatoSave.Add(new Node(NodeType.Value, "REQUIRED_PYRAMID", obj.RequiredSpecialBuilding.ToString()));
            datatoSave.Add(new Node(NodeType.Value, "REQUIRED_QUARRY", obj.RequiredQuarry.ToString()));
            datatoSave.Add(new Node(NodeType.Value, "REQUIRED_MARKET", obj.RequiredMarket.ToString()));
            datatoSave.Add(new Node(NodeType.Value, "REQUIRED_TEMPLE", obj.RequiredTemple.ToString()));
            datatoSave.Add(new Node(NodeType.Value, "REQUIRED_PORT", obj.RequiredPort.ToString()));
            
            datatoSave.Add(new Node(NodeType.Value, "REQUIRED_FOUNTAIN", obj.RequiredFountain.ToString()));
            datatoSave.Add(new Node(NodeType.Value, "REQUIRED_INCENSE_OFFERING", obj.RequiredIncense_Offering.ToString()));
            datatoSave.Add(new Node(NodeType.Value, "REQUIRED_OBELISK", obj.RequiredObelisk.ToString()));
            datatoSave.Add(new Node(NodeType.Value, "REQUIRED_RA_EYE", obj.RequiredRa_Eye.ToString()));
            datatoSave.Add(new Node(NodeType.Value, "REQUIRED_STATUE", obj.RequiredStatue.ToString()));
            datatoSave.Add(new Node(NodeType.Value, "REQUIRED_TREE", obj.RequiredTree.ToString()));

            datatoSave.Add(new Node(NodeType.Section_end , "OBJECTIVE"));
        }
    }

    /// <summary>
    /// Texture values come through "as string", so a key that was never stored yields null.
    /// Positions use the invariant culture so 1.5 is written as "1.5" whatever the machine's
    /// locale.
    /// </summary>
    void AddBackgroundToFile(IList<Node> datatoSave)
    {
        datatoSave.Add(new Node(NodeType.Section, "BACKGROUND"));
        datatoSave.Add(new Node(NodeType.Value, "Road", (mTextures["Road"] as string)));
        datatoSave.Add(new Node(NodeType.Value, "Mask", (mTextures["Mask"] as string)));
        datatoSave.Add(new Node(NodeType.Value, "Ground", mTextures["Ground"] as string));
        datatoSave.Add(new Node(NodeType.Value, "Water", mTextures["Water"] as string));
        datatoSave.Add(new Node(NodeType.Value, "WaterMask", mTextures["WaterMask"] as string));
        datatoSave.Add(new Node(NodeType.Value, "PosX", mBackground.transform.position.x.ToString(CultureInfo.InvariantCulture)));
        datatoSave.Add(new Node(NodeType.Value, "PosY", mBackground.transform.position.y.ToString(CultureInfo.InvariantCulture)));
        datatoSave.Add(new Node(NodeType.Value, "PosZ", mBackground.transform.position.z.ToString(CultureInfo.InvariantCulture)));
        datatoSave.Add(new Node(NodeType.Section_end, "BACKGROUND"));
    }

    /// <summary>
    /// Positions are the building's grid coordinates, and PosZ is always written as "0".
    /// </summary>
    void AddBuildingsToFile(IList<Node> datatoSave)
    {
        foreach (Building b in mBuildingsList)
        {
            datatoSave.Add(new Node(NodeType.Section, "Building"));
            datatoSave.Add(new Node(NodeType.Value, "BuildingType", b.GetBuildingInfo().buildingType));
            datatoSave.Add(new Node(NodeType.Value, "PosX", b.gridPosX.ToString()));
            datatoSave.Add(new Node(NodeType.Value, "PosY", b.gridPosY.ToString()));
            datatoSave.Add(new Node(NodeType.Value, "PosZ", "0"));
            datatoSave.Add(new Node(NodeType.Section_end, "Building"));
        }
    }

    /// <summary>
    /// The int cast truncates toward zero, so a sprite at (12.7, -3.4) is saved as 12 and -3.
    /// </summary>
    void AddDecorsToFile(IList<Node> datatoSave)
    {
        foreach (Sprite sp in mDecorList)
        {
            datatoSave.Add(new Node(NodeType.Section, "DECORS"));
            datatoSave.Add(new Node(NodeType.Value, "Sprite", sp.Name));
            datatoSave.Add(new Node(NodeType.Value, "PosX", ((int)sp.GetPosition().x).ToString()));
            datatoSave.Add(new Node(NodeType.Value, "PosY", ((int)sp.GetPosition().y).ToString()));
            datatoSave.Add(new Node(NodeType.Value, "Layer", sp.drawLayer.ToString()));
            datatoSave.Add(new Node(NodeType.Section_end, "DECORS"));
        }
    }

    /// <summary>
    /// ID is the identifier that CONNECTION sections use to refer back to this waypoint.
    /// </summary>
    void AddWaypointsToFile(IList<Node> datatoSave)
    {
        foreach (RouteEngine.Location loc in mWaypointsList)
        {
            datatoSave.Add(new Node(NodeType.Section, "WAYPOINT"));
            datatoSave.Add(new Node(NodeType.Value, "ID", loc.Identifier));
            datatoSave.Add(new Node(NodeType.Value, "PosX", loc.GridPosX.ToString()));
            datatoSave.Add(new Node(NodeType.Value, "PosY", loc.GridPosY.ToString()));
            datatoSave.Add(new Node(NodeType.Section_end, "WAYPOINT"));
        }
    }
	
	/// <summary>
	/// Descriptive values come from GetAnimInfo, while the position comes from the decor's sprite,
	/// truncated to int like the destination. Loop is written as TRUE or FALSE, and Speed uses the
	/// invariant culture.
	/// </summary>
	void AddAnimDecor(IList<Node> datatoSave)
    {
        foreach (DecorAnim da in mDecorAnimList)
        {
			DecorAnimInfo info = da.GetAnimInfo();
            datatoSave.Add(new Node(NodeType.Section, "DECORS_ANIM"));
            datatoSave.Add(new Node(NodeType.Value, "Sprite", info.spriteName));
			datatoSave.Add(new Node(NodeType.Value, "Anim", info.animName));
			datatoSave.Add(new Node(NodeType.Value, "ActionSound", info.actionSoundName));
			datatoSave.Add(new Node(NodeType.Value, "LoopSound", info.loopSoundName));
			datatoSave.Add(new Node(NodeType.Value, "RandomSound", info.randomSoundName));
			datatoSave.Add(new Node(NodeType.Value, "RandomSoundMinFrequency", info.randomSoundMinFrequency.ToString()));
			datatoSave.Add(new Node(NodeType.Value, "RandomSoundMaxFrequency", info.randomSoundMaxFrequency.ToString()));
			
			datatoSave.Add(new Node(NodeType.Value, "PosX", ((int)da.GetSprite().GetPosition().x).ToString()));
            datatoSave.Add(new Node(NodeType.Value, "PosY", ((int)da.GetSprite().GetPosition().y).ToString()));
			
			datatoSave.Add(new Node(NodeType.Value, "DestX", ((int)info.destination.x).ToString()));
            datatoSave.Add(new Node(NodeType.Value, "DestY", ((int)info.destination.y).ToString()));
			datatoSave.Add(new Node(NodeType.Value, "Speed", info.speedVariation.ToString(CultureInfo.InvariantCulture)));
			datatoSave.Add(new Node(NodeType.Value, "Layer", info.layer.ToString()));
			
			string boolToString = info.loop ? "TRUE" : "FALSE";		
			datatoSave.Add(new Node(NodeType.Value, "Loop", boolToString));				
			datatoSave.Add(new Node(NodeType.Value, "MinFrequency", info.minFrequency.ToString()));
			datatoSave.Add(new Node(NodeType.Value, "MaxFrequency", info.maxFrequency.ToString()));
			
            datatoSave.Add(new Node(NodeType.Section_end, "DECORS_ANIM"));
        }
    }
	

    /// <summary>
    /// Endpoints are stored only by Identifier, so they must match the ID values written for
    /// waypoints.
    /// </summary>
    void AddConnectionsToFile(IList<Node> datatoSave)
    {
        foreach (RouteEngine.Connection conn in mConnectionsList)
        {
            datatoSave.Add(new Node(NodeType.Section, "CONNECTION"));
            datatoSave.Add(new Node(NodeType.Value, "LOCATION_1", conn.A.Identifier));
            datatoSave.Add(new Node(NodeType.Value, "LOCATION_2", conn.B.Identifier));
            datatoSave.Add(new Node(NodeType.Section_end, "CONNECTION"));
        }
    }    

    /// <summary>
    /// Posts two form fields: FILENAME, e.g. "Level-7" for level number "7", and text, holding the
    /// whole saved file. The WWW request starts on construction and is kept in uploadwww so the
    /// menu can show when it is done.
    /// </summary>
    void uploadFile(string HTTPAddress , string filename , string levelnumber)
    {
		WWWForm fileUpForm = new WWWForm();
		fileUpForm.AddField("FILENAME","Level-" + levelnumber.ToString());
		StreamReader sr = new StreamReader(filename + ".txt");
		
		fileUpForm.AddField("text", sr.ReadToEnd());
		uploadwww = new WWW(HTTPAddress, fileUpForm);

        sr.Close();

		Debug.Log("Saving to : "+uploadwww.url);
    }
    #endregion

	#region memory managment
	/// <summary>
	/// Runs only when Dispose was not called; with false it releases nothing.
	/// </summary>
	~LevelDesigner()
	{
		Dispose(false);
	}
	
	/// <summary>
	/// Releases the upload request and skips the finalizer.
	/// </summary>
	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
	
	/// <summary>
	/// Managed cleanup happens only on the explicit path; nulling uploadwww also clears the done
	/// marker in ShowMenu.
	/// </summary>
	private void Dispose(bool disposing)
	{
		if (disposing)
		{
			if(uploadwww != null)
			{
				uploadwww.Dispose();
				uploadwww = null;
			}
		}
	}
	#endregion
    #endregion
}
