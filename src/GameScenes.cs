using UnityEngine;

/// <summary>
/// Builds the scenes and prefabs: the objects the code looks up by name, with their components and
/// the inspector values the code reads but never sets. Scene "X" is built by Scene_X, prefab "A/B"
/// by Prefab_A_B. Screen positions are 1024x768 with y down; the world y of an object is minus its
/// screen y, so the cameras that show the screen are centred on (512, -384).
/// </summary>
public class GameScenes
{
	/// <summary>
	/// The build order; the first one is loaded at start.
	/// </summary>
	public static readonly string[] SceneNames =
	{
		"Init", "Menu", "EpisodeInit", "WorldMap", "LoadingScreen", "LevelLoader", "MetaGoal", "Cinematic",
		"TrophyRoom", "Survey", "LevelEditorLoader", "DefaultTextures"
	};

	/// <summary>
	/// Layer of the loading texts, as LoadingScreen and EpisodeInitState hard-code it.
	/// </summary>
	private const int LoadingTextLayer = 11;

	#region Scenes

	/// <summary>
	/// AppInit wakes first, so the save, the texts and the sound are ready for the objects after
	/// it.
	/// </summary>
	public void Scene_Init()
	{
		new GameObject("AppInit").AddComponent<AppInit>();
		new GameObject("PermanentObject").AddComponent<PermanentObject>();
		new GameObject("GlobalConfig").AddComponent<GlobalConfig>();
		new GameObject("DLCConfig").AddComponent<DLCConfig>();

		CreateCamera("AutoAdjustingCamera");
		CreateScreenQuad("BackgroundSplashScreenLORVOZA");
		CreateScreenQuad("BackgroundSplashScreenWS");

		new GameObject("LoadLevelAtEndOfFrame").AddComponent<LoadLevelAtEndOfFrame>().levelToLoad = "Menu";
	}

	public void Scene_Menu()
	{
		CreateCamera("AutoAdjustingCamera");
		new GameObject("RayCasterUpdater").AddComponent<RayCasterUpdater>();

		// FullScreenHandler sizes this overlay and saves the full-screen choice made in Settings.
		GameObject fullScreen = new GameObject("FullScreenHandler");
		fullScreen.AddComponent<GUITexture>().pixelInset = new Rect(-512, -384, 1024, 768);
		fullScreen.AddComponent<FullScreenHandler>();

		new GameObject("MenuManager").AddComponent<MenuManager>();
	}

	public void Scene_EpisodeInit()
	{
		CreateCamera("AutoAdjustingCamera");
		new GameObject("EpisodeInitState").AddComponent<EpisodeInitState>();
	}

	/// <summary>
	/// The scrolling map camera is made first: radio buttons test the pointer through the first
	/// camera. The fixed camera shows only the WorldmapMenu layer, the map camera everything else.
	/// Buttons named for the tablet camera are the ones WorldMapGUI looks up.
	/// </summary>
	public void Scene_WorldMap()
	{
		int menuLayer = LayerMask.NameToLayer("WorldmapMenu");
		CreateCamera("AutoAdjustingCamera_menu").cullingMask = ~(1 << menuLayer);
		CreateCamera("AutoAdjustingCamera").cullingMask = 1 << menuLayer;

		// The group passes a selection to every level button and to the Play button, so they are
		// all its children. WorldMapGUI finds it in Awake, so it comes first.
		GameObject buttons = new GameObject("RadioButtonsAndFriends");
		buttons.AddComponent<RadioButtonGroup>();
		GameObject play = CreateButton("PlayiPad", new Vector2(830, 690), "PLAY");
		play.AddComponent<PlayLevelButton>();
		play.transform.parent = buttons.transform;
		GameObject myCity = CreateButton("MyCityiPad", new Vector2(180, 690), "WORLD_MAP_MY_CITY");
		myCity.AddComponent<WorldMapMyCityButton>();
		myCity.transform.parent = buttons.transform;
		// Only enabled and disabled by the code; nothing in it handles its click, so it stays hidden.
		GameObject goToLevel = CreateButton("GoToLevelButtoniPad", new Vector2(830, 610), "WORLD_MAP_LEVEL_ID");
		goToLevel.GetComponent<Button>().ButtonIsVisible = false;
		goToLevel.transform.parent = buttons.transform;

		GameObject back = CreateButton("BackButton", new Vector2(20, 690), "RETURN_TO_MENU");
		back.AddComponent<WorldMapBackButton>();
		back.layer = menuLayer;
		GameObject trophyRoom = CreateButton("TrophyRoomButton", new Vector2(340, 690), "TROPHY_ROOM");
		trophyRoom.AddComponent<GoToScreenButton>().ScreenName = "TrophyRoom";
		trophyRoom.layer = menuLayer;
		// RayCasterManager casts through the scrolling map camera, which hits these fixed buttons
		// only while the map is at its left edge, so they cast through the fixed camera themselves.
		foreach (GameObject hudButton in new GameObject[] { play, myCity, back, trophyRoom })
			hudButton.GetComponent<Button>().DoesItsOwnRaycasting = true;

		new GameObject("TutorialAnimation").AddComponent<TutorialAnimation>();
		CreateScenarioDisplay();
		new GameObject("RayCasterUpdater").AddComponent<RayCasterUpdater>();
		new GameObject("WorldMapGui").AddComponent<WorldMapGUI>();
	}

