/*
 * Builds and runs the world map menu. Awake creates the level and cinematic radio buttons, the
 * background sprites, the info panels and text meshes, and the scroll arrows, and caches each
 * playable level's gold time from its config. Start registers the scenario callbacks, restores the
 * selected level and centers the menu camera on it. FixedUpdate steps the scenario manager,
 * scrolls the menu camera when the pointer nears a screen edge, and updates the arrows through the
 * shared speed field and scrolling flag. Level and cinematic clicks decide which panel and texts
 * are shown, and scenario lock events enable or disable buttons, so Awake must run before any of
 * these.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorldMapGUI : MonoBehaviour {

    /// <summary>
    /// Set to false at the start of Awake and to true at the end of Start, so other code can tell
    /// when the map has finished setting up.
    /// </summary>
    public static bool IsLoaded { get; private set; }

    public const int SECOND_MAP_UNLOCK_LEVEL = 16;

    //For testing purpose
    public readonly String DEV_LOADING_PATH = "http://dev.example/pyramid/Levels/";

    /// <summary>
    /// Request that getConfig waits on before it reads the response text.
    /// </summary>
    private WWW www;

    /// <summary>
    /// Gold time in seconds for each level, indexed by level number; Awake fills it from index 1
    /// upward. With 41 slots, levels 1 to 40 get their own entry, and OnLevelClicked clamps any
    /// higher level to the last slot.
    /// </summary>
    private int[] mGoldTime = new int[41];
    /// <summary>
    /// Level number most recently passed to GetLevelData; getConfig writes its result into this
    /// slot, so it must still hold the right level when the coroutine resumes.
    /// </summary>
    private int mCurrentLevel = 0;

    /// <summary>
    /// The three panels sit at the same position and draw layer; the click handlers leave at most
    /// one of them visible.
    /// </summary>
    private Sprite mNoRecordPanel;
    private Sprite mRecordPanel;
    private Sprite mCinematicPanel;

    /// <summary>
    /// Text meshes created by InitText; the click handlers rewrite and toggle them.
    /// </summary>
    private TextMesh mLevelText;
    private TextMesh mGoldTimeLabelText;
    private TextMesh mBestTimeLabelText;
    private TextMesh mCinematicText;
    private TextMesh mGoldTimeText;
    private TextMesh mBestTimeText;

    /// <summary>
    /// Signed horizontal camera speed in world units per second: negative moves the menu camera
    /// left, positive moves it right. UpdateArrows reads its sign to pick which arrow to pulse.
    /// </summary>
    private float mCurrentScrollingSpeed = 0;

    /// <summary>
    /// Highest speed magnitude, further capped by how deep the pointer is inside an edge zone.
    /// </summary>
    private readonly float mScrollingMaxSpeed = 1000f;
    /// <summary>
    /// Amount added to the target speed on each FixedUpdate while the pointer stays in an edge
    /// zone.
    /// </summary>
    private readonly float mScrollingAccel = 250;
    /// <summary>
    /// Larger than the max speed, so outside the edge zones the target speed drops straight to 0
    /// and only the Lerp smooths the stop.
    /// </summary>
    private readonly float mScrollingDecel = 2000;
    /// <summary>
    /// Fraction of the 1024-unit screen width on each side that triggers scrolling: 0.3 × 1024 ≈
    /// 307 units at the left and right.
    /// </summary>
    private readonly float mScrollingZoneRatio = 0.3f;
    /// <summary>
    /// Applied when the pointer pushes against the current direction, e.g. 250 × 1.8 = 450, so
    /// reversing is faster than starting.
    /// </summary>
    private readonly float mScrollingReverseAccelRatio = 1.8f;
    /// <summary>
    /// Floor on the border slowdown factor, so the camera still creeps up to its limit and does not
    /// stall short of it.
    /// </summary>
    private readonly float mScrollingSpeedMinRatio = 0.01f;
    /// <summary>
    /// Distance from either camera limit over which the speed tapers linearly.
    /// </summary>
    private readonly float mScrollingMapBorderZone = 350f;

    /// <summary>
    /// Scrolling only runs while the pointer's vertical ratio (1 at the top of the screen, 0 at the
    /// bottom) is above this value; otherwise the speed is reset to 0.
    /// </summary>
    private readonly float mBottomZoneRatio;

    /// <summary>
    /// Map position of the button for level i at index i - 1 (44 entries); Awake places any higher
    /// level in a row instead.
    /// </summary>
    private Vector2[] levelPositions = new Vector2[] {
        new Vector2(214,91),
        new Vector2(378,63),
        new Vector2(515,125),
        new Vector2(365,230),
        new Vector2(183,244),
        new Vector2(95,365),
        new Vector2(248,460),
        new Vector2(500,427),
        new Vector2(627,332),
        new Vector2(732,131),
        new Vector2(839,66),
        new Vector2(1047,80),
        new Vector2(1389,130),
        new Vector2(1428,268),
        new Vector2(1213,253),
        new Vector2(1047,206),
        new Vector2(849,250),
        new Vector2(779,436),
        new Vector2(927,484),
        new Vector2(1165,425),
        new Vector2(1424,442),
        new Vector2(1557,365),
        new Vector2(1766,147),
        new Vector2(1966,114),
        new Vector2(2163,60),
        new Vector2(2343,113),
        new Vector2(2182,256),
        new Vector2(1956,240),
        new Vector2(1819,361),
        new Vector2(1900,472),
        new Vector2(2035,380),
        new Vector2(2175,435),
        new Vector2(2632,465),
        new Vector2(2820,430),
        new Vector2(2850,310),
        new Vector2(2668,250),
        new Vector2(2497,314),
        new Vector2(2505,144),
        new Vector2(2663,61),
        new Vector2(2843,111),
        new Vector2(200,262),
        new Vector2(200,362),
        new Vector2(200,462),
        new Vector2(200,562)
    };

    /// <summary>
    /// Position of cinematic button i at index i - 1; Awake indexes it for every cinematic up to
    /// HighestCinematicPlayable, so that count must stay within these five entries.
    /// </summary>
    private Vector2[] cinematicsPositions = new Vector2[] {
        new Vector2(90,340/2),
        new Vector2(1225,86),
        new Vector2(1612, 187),
        new Vector2(2396, 465),
        new Vector2(2942, 217)
    };

    /// <summary>
    /// Rightmost x the menu camera may reach; the left limit, 512.5, is written inline in Start and
    /// UpdatePCScrollingMap.
    /// </summary>
    const float maxPosX = 2560.5f;

    const float IOSScrollFactor = 0.75f;

    public const int TIME_BEFORE_TRAVEL = 1;

    /// <summary>
    /// Scale tweens that make the arrows pulse, separate from the alpha tweens InitArrowTween adds;
    /// an empty scales array means no pulse is running.
    /// </summary>
    private UnityTween leftScaleTweenComponent;
    private UnityTween rightScaleTweenComponent;

    /// <summary>
    /// Arrows rest at 0.75 scale and grow to full size during a pulse.
    /// </summary>
    private Vector3 startScale = new Vector3(0.75f, 0.75f, 0.75f);
    private Vector3 endScale = new Vector3(1, 1, 1);

    /// <summary>
    /// Plays one pulse: growth from 0.75 to 1 over 0.2 s, then after a 0.2 s delay a shrink back to
    /// 0.75 that calls endDelegate. The guard returns while a pulse is set up, so UpdateArrows can
    /// call this on every FixedUpdate without restarting it. The scale is reset first so the tween
    /// always starts from startScale.
    /// </summary>
    private void StartScale(Sprite sprite, UnityTween scaleTween, BaseTweenObject.TweenCompleteDelegate endDelegate) {
        UnityTween scaleTweenComponent = scaleTween;
        if (scaleTweenComponent.scales.Length > 0) {
            return;
        }

        sprite.GetGameObject().transform.localScale = startScale;
        sprite.Transform();

        float time = 0.2f;

        scaleTweenComponent.scales = new TweenScaleObject[2];
        TweenScaleObject scale = new TweenScaleObject();
        scale.delay = 0f;
        scale.ease = Ease.EaseOutSine;
        scale.totalTime = time;
        scale.tweenValue = endScale;
        // Each tween update calls sprite.Transform, the same call used after setting localScale
        // directly above, so the sprite follows the tweened scale.
        scale.tweenUpdateDelegate = sprite.Transform;
        scaleTweenComponent.scales[0] = scale;
        scale = new TweenScaleObject();
        // Delay equal to the first step's duration, so the shrink begins only after the growth
        // ends.
        scale.delay = time;
        scale.ease = Ease.EaseOutSine;
        scale.totalTime = time;
        scale.tweenValue = startScale;
        scale.tweenUpdateDelegate = sprite.Transform;
        scale.tweenCompleteDelegate = endDelegate;
        scaleTweenComponent.scales[1] = scale;
        scaleTweenComponent.Start();
    }

    /// <summary>
    /// Completion callback of the left pulse; clearing the tween lets a later StartScale run again.
    /// </summary>
    private void LeftArrowEnded()
    {
        StopScale(LeftArrow, leftScaleTweenComponent);
    }

    private void RightArrowEnded()
    {
        StopScale(RightArrow, rightScaleTweenComponent);
    }

    /// <summary>
    /// Does nothing if no pulse is set up; otherwise it snaps the arrow back to rest scale, empties
    /// the tween and restarts the component with nothing to play.
    /// </summary>
    private void StopScale(Sprite sprite, UnityTween scaleTween) {
        UnityTween scaleTweenComponent = scaleTween;
        if (scaleTweenComponent.scales.Length == 0) {
            return;
        }

        sprite.GetGameObject().transform.localScale = startScale;
        sprite.Transform();
        scaleTweenComponent.scales = new TweenScaleObject[0];
        scaleTweenComponent.Start();
    }

    /// <summary>
    /// Adds a looping alpha tween that eases the arrow between 0.6 and 0.4 opacity, 0.5 s each way;
    /// the second step's delay equals the first step's time, so the two steps run one after the
    /// other.
    /// </summary>
    private void InitArrowTween(Sprite sprite) {
        UnityTween arrowTweenComponent = sprite.GetGameObject().AddComponent<UnityTween>();
        arrowTweenComponent.loopArray = true;

        float scaleTime = 0.5f;
        arrowTweenComponent.spriteAlphas = new TweenSpriteAlphaObject[2];
        TweenSpriteAlphaObject scale = new TweenSpriteAlphaObject(sprite);
        scale.delay = 0f;
        scale.ease = Ease.EaseOutSine;
        scale.totalTime = scaleTime;
        scale.tweenValue = 0.6f;
        arrowTweenComponent.spriteAlphas[0] = scale;
        scale = new TweenSpriteAlphaObject(sprite);
        scale.delay = scaleTime;
        scale.ease = Ease.EaseInSine;
        scale.totalTime = scaleTime;
        scale.tweenValue = 0.4f;
        arrowTweenComponent.spriteAlphas[1] = scale;
    }

    private Sprite LeftArrow;
    private Sprite RightArrow;

    /// <summary>
    /// Creates both arrows at y 300. The left one sits at x 32 on iPhone/iPod and at 0 otherwise.
    /// The right one is placed so its right edge lands at 960 or 1024; for example, a 64-wide arrow
    /// goes at 1024 - 64 = 960. Each arrow gets an alpha tween and an empty looping scale tween.
    /// </summary>
    private void InitArrow() {
        LeftArrow = SpriteSet.InstanciateSprite("worldmap_arrow_left");
        LeftArrow.SetPosition(new Vector2(PlatformConfig.IsiPhoneiPod ? 32 : 0, 300));
        LeftArrow.SetZ(-620);
        LeftArrow.SetDrawLayer(0);

        RightArrow = SpriteSet.InstanciateSprite("worldmap_arrow_right");
        RightArrow.SetPosition(new Vector2((PlatformConfig.IsiPhoneiPod ? 960 : 1024) - RightArrow.width, 300));
        RightArrow.SetZ(-620);
        RightArrow.SetDrawLayer(0);

        LeftArrow.GetGameObject().transform.localScale = startScale;
        RightArrow.GetGameObject().transform.localScale = startScale;

        LeftArrow.Transform();
        RightArrow.Transform();

        InitArrowTween(LeftArrow);
        InitArrowTween(RightArrow);

        leftScaleTweenComponent = LeftArrow.GetGameObject().AddComponent<UnityTween>();
        leftScaleTweenComponent.loopArray = true;

        rightScaleTweenComponent = RightArrow.GetGameObject().AddComponent<UnityTween>();
        rightScaleTweenComponent.loopArray = true;
    }

    /// <summary>
    /// Set by UpdatePCScrollingMap from the last step that had a nonzero speed: true when that step
    /// moved the camera by at least one whole unit.
    /// </summary>
    private bool scrolling = false;

    /// <summary>
    /// Gere la mise a jour des fleches lorsqu'on fait un scroll
    /// </summary>
    private void UpdateArrows() {

        // While scrolling, pulses the arrow on the side of motion; a negative speed selects the
        // left arrow and anything else selects the right.
        if (scrolling) {
            if (mCurrentScrollingSpeed < 0) {
                StartScale(LeftArrow, leftScaleTweenComponent, LeftArrowEnded);
            } else {
                StartScale(RightArrow, rightScaleTweenComponent, RightArrowEnded);
            }
        }

        // Each arrow is hidden within 20 units of its camera limit (x ≤ 532.5 on the left, x ≥
        // 2540.5 on the right) and whenever a scenario is active.
        GameObject camGo = GameObject.Find("AutoAdjustingCamera_menu");
        Camera cam = camGo.camera;
        LeftArrow.hidden = cam.transform.position.x <= 532.5 || ScenarioManager.ScenarioActivated;
        RightArrow.hidden = cam.transform.position.x >= maxPosX - 20f || ScenarioManager.ScenarioActivated;
    }

    /// <summary>
    /// Order matters: the scenario is reset, the buttons are created, the sprites and texts are
    /// built before gold times are read, and the arrows come last because FixedUpdate uses them.
    /// </summary>
    private void Awake() {
        ScenarioManager.ResetScenario();
        // Init Level Radio Button
        WorldMapGUI.IsLoaded = false;
        Transform buttonsParent = GameObject.Find("RadioButtonsAndFriends").transform;
        // One button per playable level. Levels past the 44 table entries go in a row at y 0,
        // spaced 75 apart: level 45 at (75, 0), level 46 at (150, 0).
        for (int i = 1; i <= ProgressManager.HighestLevelPlayable; i++) {
            Vector2 position;

            if (i <= levelPositions.Length) {
                position = levelPositions[i - 1];
            } else {
                int indexDecal = i - levelPositions.Length;
                position = new Vector2(indexDecal * 75, 0);
            }

            LevelRadioButton.CreateLoadLevelButton(i, position, buttonsParent, OnLevelClicked);
        }

        // Cinematic buttons are created from the prefab and then re-initialised with their map
        // position, keeping the sprite names and popup flag the button already had.
        if (!ConfigSwitcher.IsCinematicDisabled) {
            for (int i = 1; i <= ProgressManager.CurrentProgress.HighestCinematicPlayable; i++) {
                GameObject obj = CinematicRadioButton.CreateLoadLevelButton(i, OnCinematicClicked);
                obj.transform.parent = buttonsParent;
                RadioButton radioButton = obj.GetComponent<RadioButton>();
                radioButton.Init(radioButton.NormalSpriteName, radioButton.DownSpriteName, cinematicsPositions[i - 1], radioButton.mHasResourcePopup);
            }
        }

        // Both are 0 here; offset pushes the two background halves toward opposite sides and is
        // subtracted from the panel and text x values, while posYGeneral shifts the bottom block
        // vertically.
        float posYGeneral = 0f;
        float offset = 0f;

        // Background
        Sprite sprite = SpriteSet.InstanciateSprite("worldmap_gui_background");
        sprite.SetPosition(new Vector2(0 + offset, 675 + posYGeneral));
        sprite.SetZ(-620);
        sprite.SetDrawLayer(0);

        sprite = SpriteSet.InstanciateSprite("worldmap_gui_background_2");
        sprite.SetPosition(new Vector2(768 - offset, 675 + posYGeneral));
        sprite.SetZ(-620);
        sprite.SetDrawLayer(0);

        // The three panels share one spot on draw layer 10, above the backgrounds on layer 0.
        mNoRecordPanel = SpriteSet.InstanciateSprite("worldmap_panel_norecord");
        mNoRecordPanel.SetPosition((489f - offset), 677 + posYGeneral);
        mNoRecordPanel.SetDrawLayer(10);
        mNoRecordPanel.SetZ(-620);

        mRecordPanel = SpriteSet.InstanciateSprite("worldmap_panel_record");
        mRecordPanel.SetPosition((489f - offset), 677 + posYGeneral);
        mRecordPanel.SetDrawLayer(10);
        mRecordPanel.SetZ(-620);

        mCinematicPanel = SpriteSet.InstanciateSprite("worldmap_panel_cinematic");
        mCinematicPanel.SetPosition((489f - offset), 677 + posYGeneral);
        mCinematicPanel.SetDrawLayer(10);
        mCinematicPanel.SetZ(-620);

        // Must run before any click handler, since those handlers write to the text meshes created
        // here.
        this.InitText(offset, posYGeneral);

        // Recupere les gold times pour l'affiche au clique sur un niveau
        for (int i = 1; i <= ProgressManager.HighestLevelPlayable; i++) {
            GetLevelData(i);
        }

        //Set Poster GUI
        GameObject posterLevel = GameObject.Instantiate(AssetLoader.Load<GameObject>("Prefabs/Background_Worldmap_2")) as GameObject;
        posterLevel.transform.position = new Vector3(1537f, -512, -100f);

        //Set Poster Title
        GameObject posterTitle = GameObject.Instantiate(AssetLoader.Load<GameObject>("Prefabs/Background_Worldmap_3")) as GameObject;
        posterTitle.transform.position = new Vector3(2561f, -512, -100f);

        // Last step, because UpdateArrows in FixedUpdate dereferences both arrows.
        InitArrow();
    }

    /// <summary>
    /// Walks the parsed nodes and stores each value under its name, so a later node with the same
    /// name overwrites an earlier one. Section ends named LEVEL are stored like values, and other
    /// section ends are skipped, except that the end of STARTINGRESOURCES returns LEVELTIMEINSECOND
    /// as an int. For example, LEVELTIMEINSECOND=180 followed by that section end returns 180. If
    /// the key is absent, Convert.ToInt32 of null gives 0. If the section never ends, the method
    /// returns 0, which FormatTime shows as "--'--".
    /// </summary>
    private int ExtractGoldTime(List<Node> config_array) {
        Hashtable hashtable = new Hashtable();
        foreach (Node scriptNode in config_array) {
            if (scriptNode.type == NodeType.Section_end && scriptNode.name != "LEVEL") {
                if (scriptNode.name == "STARTINGRESOURCES") {
                    int time = Convert.ToInt32(hashtable["LEVELTIMEINSECOND"]);
                    return time;
                }
            } else {
                hashtable[scriptNode.name] = scriptNode.value;
            }
        }
        return 0;
    }

    /// <summary>
    /// Coroutine: it waits for www to finish, parses the downloaded text and stores the gold time
    /// at mCurrentLevel.
    /// </summary>
    public IEnumerator getConfig() {
        yield return www;

        string configstring = www.text;
        List<Node> config_array = new List<Node>();
        config_array = ConfigManager.getConfig(configstring);
        mGoldTime[mCurrentLevel] = ExtractGoldTime(config_array);
    }

    /// <summary>
    /// Loads "Configs/Levels/Level-N". If the asset is missing, the node list stays empty and
    /// ExtractGoldTime yields 0. Levels from 41 up are parsed but not stored, because of the bounds
    /// check.
    /// </summary>
    private void GetLevelData(int level) {
        mCurrentLevel = level;

        TextAsset resource = AssetLoader.Load<TextAsset>("Configs/Levels/Level-" + level);
        List<Node> config_array = new List<Node>();
        if (resource != null) {
            config_array = ConfigManager.getConfig(resource.text);
        }

        if (level < mGoldTime.Length) {
            mGoldTime[level] = ExtractGoldTime(config_array);
        }
    }

    /// <summary>
    /// Builds six text meshes from the ButtonText prefab on the WorldmapMenu layer, each with the
    /// same material and font. xOffset is subtracted from x, and offset is subtracted from the
    /// already negative y.
    /// </summary>
    private void InitText(float xOffset, float offset) {
        
        GameObject gameObj = (GameObject)Instantiate(AssetLoader.Load<GameObject>("Prefabs/ButtonText"));
        gameObj.layer = LayerMask.NameToLayer("WorldmapMenu");
        StringSizePair Text = LocalizationManager.GetInstance().GetLocalizedText("WORLD_MAP_LEVEL_ID");
        mLevelText = gameObj.GetComponent<TextMesh>();
        mLevelText.renderer.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
        mLevelText.renderer.material.color = GUIConstant.BLACK;
        mLevelText.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
        mLevelText.transform.position = new Vector3((536f - xOffset), -702 - offset, -630);
        mLevelText.transform.localScale = new Vector3(1f, 1f, 1f) * Text.FontScale();
        mLevelText.text = Text.str;

        gameObj = (GameObject)Instantiate(AssetLoader.Load<GameObject>("Prefabs/ButtonText"));
        gameObj.layer = LayerMask.NameToLayer("WorldmapMenu");
        Text = LocalizationManager.GetInstance().GetLocalizedText("WORLD_MAP_GOLD_TIME");
        mGoldTimeLabelText = gameObj.GetComponent<TextMesh>();
        mGoldTimeLabelText.renderer.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
        mGoldTimeLabelText.renderer.material.color = GUIConstant.RED_GOLD_TIME;
        mGoldTimeLabelText.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
        mGoldTimeLabelText.transform.position = new Vector3(655 - xOffset, -709 - offset, -630);
        mGoldTimeLabelText.transform.localScale = new Vector3(1f, 1f, 1f) * Text.FontScale();
        // Label texts come from localization and are scaled by their own FontScale.
        mGoldTimeLabelText.text = Text.str;

        gameObj = (GameObject)Instantiate(AssetLoader.Load<GameObject>("Prefabs/ButtonText"));
        gameObj.layer = LayerMask.NameToLayer("WorldmapMenu");
        Text = LocalizationManager.GetInstance().GetLocalizedText("WORLD_MAP_BEST_TIME");
        mBestTimeLabelText = gameObj.GetComponent<TextMesh>();
        mBestTimeLabelText.renderer.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
        mBestTimeLabelText.renderer.material.color = GUIConstant.RED_WORLDMAP;
        mBestTimeLabelText.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
        mBestTimeLabelText.transform.position = new Vector3(649 - xOffset, -740 - offset, -630);
        mBestTimeLabelText.transform.localScale = new Vector3(1f, 1f, 1f) * Text.FontScale();
        mBestTimeLabelText.text = Text.str;

        gameObj = (GameObject)Instantiate(AssetLoader.Load<GameObject>("Prefabs/ButtonText"));
        gameObj.layer = LayerMask.NameToLayer("WorldmapMenu");
        mGoldTimeText = gameObj.GetComponent<TextMesh>();
        mGoldTimeText.renderer.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
        mGoldTimeText.renderer.material.color = GUIConstant.BLACK;
        mGoldTimeText.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
        mGoldTimeText.transform.position = new Vector3(768 - xOffset, -709 - offset, -630);
        mGoldTimeText.transform.localScale = new Vector3(1f, 1f, 1f) * Text.FontScale();
        // Placeholder text replaced by OnLevelClicked; this mesh and the next one reuse the
        // FontScale of the best time label, the last pair loaded into Text.
        mGoldTimeText.text = "03'00";

        gameObj = (GameObject)Instantiate(AssetLoader.Load<GameObject>("Prefabs/ButtonText"));
        gameObj.layer = LayerMask.NameToLayer("WorldmapMenu");
        mBestTimeText = gameObj.GetComponent<TextMesh>();
        mBestTimeText.renderer.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
        mBestTimeText.renderer.material.color = GUIConstant.BLACK;
        mBestTimeText.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
        mBestTimeText.transform.position = new Vector3(768 - xOffset, -740 - offset, -630);
        mBestTimeText.transform.localScale = new Vector3(1f, 1f, 1f) * Text.FontScale();
        mBestTimeText.text = "04'27";

        gameObj = (GameObject)Instantiate(AssetLoader.Load<GameObject>("Prefabs/ButtonText"));
        gameObj.layer = LayerMask.NameToLayer("WorldmapMenu");
        Text = LocalizationManager.GetInstance().GetLocalizedText("WORLD_MAP_CINEMATIQUE");
        mCinematicText = gameObj.GetComponent<TextMesh>();
        mCinematicText.renderer.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
        mCinematicText.renderer.material.color = GUIConstant.RED_WORLDMAP;
        mCinematicText.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
        mCinematicText.transform.position = new Vector3(681 - xOffset, -709 - offset, -630);
        mCinematicText.transform.localScale = new Vector3(1f, 1f, 1f) * Text.FontScale();
        mCinematicText.text = Text.str;

        // The cinematic label starts hidden until OnCinematicClicked shows it.
        mCinematicText.renderer.enabled = false;
    }

    /// <summary>
    /// Shows the record panel when the save marks the level as won with gold (Gold[level] == 1) and
    /// the no-record panel otherwise, then fills in the level number, the gold time and the best
    /// time, and hides the cinematic panel and label.
    /// </summary>
    public void OnLevelClicked(int level) {
        bool isGold = SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.Gold[level] == 1 ? true : false;
        mNoRecordPanel.hidden = isGold;
        mRecordPanel.hidden = !isGold;

        mLevelText.text = level.ToString();

        mGoldTimeLabelText.renderer.enabled = true;
        mBestTimeLabelText.renderer.enabled = true;
        mGoldTimeText.renderer.enabled = true;
        
        // Levels above 40 read the last slot of mGoldTime.
        mGoldTimeText.text = FormatTime(mGoldTime[Mathf.Min(level, mGoldTime.Length - 1)]);

        mBestTimeText.renderer.enabled = true;

        int levelTime = SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.levelTime[level];

        // A saved time equal to the gold time without a gold win is shown one second higher: gold
        // 180, saved 180 and no gold flag display "03'01".
        if (SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.levelTime[level] == mGoldTime[Mathf.Min(level, mGoldTime.Length - 1)] && !isGold)
        {
            levelTime += 1;
        }

        mBestTimeText.text = FormatTime(levelTime);

        mCinematicPanel.hidden = true;
        mCinematicText.renderer.enabled = false;
    }

    /// <summary>
    /// Switches the panel to cinematic mode: it hides both record panels and all four time texts,
    /// shows the cinematic panel and label, and puts the cinematic number in the level text.
    /// </summary>
    public void OnCinematicClicked(int level) {
        mNoRecordPanel.hidden = true;
        mRecordPanel.hidden = true;

        mLevelText.text = level.ToString();

        mGoldTimeLabelText.renderer.enabled = false;
        mBestTimeLabelText.renderer.enabled = false;
        mGoldTimeText.renderer.enabled = false;
        mBestTimeText.renderer.enabled = false;

        mCinematicPanel.hidden = false;
        mCinematicText.renderer.enabled = true;

    }

    /// <summary>
    /// Converts seconds to MM'SS, e.g. 267 gives 267 / 60 = 4 and 267 - 240 = 27, so "04'27". A
    /// time of 0 shows "--'--".
    /// </summary>
    private String FormatTime(int time) {
        if (time == 0) {
            return "--'--";
        }
        return String.Format("{0:00}'{1:00}", time / 60, time - (time / 60) * 60);
    }

    /// <summary>
    /// Scenario begin handler that points the tutorial animation at a level button, the Play button
    /// or a HUD element; events with any other target type return before the TutorialAnimation
    /// lookup.
    /// </summary>
    public void OnScenarioEvent(ScenarioManager.ScenarioEvent scenarioEvent) {
        ScenarioManager.ScenarioAnimationTarget.Level levelTarget = scenarioEvent.Target as ScenarioManager.ScenarioAnimationTarget.Level;
        ScenarioManager.ScenarioAnimationTarget.Misc miscTarget = scenarioEvent.Target as ScenarioManager.ScenarioAnimationTarget.Misc;
        ScenarioManager.ScenarioAnimationTarget.HUD hudTarget = scenarioEvent.Target as ScenarioManager.ScenarioAnimationTarget.HUD;

        if(levelTarget == null && miscTarget == null && hudTarget == null) {
            return;
        }

        TutorialAnimation tutorialAnimation = GameObject.Find("TutorialAnimation").GetComponent<TutorialAnimation>();

        if (levelTarget != null) {
            Vector2 decal = new Vector2(0, 0);
            String target = String.Empty;
            // "gold" resolves to the first playable level won with gold, which is also selected;
            // any other target string is used as the level number directly.
            if(levelTarget.Target == "gold")
            {
                for(int i = 1; i <= ProgressManager.HighestLevelPlayable; ++i)
                {
                    if(ProgressManager.Progress.IsLevelWonWithGold(i))
                    {
                        target = i.ToString();
                        GameObject.Find("LevelButton" + target).GetComponent<LevelRadioButton>().SetSelected();
                        break;
                    }
                }
            }
            else
            {
                target = levelTarget.Target;
            }

            // The top-right arrow type gets an extra (-50, 90) offset on top of the (-4, -80)
            // applied to every level target.
            if (scenarioEvent.AnimType == TutorialAnimationType.arrow_on_top_right) {
                decal = new Vector2(-50, 90);
            }
            // The world y is negated before being passed to DisplayTutorialAnimation, since the
            // map's world y values are negative.
            Vector3 pos = GameObject.Find("LevelButton" + target).transform.position;
            tutorialAnimation.DisplayTutorialAnimation(new Vector2(pos.x - 4, -pos.y - 80) + decal, scenarioEvent.AnimType);
        } else if (miscTarget != null) {
            Vector3 pos;
			// The Play button exists in an iPad and an iPhone variant; the active camera type
			// decides which one the animation points at.
			GameObject autoAdjustingCamera = GameObject.Find("AutoAdjustingCamera");
			AutoAdjustingCamera autoAdjustingCameraComponent = autoAdjustingCamera.GetComponent<AutoAdjustingCamera>();
			if(autoAdjustingCameraComponent.PlatformCamera == AutoAdjustingCamera.CameraType.iPadCamera)
				pos = GameObject.Find("PlayiPad").transform.position;
			else
				pos = GameObject.Find("PlayiPhone").transform.position;
        tutorialAnimation.DisplayTutorialAnimation(new Vector2(pos.x, -pos.y - 60), scenarioEvent.AnimType);
        } else if (hudTarget != null) {
            // "record" points 102 units left of the best time label; "my_city" points 90 units
            // left of the platform's MyCity button. Any other HUD target does nothing.
            if (hudTarget.Target == "record") {
                Vector3 pos = mBestTimeLabelText.transform.position;
                tutorialAnimation.DisplayTutorialAnimation(new Vector2(pos.x - 102, -pos.y), scenarioEvent.AnimType);
            } else if(hudTarget.Target == "my_city") {
                Vector3 pos;
				GameObject autoAdjustingCamera = GameObject.Find("AutoAdjustingCamera");
				AutoAdjustingCamera autoAdjustingCameraComponent = autoAdjustingCamera.GetComponent<AutoAdjustingCamera>();
				if(autoAdjustingCameraComponent.PlatformCamera == AutoAdjustingCamera.CameraType.iPadCamera)
					pos = GameObject.Find("MyCityiPad").transform.position;
				else
					pos = GameObject.Find("MyCityiPhone").transform.position;
                tutorialAnimation.DisplayTutorialAnimation(new Vector2(pos.x - 90, -pos.y), scenarioEvent.AnimType);
            }
        }
    }

    /// <summary>
    /// Registered for scenario end events in Start; it takes no action.
    /// </summary>
    public void OnScenarioEndEvent(ScenarioManager.ScenarioEvent scenarioEvent) {

    }

    /// <summary>
    /// Handles only Simple commands with action "selectlastunlock", which selects the button of the
    /// highest playable level.
    /// </summary>
    public void OnScenarioCommand(ScenarioManager.ScenarioCommand command) {
        ScenarioManager.ScenarioCommand.Simple simpleCommand = command as ScenarioManager.ScenarioCommand.Simple;
        if(simpleCommand != null) {
            if(simpleCommand.Action == "selectlastunlock") {
                GameObject.Find("LevelButton" + ProgressManager.HighestLevelPlayable).GetComponent<LevelRadioButton>().SetSelected();
            }
        }
    }

    /// <summary>
    /// None disables every level and cinematic button (both the typed component and the RadioButton
    /// flag) plus Play, MyCity and GoToLevelButton; Everything re-enables them all. A Level unlock
    /// enables only that button, and an Other unlock with "play" enables only Play. Each check is a
    /// separate if, so every matching branch runs.
    /// </summary>
    public void OnScenarioLock(ScenarioManager.ScenarioUnlocked unlock) {
        if (unlock is ScenarioManager.ScenarioUnlocked.None) {
            for(int i = 1; i <= ProgressManager.HighestLevelPlayable; ++i) {
                GameObject.Find("LevelButton" + i).GetComponent<LevelRadioButton>().SetEnabled(false);
                GameObject.Find("LevelButton" + i).GetComponent<RadioButton>().ButtonIsEnabled = false;
            }
            for (int i = 1; i <= ProgressManager.CurrentProgress.HighestCinematicPlayable; ++i) {
                GameObject.Find("CinematicRadioButton" + i).GetComponent<CinematicRadioButton>().SetEnabled(false);
                GameObject.Find("CinematicRadioButton" + i).GetComponent<RadioButton>().ButtonIsEnabled = false;
            }
            SetButtonEnable("Play", false);
            SetButtonEnable("MyCity", false);
            SetButtonEnable("GoToLevelButton", false);
        }
        if (unlock is ScenarioManager.ScenarioUnlocked.Everything) {
            for (int i = 1; i <= ProgressManager.HighestLevelPlayable; ++i) {
                GameObject.Find("LevelButton" + i).GetComponent<LevelRadioButton>().SetEnabled(true);
                GameObject.Find("LevelButton" + i).GetComponent<RadioButton>().ButtonIsEnabled = true;
            }
            for (int i = 1; i <= ProgressManager.CurrentProgress.HighestCinematicPlayable; ++i) {
                GameObject.Find("CinematicRadioButton" + i).GetComponent<CinematicRadioButton>().SetEnabled(true);
                GameObject.Find("CinematicRadioButton" + i).GetComponent<RadioButton>().ButtonIsEnabled = true;
            }
            SetButtonEnable("Play", true);
            SetButtonEnable("MyCity", true);
            SetButtonEnable("GoToLevelButton", true);
        }
        ScenarioManager.ScenarioUnlocked.Level levelUnlocked = unlock as ScenarioManager.ScenarioUnlocked.Level;
        if(levelUnlocked != null) {
            GameObject gameObj = GameObject.Find("LevelButton" + levelUnlocked.LevelId);
            gameObj.GetComponent<LevelRadioButton>().SetEnabled(true);
            gameObj.GetComponent<RadioButton>().ButtonIsEnabled = true;
        }
        ScenarioManager.ScenarioUnlocked.Other otherUnlocked = unlock as ScenarioManager.ScenarioUnlocked.Other;
        if(otherUnlocked != null) {
            if(otherUnlocked.Param == "play") {
                SetButtonEnable("Play", true);
            }
        }
    }

    /// <summary>
    /// The callbacks are registered before anything else so the scenario can drive the map from its
    /// first FixedUpdate.
    /// </summary>
    private void Start() {

        ScenarioManager.RegisterLock(OnScenarioLock);
        ScenarioManager.RegisterCommand(OnScenarioCommand);
        ScenarioManager.RegisterBeginEvent(OnScenarioEvent);
        ScenarioManager.RegisterEndEvent(OnScenarioEndEvent);

        // After a new unlock, the highest playable level is saved as the last played level.
        if (WorldMapPageHandler.Instance().IsNewLevelJustUnlocked())
        {
            SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.LastLevelPlayed = ProgressManager.HighestLevelPlayable;
            SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.Save();
        }


        GameObject go = GameObject.Find("LevelButton" + ProgressManager.LastLevelCompleted);

        // This reduces to "no scenario, or the last completed level is not 1". Otherwise the
        // cinematic 1 panel is shown and the camera is left where it is.
        if(!ScenarioManager.ScenarioActivated || (ScenarioManager.ScenarioActivated && ProgressManager.LastLevelCompleted != 1)) {
            go.GetComponent<LevelRadioButton>().SetSelected();

            GameObject cam2 = GameObject.Find("AutoAdjustingCamera_menu");
            Vector3 pos = go.transform.position;
            // Centers the menu camera on the selected button within its limits: a button at x 214
            // puts the camera at 512.5, and one at 2843 puts it at 2560.5.
            float xPos = Mathf.Clamp(pos.x, 512.5f, maxPosX);
            cam2.transform.position = new Vector3(xPos, cam2.transform.position.y, cam2.transform.position.z);
        } else {
            OnCinematicClicked(1);
        }
        

        // Runs after Awake has created the buttons, so the platform buttons under
        // RadioButtonsAndFriends exist to be re-layered.
        UpdateLayerInfo();

        WorldMapGUI.IsLoaded = true;
    }

    /// <summary>
    /// Moves three sprite set objects, the direct children of RadioButtonsAndFriends whose names
    /// start with GoToLevelButtoni, Playi or MyCityi, and those children's own children (one level
    /// deeper only) onto the WorldmapMenu layer.
    /// </summary>
    private static void UpdateLayerInfo() {
        GameObject go = GameObject.Find("Configs/SpriteSets/sprite_sheet_button_worldmap");
        go.layer = LayerMask.NameToLayer("WorldmapMenu");

        go = GameObject.Find("Configs/SpriteSets/sprite_sheet_button_worldmap2");
        go.layer = LayerMask.NameToLayer("WorldmapMenu");

        go = GameObject.Find("Configs/SpriteSets/sprite_sheet_gui_worldmap");
        go.layer = LayerMask.NameToLayer("WorldmapMenu");

        go = GameObject.Find("RadioButtonsAndFriends");
        foreach (Transform child in go.transform) {
            if (child.gameObject.name.StartsWith("GoToLevelButtoni") || child.gameObject.name.StartsWith("Playi") || child.gameObject.name.StartsWith("MyCityi")) {
                child.gameObject.layer = LayerMask.NameToLayer("WorldmapMenu");

                foreach (Transform child_child in child.gameObject.transform) {
                    child_child.gameObject.layer = LayerMask.NameToLayer("WorldmapMenu");
                }
            }
        }
    }

    /// <summary>
    /// Converts the pointer to a 0..1 ratio across the 1024-unit screen width. Inside either 30%
    /// edge zone, it accelerates toward that side with a speed cap that grows with the pointer's
    /// depth in the zone; elsewhere the speed decays to 0. The stored speed is then eased toward
    /// that target, slowed near the camera limits, applied in whole units and clamped to [512.5,
    /// maxPosX].
    /// </summary>
    private void UpdatePCScrollingMap() {
        // mobile mouse scrolling
        GameObject cameraGo = GameObject.Find("AutoAdjustingCamera");
        if (cameraGo != null) {
            AutoAdjustingCamera cameraComponent = cameraGo.GetComponent<AutoAdjustingCamera>();
            Vector3 mousePos = cameraComponent.camera.ScreenToWorldPoint(Input.mousePosition);
            mousePos.x = Mathf.Clamp(mousePos.x, 0, 1024);
            Vector2 posRatio = new Vector2(mousePos.x / 1024, 1 - Mathf.Clamp01(mousePos.y / -728));
            if (posRatio.y > mBottomZoneRatio) {

                GameObject cameraMenuGo = GameObject.Find("AutoAdjustingCamera_menu");
                if (cameraMenuGo != null) {
                    float scrollingSpeed = 0;
                    float scrollingAccel = 0;
                    if (posRatio.x <= mScrollingZoneRatio || posRatio.x >= 1 - mScrollingZoneRatio) {
                        float accel = 0;
                        if (posRatio.x < mScrollingZoneRatio) {
                            // Depth into the zone: pointer ratio 0.15 gives 1 - 0.15 / 0.3 = 0.5,
                            // and a pointer at the very edge gives 1.
                            accel = Mathf.Clamp01(1 - posRatio.x / mScrollingZoneRatio);
                            scrollingAccel = -mScrollingAccel;
                            if (mCurrentScrollingSpeed > 0) {
                                scrollingAccel *= mScrollingReverseAccelRatio;
                            }
                        } else {
                            accel = Mathf.Clamp01(1 - (1 - posRatio.x) / mScrollingZoneRatio);
                            scrollingAccel = mScrollingAccel;
                            if (mCurrentScrollingSpeed < 0) {
                                scrollingAccel *= mScrollingReverseAccelRatio;
                            }
                        }

                        // accel is passed through Equations.ChangeFloat with Ease.EaseInExpo, and
                        // the result scales the speed cap on the next line.
                        float dSpeed = Equations.ChangeFloat(accel, 0, 1, 1, Ease.EaseInExpo);

                        scrollingSpeed = Mathf.Clamp(mCurrentScrollingSpeed + scrollingAccel, -mScrollingMaxSpeed * dSpeed,
                                                    mScrollingMaxSpeed * dSpeed);
                    } else if (mCurrentScrollingSpeed > 0) {
                        scrollingSpeed = Mathf.Clamp(mCurrentScrollingSpeed - mScrollingDecel, 0, mScrollingMaxSpeed);
                    } else {
                        scrollingSpeed = Mathf.Clamp(mCurrentScrollingSpeed + mScrollingDecel, -mScrollingMaxSpeed, 0);
                    }

                    // Eases the stored speed toward the target; with a 0.02 s fixed step the
                    // factor is 0.1, so 10% of the gap is closed per step.
                    mCurrentScrollingSpeed = Mathf.Lerp(mCurrentScrollingSpeed, scrollingSpeed, Mathf.Clamp01(Time.fixedDeltaTime * 5));

                    Camera cameraMenu = cameraMenuGo.camera;
                    float dSpeed2 = 1f;
                    if (mCurrentScrollingSpeed > 0 && cameraMenu.transform.position.x > maxPosX - mScrollingMapBorderZone) {
                        // Linear taper near a limit: at camera x 2400 moving right, (2560.5 -
                        // 2400) / 350 ≈ 0.46 of the speed is used, never below 1%.
                        dSpeed2 = Mathf.Max((maxPosX - cameraMenu.transform.position.x) / mScrollingMapBorderZone, mScrollingSpeedMinRatio);
                    } else if (mCurrentScrollingSpeed < 0 && cameraMenu.transform.position.x < 512.5f + mScrollingMapBorderZone) {
                        dSpeed2 = Mathf.Max((cameraMenu.transform.position.x - 512.5f) / mScrollingMapBorderZone, mScrollingSpeedMinRatio);
                    }

                    float finalScrollingSpeed = mCurrentScrollingSpeed * dSpeed2;

                    if (!Mathf.Approximately(mCurrentScrollingSpeed, 0)) {
                        // The move is truncated to whole units: a speed of 40 at a 0.02 s step
                        // gives 0.8, which moves nothing and sets scrolling to false.
                        cameraMenu.transform.Translate((int)(finalScrollingSpeed * Time.fixedDeltaTime), 0, 0);

                        scrolling = ((int)(finalScrollingSpeed * Time.fixedDeltaTime)) != 0 ? true : false;

                        // Overshooting a limit snaps the camera to that limit and zeroes the
                        // speed.
                        if (cameraMenu.transform.position.x < 512.5) {
                            Vector3 pos = cameraMenu.transform.position;
                            pos.x = 512.5f;
                            mCurrentScrollingSpeed = 0;
                            cameraMenu.transform.position = pos;
                        } else if (cameraMenu.transform.position.x > maxPosX) {
                            Vector3 pos = cameraMenu.transform.position;
                            pos.x = maxPosX;
                            mCurrentScrollingSpeed = 0;
                            cameraMenu.transform.position = pos;
                        }
                    }
                }
            } else {
                mCurrentScrollingSpeed = 0;
            }
        }
    }

    /// <summary>
    /// The scenario is stepped first; pointer scrolling is skipped during a scenario, while the
    /// arrows update on every step.
    /// </summary>
    private void FixedUpdate () {
        ScenarioManager.Update();

        if(!ScenarioManager.ScenarioActivated) {
            UpdatePCScrollingMap();
        }

        UpdateArrows();
    }

    /// <summary>
    /// Enables and shows, or disables and hides, the Play and GoToLevel buttons of the platform
    /// chosen by the active camera type.
    /// </summary>
    private static void SetButtonVisible(bool val) {
        GameObject playButton = null;
        GameObject goToLevelButton = null;
        GameObject gameObj = GameObject.Find("AutoAdjustingCamera");
        AutoAdjustingCamera cameraObj = gameObj.GetComponent<AutoAdjustingCamera>();
        if (cameraObj.PlatformCamera == AutoAdjustingCamera.CameraType.iPadCamera)
        {
            playButton = GameObject.Find("PlayiPad");
            goToLevelButton = GameObject.Find("GoToLevelButtoniPad");
        }
        else
        {
            playButton = GameObject.Find("PlayiPhone");
            goToLevelButton = GameObject.Find("GoToLevelButtoniPhone");
        }
        playButton.GetComponent<Button>().SetEnabled(val);
		playButton.GetComponent<Button>().SetVisible(val);
        goToLevelButton.GetComponent<Button>().SetEnabled(val);
		goToLevelButton.GetComponent<Button>().SetVisible(val);
    }

    /// <summary>
    /// Appends "iPad" or "iPhone" to id according to the camera type, so "Play" targets PlayiPad or
    /// PlayiPhone; only the Button's enabled state changes.
    /// </summary>
    private static void SetButtonEnable(string id, bool val) {
        GameObject gameObj = null;
        GameObject cameraGo = GameObject.Find("AutoAdjustingCamera");
        AutoAdjustingCamera cameraObj = cameraGo.GetComponent<AutoAdjustingCamera>();
        if (cameraObj.PlatformCamera == AutoAdjustingCamera.CameraType.iPadCamera) {
            gameObj = GameObject.Find(id + "iPad");
        } else {
            gameObj = GameObject.Find(id + "iPhone");
        }
        gameObj.GetComponent<Button>().SetEnabled(val);
    }
}