	/// <summary>
	/// LoadingScreen loads the next scene into this one; its camera goes once that is done.
	/// </summary>
	public void Scene_LoadingScreen()
	{
		CreateCamera("Loading-AutoAdjustingCamera");

		GameObject timer = new GameObject("LoadingTimer");
		timer.AddComponent<LoadingScreenWaitableObject>();
		timer.AddComponent<LoadingTimer>();

		new GameObject("LoadingScreen").AddComponent<LoadingScreen>();
	}

	/// <summary>
	/// Loaded beside the loading screen to hold the default textures; with no art here it is empty.
	/// </summary>
	public void Scene_DefaultTextures()
	{
	}

	/// <summary>
	/// The game scene. Its clicks are driven by ServiceManager, so there is no RayCasterUpdater. The
	/// level is built in LevelLoader.Start, so its object comes last and starts after the others.
	/// </summary>
	public void Scene_LevelLoader()
	{
		CreateCamera("AutoAdjustingCamera");

		new GameObject("BuildingContainer");
		new GameObject("CharacterContainer");
		new GameObject("ColliderGroup");

		new GameObject("BackgroundLevel").AddComponent<MeshRenderer>();
		new GameObject("BackgroundBaker").AddComponent<BackgroundBaker>();

		// A click on the ground alone closes the building menu; a building hit with it counts two
		// hits.
		GameObject ground = new GameObject("Ground");
		ground.transform.position = new Vector3(512, -384, 0);
		ground.AddComponent<BoxCollider>().size = new Vector3(1024, 768, 1);
		ground.AddComponent<UnselectBuilding>();

		new GameObject("ResourceGUI").AddComponent<ResourceGUI>();
		new GameObject("BottomMenuGUI").AddComponent<BottomMenuGUI>();
		new GameObject("TutorialAnimation").AddComponent<TutorialAnimation>();
		CreateScenarioDisplay();
		new GameObject("SceneSerializer").AddComponent<SceneSerializer>();
		new GameObject("AchievementManager").AddComponent<AchievementManager>();
		new GameObject("BGMPlayer").AddComponent<BGMPlayer>();
		new GameObject("GarbageCollectManager").AddComponent<GarbageCollectManager>();

		// BuildingsInfoLoader sends BuildingsInfoLoaderCompleted to its own object from Awake, and
		// LevelLoader sends OnConfigLoaded to ServiceManager the same way, so the receivers share it.
		GameObject levelLoader = new GameObject("LevelLoader");
		levelLoader.AddComponent<LevelLoader>();
		levelLoader.AddComponent<BuildingsInfoLoader>();
		levelLoader.AddComponent<ServiceManager>();
	}

	public void Scene_MetaGoal()
	{
		CreateCamera("AutoAdjustingCamera");
		new GameObject("RayCasterUpdater").AddComponent<RayCasterUpdater>();

		// The dust is switched on when the unlock animation starts.
		new GameObject("FairyDust").AddComponent<ParticleEmitter>().emit = false;
		new GameObject("MetaGoalUnlockAnimation").AddComponent<MetaGoalAnimation>();

		new GameObject("MetaGoalGUI").AddComponent<MetaGoalGUI>();
	}

	/// <summary>
	/// The subtitle camera sees only the Default layer, where the subtitles and the fade mask are;
	/// the cinematic cameras see neither those nor the loading texts left on layer 11. CinematicLoader
	/// moves the two orthographic cameras to the cinematic's camera points and cuts between them.
	/// </summary>
	public void Scene_Cinematic()
	{
		GameObject subtitleCamera = new GameObject("SubtitleCamera");
		subtitleCamera.transform.position = new Vector3(512, -384, -1000);
		Camera camera = subtitleCamera.AddComponent<Camera>();
		camera.orthographicSize = 384;
		camera.cullingMask = 1;

		int cinematicMask = ~(1 | 1 << LoadingTextLayer);
		CreateCamera("AutoAdjustingCamera").cullingMask = cinematicMask;
		CreateCamera("AutoAdjustingCameraOrtho").cullingMask = cinematicMask;
		camera = CreateCamera("AutoAdjustingCameraOrtho_2");
		camera.cullingMask = cinematicMask;
		// CinematicLoader switches the two orthographic cameras at each camera cut.
		camera.enabled = false;

		GameObject subtitlesBackground = CreateScreenQuad("SubtitlesBackground");
		subtitlesBackground.transform.position = new Vector3(512, -700, -400);
		subtitlesBackground.transform.localScale = new Vector3(1024, 100, 1);
		// The subtitle files give locale ids.
		CreateLabel("Subtitles", new Vector3(512, -690, -450), "Prefabs/MultiLineParagraphCenter", true, 0, Color.white);

		// A click anywhere on the mask, seen through the subtitle camera, skips the cinematic.
		GameObject fadeMask = CreateScreenQuad("FadeMask");
		fadeMask.transform.position = new Vector3(512, -384, -500);
		fadeMask.AddComponent<BoxCollider>();

		new GameObject("CinematicLoader").AddComponent<CinematicLoader>();
	}

	/// <summary>
	/// The room's collider takes the clicks beside the pieces, which clear the selection. TrophyRoomHud
	/// frees the Facebook buttons in its Start, so they are made before it and start first.
	/// </summary>
	public void Scene_TrophyRoom()
	{
		CreateCamera("AutoAdjustingCamera");
		new GameObject("RayCasterUpdater").AddComponent<RayCasterUpdater>();

		GameObject room = new GameObject("TropheeRoom");
		room.transform.position = new Vector3(512, -384, 0);
		room.AddComponent<BoxCollider>().size = new Vector3(1024, 768, 1);
		Material pieceMaterial = LoadMaterial("Materials/tablet_map");
		// Four pieces a row, five rows, between the top and bottom bands of the HUD; the middle of
		// the room stays free. Their Trophy, and the TrophyRotator of a new unlock, are added in code
		// (TrophyRotator requires a Trophy, so one here would make a second).
		for (int i = 1; i <= 20; i++)
		{
			GameObject piece = new GameObject("piece" + string.Format("{0:00}", i));
			piece.transform.parent = room.transform;
			piece.transform.position = new Vector3(212 + ((i - 1) % 4) * 200, -150 - ((i - 1) / 4) * 90, -10);
			piece.transform.localScale = new Vector3(80, 80, 1);
			piece.AddComponent<MeshRenderer>().sharedMaterial = pieceMaterial;
			piece.AddComponent<BoxCollider>();
		}

		GameObject back = CreateButton("BackToMenuButton", new Vector2(20, 700), "RETURN_TO_MENU");
		back.AddComponent<GoToMenuButton>().ScreenName = "Main";
		CreateButton("PostOnFacebookiPhone", new Vector2(830, 700), "FACEBOOK_POST_TITLE").AddComponent<FacebookShareButton>();
		CreateButton("PostOnFacebookiPad", new Vector2(830, 700), "FACEBOOK_POST_TITLE").AddComponent<FacebookShareButton>();

		GameObject title = new GameObject("TitleLabel");
		title.transform.position = new Vector3(512, -40, -630);
		CreateLabel("BottomTextTitle", new Vector3(512, -625, -630), "Prefabs/ButtonText", false, 0, GUIConstant.RED_GOLD_TIME);
		CreateLabel("BottomText", new Vector3(512, -665, -630), "Prefabs/MultiLineParagraphCenter", false, 700, GUIConstant.BROWN);

		new GameObject("TrophyRoomHud").AddComponent<TrophyRoomHud>();
		new GameObject("TrophyRoomManager").AddComponent<TrophyRoomManager>();
	}

	/// <summary>
	/// Any click on the screen quits; the watchdog removes itself outside the review build.
	/// </summary>
	public void Scene_Survey()
	{
		CreateCamera("AutoAdjustingCamera");
		new GameObject("RayCasterUpdater").AddComponent<RayCasterUpdater>();

		GameObject survey = new GameObject("SurveyClick");
		survey.transform.position = new Vector3(512, -384, 0);
		survey.AddComponent<BoxCollider>().size = new Vector3(1024, 768, 1);
		survey.AddComponent<SurveyClick>();

		new GameObject("SurveyWatchDog").AddComponent<SurveyWatchDog>();
	}

	/// <summary>
	/// LevelDesignerMenu puts LevelDesigner on the "LevelDesigner" object and loads the game scene,
	/// so that object, the camera and the sprite updater outlive the load.
	/// </summary>
	public void Scene_LevelEditorLoader()
	{
		GameObject editorCamera = new GameObject("LevelDesignerCamera");
		editorCamera.transform.position = new Vector3(512, -384, -1000);
		editorCamera.AddComponent<Camera>().orthographicSize = 384;
		editorCamera.AddComponent<LevelDesignerCamera>();

		new GameObject("ParamObject").AddComponent<ParamsObject>();
		new GameObject("LevelDesigner").AddComponent<DontDestroyOnLoadBehavior>();
		new GameObject("SpriteUpdater").AddComponent<SpriteUpdater>();
		new GameObject("LevelDesignerMenu").AddComponent<LevelDesignerMenu>();
	}

	#endregion

	#region Prefabs

	/// <summary>
	/// Every caller initialises the button with its own images and label.
	/// </summary>
	public GameObject Prefab_GUI_Button()
	{
		GameObject button = new GameObject("Button");
		button.AddComponent<Button>();
		return button;
	}

	public GameObject Prefab_GUI_ProgressBar()
	{
		GameObject progressBar = new GameObject("ProgressBar");
		progressBar.AddComponent<ProgressBar>();
		return progressBar;
	}

	public GameObject Prefab_GUI_SplitProgressBar()
	{
		GameObject progressBar = new GameObject("SplitProgressBar");
		progressBar.AddComponent<SplitProgressBar>();
		return progressBar;
	}

	public GameObject Prefab_GUI_ResourcePopup()
	{
		GameObject popup = new GameObject("ResourcePopup");
		popup.AddComponent<ResourcePopup>();
		return popup;
	}

	public GameObject Prefab_GUI_TextPopup()
	{
		GameObject popup = new GameObject("TextPopup");
		popup.AddComponent<TextPopup>();
		return popup;
	}

	public GameObject Prefab_GUI_TextLithosBlack()
	{
		return CreateText("TextLithosBlack");
	}

	public GameObject Prefab_GUI_TextLithosBlackCentered()
	{
		return CreateText("TextLithosBlackCentered");
	}

	public GameObject Prefab_Prefabs_ButtonText()
	{
		return CreateText("ButtonText");
	}

	public GameObject Prefab_Prefabs_MultiLineParagraph()
	{
		return CreateText("MultiLineParagraph");
	}

	public GameObject Prefab_Prefabs_MultiLineParagraphCenter()
	{
		return CreateText("MultiLineParagraphCenter");
	}

	/// <summary>
	/// Building sizes and places the collider itself from its sprite.
	/// </summary>
	public GameObject Prefab_Prefabs_Building()
	{
		GameObject building = new GameObject("Building");
		building.AddComponent<BoxCollider>();
		building.AddComponent<Building>();
		return building;
	}

	/// <summary>
	/// Empty: the worker, priest or thief component is added by Character.CreateCharacter.
	/// </summary>
	public GameObject Prefab_Prefabs_Character()
	{
		return new GameObject("Character");
	}

	public GameObject Prefab_Prefabs_EndOfLevel()
	{
		GameObject endOfLevel = new GameObject("EndOfLevel");
		endOfLevel.AddComponent<EndOfLevelHandler>();
		// EndOfLevelHandler.Start puts the panel above the screen; it slides down to the centre,
		// before the buttons are placed from its position.
		TweenPositionObject slideIn = new TweenPositionObject();
		slideIn.ease = Ease.EaseOutSine;
		slideIn.totalTime = 1f;
		slideIn.tweenValue = new Vector3(512f, -384f, -720f);
		endOfLevel.AddComponent<UnityTween>().positions = new TweenPositionObject[] { slideIn };
		return endOfLevel;
	}

	public GameObject Prefab_Prefabs_PauseMenuGUI()
	{
		GameObject pauseMenu = new GameObject("PauseMenuGUI");
		pauseMenu.AddComponent<PauseMenuGUI>();
		return pauseMenu;
	}

	public GameObject Prefab_Prefabs_LevelRadioButton()
	{
		return CreateLevelRadioButton("LevelRadioButton", "worldmap_level");
	}

	public GameObject Prefab_Prefabs_GoldLevelRadioButton()
	{
		return CreateLevelRadioButton("GoldLevelRadioButton", "worldmap_level_gold");
	}

	public GameObject Prefab_Prefabs_UnplayedLevelRadioButton()
	{
		return CreateLevelRadioButton("UnplayedLevelRadioButton", "worldmap_level_new");
	}

	public GameObject Prefab_Prefabs_CinematicRadioButton()
	{
		GameObject radioObject = new GameObject("CinematicRadioButton");
		RadioButton radio = radioObject.AddComponent<RadioButton>();
		radio.NormalSpriteName = "worldmap_cinematic_up";
		radio.DownSpriteName = "worldmap_cinematic_down";
		radio.textLabel = CreateButtonLabel(string.Empty, false);
		radioObject.AddComponent<CinematicRadioButton>();
		return radioObject;
	}

	/// <summary>
	/// Nothing places this button after creating it, so it initialises itself in Start.
	/// </summary>
	public GameObject Prefab_Prefabs_LoadLevelButton()
	{
		GameObject buttonObject = new GameObject("LoadLevelButton");
		Button button = buttonObject.AddComponent<Button>();
		button.InstanciatedFromCode = false;
		button.NormalSpriteName = "worldmap_level_up";
		button.DownSpriteName = "worldmap_level_down";
		button.textLabel = CreateButtonLabel(string.Empty, false);
		buttonObject.AddComponent<LoadLevelButton>();
		return buttonObject;
	}

	/// <summary>
	/// MenuManager initialises it from its own images and label; the episode states write locale
	/// ids into the label.
	/// </summary>
	public GameObject Prefab_Prefabs_DLCButton()
	{
		GameObject buttonObject = new GameObject("DLCButton");
		Button button = buttonObject.AddComponent<Button>();
		button.NormalSpriteName = "large_button_up";
		button.DownSpriteName = "large_button_down";
		button.OverSpriteName = "large_button_over";
		button.DisabledSpriteName = "large_button_disable";
		button.textLabel = CreateButtonLabel("BUY", true);
		buttonObject.AddComponent<EpisodeButton>();
		return buttonObject;
	}

	public GameObject Prefab_Prefabs_AdditiveLoader()
	{
		GameObject loader = new GameObject("AdditiveLoader");
		loader.AddComponent<LoadingScreenWaitableObject>();
		loader.AddComponent<AdditiveLoader>();
		return loader;
	}

	public GameObject Prefab_Prefabs_AssetBundleLoader()
	{
		GameObject loader = new GameObject("AssetBundleLoader");
		loader.AddComponent<LoadingScreenWaitableObject>();
		loader.AddComponent<AssetBundleLoader>();
		return loader;
	}

	/// <summary>
	/// Each poster covers one 1024-wide page of the map.
	/// </summary>
	public GameObject Prefab_Prefabs_Background_Worldmap_2()
	{
		GameObject poster = CreateScreenQuad("Background_Worldmap_2");
		poster.transform.localScale = new Vector3(1024, 1024, 1);
		return poster;
	}

	public GameObject Prefab_Prefabs_Background_Worldmap_3()
	{
		GameObject poster = CreateScreenQuad("Background_Worldmap_3");
		poster.transform.localScale = new Vector3(1024, 1024, 1);
		return poster;
	}

	/// <summary>
	/// Shows the background that BackgroundBaker renders into a 1024x1024 texture, behind all else.
	/// </summary>
	public GameObject Prefab_Prefabs_BackgroundPC()
	{
		GameObject background = CreateScreenQuad("BackgroundPC");
		background.transform.position = new Vector3(512, -512, 0);
		background.transform.localScale = new Vector3(1024, 1024, 1);
		return background;
	}

	/// <summary>
	/// Renders the level background and its decors, on their own layer, into BackgroundPC's texture.
	/// </summary>
	public GameObject Prefab_BackgroundRT_CameraRTPC()
	{
		GameObject cameraObject = new GameObject("CameraRTPC");
		cameraObject.transform.position = new Vector3(512, -512, -1000);
		Camera camera = cameraObject.AddComponent<Camera>();
		camera.orthographicSize = 512;
		camera.cullingMask = 1 << LayerMask.NameToLayer("BackgroundAndDecor");
		return cameraObject;
	}

	public GameObject Prefab_Cinematics_Cinematic1()
	{
		return CreateCinematic("Cinematic1");
	}

	public GameObject Prefab_Cinematics_Cinematic2()
	{
		return CreateCinematic("Cinematic2");
	}

	public GameObject Prefab_Cinematics_Cinematic3()
	{
		return CreateCinematic("Cinematic3");
	}

	public GameObject Prefab_Cinematics_Cinematic4()
	{
		return CreateCinematic("Cinematic4");
	}

	public GameObject Prefab_Cinematics_Cinematic5()
	{
		return CreateCinematic("Cinematic5");
	}

	/// <summary>
	/// Level editor: grid lines, roads and waypoint markers.
	/// </summary>
	public GameObject Prefab_Debug_LineRenderer()
	{
		GameObject line = new GameObject("LineRenderer");
		line.AddComponent<LineRenderer>();
		return line;
	}

	public GameObject Prefab_Debug_RoadRenderer()
	{
		GameObject road = new GameObject("RoadRenderer");
		road.AddComponent<LineRenderer>();
		return road;
	}

	public GameObject Prefab_Debug_WaypointDebug()
	{
		GameObject marker = CreateScreenQuad("WaypointDebug");
		marker.transform.localScale = new Vector3(8, 8, 1);
		return marker;
	}

	#endregion

	#region Helpers

	/// <summary>
	/// A camera over the whole screen with the tablet layout (half height 384). The object is built
	/// inactive so that AutoAdjustingCamera wakes with that layout already set, as from a scene.
	/// </summary>
	private static Camera CreateCamera(string name)
	{
		GameObject cameraObject = new GameObject(name);
		cameraObject.active = false;
		cameraObject.transform.position = new Vector3(512, -384, -1000);
		Camera camera = cameraObject.AddComponent<Camera>();
		cameraObject.AddComponent<AutoAdjustingCamera>().PlatformCamera = AutoAdjustingCamera.CameraType.iPadCamera;
		cameraObject.AddComponent<CameraDisplayMapper>();
		cameraObject.active = true;
		return camera;
	}

	/// <summary>
	/// A plain quad covering the screen.
	/// </summary>
	private static GameObject CreateScreenQuad(string name)
	{
		GameObject quad = new GameObject(name);
		quad.transform.position = new Vector3(512, -384, 0);
		quad.transform.localScale = new Vector3(1024, 768, 1);
		quad.AddComponent<MeshRenderer>();
		return quad;
	}

	/// <summary>
	/// A button placed in a scene builds its images and label in Start, from these values.
	/// </summary>
	private static GameObject CreateButton(string name, Vector2 screenPosition, string textID)
	{
		GameObject buttonObject = new GameObject(name);
		Button button = buttonObject.AddComponent<Button>();
		button.InstanciatedFromCode = false;
		button.NormalSpriteName = "worldmap_button_up";
		button.DownSpriteName = "worldmap_button_down";
		button.OverSpriteName = "worldmap_button_over";
		button.DisabledSpriteName = "worldmap_button_disable";
		button.ScreenPosition = screenPosition;
		button.textLabel = CreateButtonLabel(textID, true);
		return buttonObject;
	}

	/// <summary>
	/// The label's text mesh takes this material, so it must not be null.
	/// </summary>
	private static Button.TextLabel CreateButtonLabel(string text, bool textFromLocal)
	{
		Button.TextLabel label = new Button.TextLabel();
		label.text = text;
		label.textFromLocal = textFromLocal;
		label.color = GUIConstant.RED_GOLD_TIME;
		label.font = LoadFont();
		label.material = LoadMaterial("GUI/RedLithosFontBlack");
		return label;
	}

	/// <summary>
	/// TextLabel builds its text in Awake from its inspector values, so they are set while the
	/// object is inactive, and Awake runs when it is switched on.
	/// </summary>
	private static void CreateLabel(string name, Vector3 position, string textMeshPrefab, bool textFromLocal, float maxWidth, Color color)
	{
		GameObject labelObject = new GameObject(name);
		labelObject.active = false;
		labelObject.transform.position = position;
		TextLabel label = labelObject.AddComponent<TextLabel>();
		label.textMeshPrefab = textMeshPrefab;
		label.textFromLocal = textFromLocal;
		label.WrapText = maxWidth > 0;
		label.MaxWidth = maxWidth;
		label.color = color;
		label.material = LoadMaterial("GUI/RedLithosFontBlack");
		label.font = LoadFont();
		labelObject.active = true;
	}

	/// <summary>
	/// The dialog text; it starts transparent and fades in with its box: SetText replaces only the
	/// tween's sprite alphas, so its text alpha entry plays each time the box fades in.
	/// </summary>
	private static void CreateScenarioDisplay()
	{
		GameObject display = new GameObject("ScenarioDisplay");
		display.AddComponent<MeshRenderer>();
		display.AddComponent<TextMesh>().font = LoadFont();
		TweenAlphaObject textAlpha = new TweenAlphaObject();
		textAlpha.ease = Ease.Linear;
		textAlpha.tweenValue = 1f;
		textAlpha.totalTime = 0.75f;
		display.AddComponent<UnityTween>().alphas = new TweenAlphaObject[] { textAlpha };
		display.AddComponent<ScenarioDisplay>().FontColor = GUIConstant.BLACK;
	}

	private static GameObject CreateText(string name)
	{
		GameObject text = new GameObject(name);
		text.AddComponent<MeshRenderer>().sharedMaterial = LoadMaterial("GUI/RedLithosFontBlack");
		text.AddComponent<TextMesh>().font = LoadFont();
		return text;
	}

	private static GameObject CreateLevelRadioButton(string name, string spriteName)
	{
		GameObject radioObject = new GameObject(name);
		RadioButton radio = radioObject.AddComponent<RadioButton>();
		radio.NormalSpriteName = spriteName + "_up";
		radio.DownSpriteName = spriteName + "_down";
		radio.textLabel = CreateButtonLabel(string.Empty, false);
		radioObject.AddComponent<LevelRadioButton>();
		return radioObject;
	}

	/// <summary>
	/// The animation plays its clip at once; CinematicLoader adds the subtitle events to the clip
	/// and parents its two cameras to the camera points.
	/// </summary>
	private static GameObject CreateCinematic(string name)
	{
		GameObject cinematic = new GameObject(name);
		AnimationClip clip = new AnimationClip();
		clip.name = name;
		cinematic.AddComponent<Animation>().clip = clip;
		new GameObject("CinematicCamera").transform.parent = cinematic.transform;
		new GameObject("CinematicCamera02").transform.parent = cinematic.transform;
		return cinematic;
	}

	private static Material LoadMaterial(string path)
	{
		return Resources.Load(path, typeof(Material)) as Material;
	}

	private static Font LoadFont()
	{
		return Resources.Load("GUI/LithosPro-Black", typeof(Font)) as Font;
	}

	#endregion
}
