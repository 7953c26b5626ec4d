/*
 * Builds and runs the in-level HUD. It has a top bar with gold, stone, worker, priest and joy
 * counts, a rotated level-time progress bar with a beetle sprite, a menu button, and a checklist
 * of the level's objectives. Init must run first: it creates every sprite and text mesh, places
 * them through PositionGUI for the current camera type, builds a checkbox, completion mark, label
 * and glow sprite for each objective, and registers OnScenarioEvent for tutorial arrows. Each
 * Update then refreshes counts from ResourceManager, shows feedback when an objective's completion
 * changes, and drives the timer color, the looping warning sound and the beetle tweens. The
 * mTimerSound and mBeetleTweenStarted fields keep the sound and the beetle animations from
 * starting more than once.
 */
#region

using System.Collections;

using UnityEngine;

#endregion

public class ResourceGUI : MonoBehaviour {
    private Sprite mLeftBackgroundSprite;
    private Sprite mMiddleBackgroundSprite;
    private Sprite mListBackgroundSprite;
    private Sprite mTimerBackgroundSprite;
    private Button mMenuButton;
    private Sprite mGoldSprite;
    private Sprite mStoneSprite;
    private Sprite mWorkerSprite;
    private Sprite mPriestSprite;
    private Sprite mJoySprite;
    private Sprite mBeetleTimerSprite;
    /// <summary>
    /// Stays null until TimeThresholdReached starts the loop. Once it is set, Update no longer
    /// calls TimeThresholdReached, so the loop and the pulse tween start only once.
    /// </summary>
    private AudioSource mTimerSound;
    private ProgressBar mLevelTimeProgressBar;
    private GameObject mLevelTimeProgressBarObject;
    private TextMesh mGoldText;
    private TextMesh mStoneText;
    private TextMesh mPriestText;
    private TextMesh mWorkerText;
    private TextMesh mJoyText;
    private TextMesh mObjectivesLabel;
    /// <summary>
    /// Maps each Objective to its "objective_completed" mark sprite, not to the empty checkbox
    /// sprite. The mark's hidden flag records whether the objective was completed when it was last
    /// checked.
    /// </summary>
    private Hashtable mCheckboxs = new Hashtable();
    /// <summary>
    /// Maps each Objective to its label TextMesh. PlayObjectiveCompleteFeedback uses the label to
    /// place the glow and to tween the label itself.
    /// </summary>
    private Hashtable mObjectivesText = new Hashtable();
    /// <summary>
    /// Maps each Objective to its glow sprite. InitObjectiveFeedback builds the glow hidden, and it
    /// stays hidden until the objective first completes.
    /// </summary>
    private Hashtable mObjectivesGlowSprite = new Hashtable();
    /// <summary>
    /// Update returns early until Init has set this flag, because every field it reads is created
    /// in Init.
    /// </summary>
    private bool mInitialized = false;
    /// <summary>
    /// Shared by TimeOverActions and StartWonWithGoldAnimation. Whichever runs first sets the flag,
    /// so the beetle gets at most one of the two exit animations.
    /// </summary>
    private bool mBeetleTweenStarted = false;
    /// <summary>
    /// Holds the spruce-up type whose icon is currently shown. It starts at the enum's default
    /// value, so the icon is rebuilt on the first Update if the manager reports another type.
    /// </summary>
    private CharacterType mCurrentSpruceUpIcon;

    /// <summary>
    /// Must be called once before the HUD works. Hashtable.Add throws if the same objective key is
    /// added twice, so a duplicate in the objective list would stop Init partway.
    /// </summary>
    public void Init() {
        mInitialized = true;
        var cam = AutoAdjustingCamera.LastInstance;

        // Instantiate the menu button
        var menuButtonGO = Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
        menuButtonGO.AddComponent<QuitToMenu>();
        mMenuButton = menuButtonGO.GetComponent<Button>();
		// Tablet values are the phone values shifted by (32, 64): 34 - 2 = 32 and 119 - 55 = 64.
		// PositionGUI later sets ScreenPosition to the same pair.
		Vector2 v;
		switch(cam.PlatformCamera)
		{
		case AutoAdjustingCamera.CameraType.Tablet:
			v = new Vector2(34.0f, 119.0f);
			break;
		case AutoAdjustingCamera.CameraType.Phone:
		default:
			v = new Vector2(2.0f, 55.0f);
			break;
		}
        var menuButtonLabel = new Button.TextLabel();
        menuButtonLabel.characterSize = 26;
        menuButtonLabel.color = new Color(Colors.rgb(125), Colors.rgb(5), Colors.rgb(0));
        menuButtonLabel.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
        menuButtonLabel.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
        menuButtonLabel.textFromLocal = true;
        menuButtonLabel.text = "MENU";
        mMenuButton.Init("menu_button", "menu_button_down", string.Empty, string.Empty, v, "quit_to_menu", 0, true, false, false, string.Empty, string.Empty, menuButtonLabel);
        // Extra margins passed to SetColliderResize: 20 at the top and bottom, and 10 on the left
        // and right.
        var colliderResize = new Button.ColliderResize();
        colliderResize.top = 20;
        colliderResize.bottom = 20;
        colliderResize.left = 10;
        colliderResize.right = 10;
        mMenuButton.SetColliderResize(colliderResize);

        // Init all the sprites
        mGoldSprite = SpriteSet.InstanciateSprite("gold_resource_icon");
        mStoneSprite = SpriteSet.InstanciateSprite("stone_resource_icon");
        mWorkerSprite = SpriteSet.InstanciateSprite("worker_resource_icon");
        mPriestSprite = SpriteSet.InstanciateSprite("priest_resource_icon");
        mJoySprite = SpriteSet.InstanciateSprite("joy_level_icon");

        mLeftBackgroundSprite = SpriteSet.InstanciateSprite("top_background_left");
        mMiddleBackgroundSprite = SpriteSet.InstanciateSprite("top_background_middle");
        mListBackgroundSprite = SpriteSet.InstanciateSprite("top_background_list");
        mTimerBackgroundSprite = SpriteSet.InstanciateSprite("top_background_timer");

        // Instantiate the level progress bar
        mLevelTimeProgressBarObject = Instantiate(AssetLoader.Load<GameObject>("GUI/ProgressBar")) as GameObject;
        mLevelTimeProgressBar = mLevelTimeProgressBarObject.GetComponent<ProgressBar>();
		
		mBeetleTimerSprite = SpriteSet.InstanciateSprite("Beetle_Timer");

		// The same (32, 64) tablet shift applies here: (6, 338) becomes (38, 402). PositionGUI
		// then overwrites the bar object's transform position.
		Vector2 a;
		switch(cam.PlatformCamera)
		{
		case AutoAdjustingCamera.CameraType.Tablet:
			a = new Vector2(6.0f+32.0f, 338.0f+64.0f);
			break;
		case AutoAdjustingCamera.CameraType.Phone:
		default:
			a = new Vector2(6.0f, 338.0f);
			break;
			
		}
        mLevelTimeProgressBar.Init("timer_background", "timer_progress_bar", "timer_ornement", a, new Vector2(6.0f, 4.0f), ProgressBar.Orientation.Horizontal, ProgressBar.Direction.Empty);
        // The bar reads its fill from ResourceManager.GetProgress. Update also treats
        // GetProgress() >= 1 as the end of the level time.
        mLevelTimeProgressBar.SetDelegate(ResourceManager.Instance().GetProgress);
        // Rotating 90 degrees about z turns the horizontally built bar so that it stands
        // vertically.
        mLevelTimeProgressBarObject.transform.eulerAngles = new Vector3(0.0f, 0.0f, 90.0f);

        // Position sprites in 3d space
        mLeftBackgroundSprite.SetDrawLayer(0);
        mMiddleBackgroundSprite.SetDrawLayer(0);
        mListBackgroundSprite.SetDrawLayer(1);
        mTimerBackgroundSprite.SetDrawLayer(0);
        mGoldSprite.SetDrawLayer(2);
        mStoneSprite.SetDrawLayer(2);
        mWorkerSprite.SetDrawLayer(2);
        mPriestSprite.SetDrawLayer(2);
        mJoySprite.SetDrawLayer(2);
        mBeetleTimerSprite.SetDrawLayer(7);

        // Init all text
        var gold = Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack")) as GameObject;
        mGoldText = gold.GetComponent<TextMesh>();
        mGoldText.transform.localScale = new Vector3(0.28f, 0.28f, 1.0f);

        var stone = Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack")) as GameObject;
        mStoneText = stone.GetComponent<TextMesh>();
        mStoneText.transform.localScale = new Vector3(0.28f, 0.28f, 1.0f);

        var priest = Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack")) as GameObject;
        mPriestText = priest.GetComponent<TextMesh>();
        mPriestText.transform.localScale = new Vector3(0.28f, 0.28f, 1.0f);

        var worker = Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack")) as GameObject;
        mWorkerText = worker.GetComponent<TextMesh>();
        mWorkerText.transform.localScale = new Vector3(0.28f, 0.28f, 1.0f);

        var joy = Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack")) as GameObject;
        mJoyText = joy.GetComponent<TextMesh>();
        mJoyText.transform.localScale = new Vector3(0.28f, 0.28f, 1.0f);

        var objectiveLabel = LocalizationManager.GetInstance().CreateTextMeshFromLocale("OBJECTIVES", "TextLithosBlack");
        mObjectivesLabel = objectiveLabel.GetComponent<TextMesh>();
        mObjectivesLabel.renderer.material.color = GUIConstant.GOLDER;

        // This call has to come before the objective loop, because the loop reads
        // mListBackgroundSprite.GetPosition() to place each row.
        PositionGUI();

        // Init the objectives labels
        var listPosition = 0;
		
        // Each objective adds one row, with rows 22 units apart. For the third objective,
        // listPosition is 2. Its label y is -listY - 27 - 44, and its checkbox y is listY + 32 +
        // 44. Sprite y and transform y have opposite signs, which is why the label's y is negated.
        foreach (var objective in ObjectiveManager.GetObjectives()) {
            var objectiveValueToComplete = objective.GetFirstRequiredValue();
            string label = objective.Description;
            // Picks the plural locale key when more than one unit is required. With a required
            // value of 3, the key becomes Description + "_PLU", and "%%" in the resulting text
            // becomes "3".
            if(objectiveValueToComplete > 1)
            {
                label = objective.Description + "_PLU";
            }

            var text = LocalizationManager.GetInstance().CreateTextMeshFromLocale(label, "TextLithosBlack");
            var objectLabel = text.GetComponent<TextMesh>();
            objectLabel.text = objectLabel.text.Replace("%%", objectiveValueToComplete.ToString());
            objectLabel.transform.position = new Vector3(mListBackgroundSprite.GetPosition().x + 33.0f + 23.0f, -mListBackgroundSprite.GetPosition().y - 27.0f + listPosition * -22, -620.0f);

            // Gives the objective a reference to its own label mesh.
            objective.textMesh = objectLabel;

            var checkboxSprite = SpriteSet.InstanciateSprite("objective_checkbox");
            checkboxSprite.SetDrawLayer(2);

            var objectiveCompletedSprite = SpriteSet.InstanciateSprite("objective_completed");
            objectiveCompletedSprite.SetDrawLayer(3);
            objectiveCompletedSprite.hidden = true;

            // Only the completion mark is stored. The plain checkbox sprite is placed here and not
            // referenced again by this class.
            mCheckboxs.Add(objective, objectiveCompletedSprite);

            checkboxSprite.SetPosition(new Vector2(mListBackgroundSprite.GetPosition().x + 31.0f, mListBackgroundSprite.GetPosition().y + 32.0f + listPosition * 22));

            objectiveCompletedSprite.SetPosition(new Vector2(mListBackgroundSprite.GetPosition().x + 32.0f, mListBackgroundSprite.GetPosition().y + 29.0f + listPosition * 22));
            checkboxSprite.SetZ(-620.0f);
            objectiveCompletedSprite.SetZ(-620.0f);

            mObjectivesText.Add(objective, objectLabel);
            mObjectivesGlowSprite.Add(objective, InitObjectiveFeedback());

            ++listPosition;
        }

        // Level 14 is the first level with a joy bar
        if (LevelLoader.Instance.GetCurrentLevel() < 13) {
            mJoySprite.hidden = true;
            mJoyText.renderer.enabled = false;
        }
        // Scenario begin events come back through OnScenarioEvent, which shows tutorial arrows on
        // HUD elements.
        ScenarioManager.RegisterBeginEvent(OnScenarioEvent);
    }

    /// <summary>
    /// These getters return icon centers for other code to use. GetWorkerPosition reads whichever
    /// worker, camel or elephant sprite CheckSpruceUpAndUpdateIcon last created.
    /// </summary>
    public Vector2 GetGoldPosition() {
        return mGoldSprite.GetCenterPosition();
    }

    public Vector2 GetStonePosition() {
        return mStoneSprite.GetCenterPosition();
    }

    public Vector2 GetJoyPosition() {
        return mJoySprite.GetCenterPosition();
    }

    public Vector2 GetWorkerPosition() {
        return mWorkerSprite.GetCenterPosition();
    }

    /// <summary>
    /// Creates a glow that starts hidden, fully transparent and with its tween disabled.
    /// PlayObjectiveCompleteFeedback shows it and starts the tween. The first entry fades alpha to
    /// 1 over 2 s with a bounce; the second has a 4 s delay and fades back to 0 over 2 s.
    /// </summary>
    private static Sprite InitObjectiveFeedback() {
        var feedbackSprite = SpriteSet.InstanciateSprite("objective_glow");
        feedbackSprite.hidden = true;
        feedbackSprite.SetZ(-620.0f);
        feedbackSprite.SetDrawLayer(6);
        // Zero alpha keeps the glow invisible until the fade-in raises it.
        feedbackSprite.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.0f));

        var unityTween = feedbackSprite.GetGameObject().AddComponent<UnityTween>();
        unityTween.spriteAlphas = new TweenSpriteAlphaObject[2];
        var spriteAlphaIn = new TweenSpriteAlphaObject(feedbackSprite);
        spriteAlphaIn.delay = 0.0f;
        spriteAlphaIn.ease = Ease.EaseOutBounce;
        spriteAlphaIn.totalTime = 2.0f;
        spriteAlphaIn.tweenValue = 1.0f;
        unityTween.spriteAlphas[0] = spriteAlphaIn;
        var spriteAlphaOut = new TweenSpriteAlphaObject(feedbackSprite);
        spriteAlphaOut.delay = 4.0f;
        spriteAlphaOut.ease = Ease.EaseInBounce;
        spriteAlphaOut.totalTime = 2.0f;
        spriteAlphaOut.tweenValue = 0.0f;
        unityTween.spriteAlphas[1] = spriteAlphaOut;
        unityTween.loopArray = false;
        unityTween.enabled = false;

        return feedbackSprite;
    }

    /// <summary>
    /// Stops the looping timer sound so it does not keep playing while this component is disabled.
    /// </summary>
    private void OnDisable() {
        if (mTimerSound != null)
            AudioManager.StopLoopingSFX(mTimerSound);
    }

    /// <summary>
    /// Events whose target is not a HUD target are ignored, and unknown target strings fall through
    /// the switch without effect. Each case looks up the "TutorialAnimation" object by name and
    /// shows an arrow offset from a HUD element. If that object is absent, GameObject.Find returns
    /// null and the GetComponent call throws.
    /// </summary>
    public void OnScenarioEvent(ScenarioManager.ScenarioEvent scenarioEvent) {
        var hud = scenarioEvent.Target as ScenarioManager.ScenarioAnimationTarget.HUD;
        if (hud == null) {
            return;
        }

        var cam = AutoAdjustingCamera.LastInstance;
        // For the resource targets, tablet positions add another 128 to y. For example, gold on
        // phone is (50, -10, -630) + (65, 85, 0) = (115, 75, -630). On tablet it is (82, -74) +
        // (65, 85) + (0, 128) = (147, 139).
        switch (hud.Target) {
            case "gold":
                {
                    var ta = GameObject.Find("TutorialAnimation").GetComponent<TutorialAnimation>();
					switch(cam.PlatformCamera)
					{
					case AutoAdjustingCamera.CameraType.Tablet:
                    	ta.DisplayTutorialAnimation(mGoldText.transform.position + new Vector3(65.0f, 85.0f, 0.0f) + new Vector3(0,128,0), TutorialAnimationType.arrow_on_top_up_left);
						break;
					case AutoAdjustingCamera.CameraType.Phone:
					default:
						ta.DisplayTutorialAnimation(mGoldText.transform.position + new Vector3(65.0f, 85.0f, 0.0f), TutorialAnimationType.arrow_on_top_up_left);
						break;
					}
                }
                break;

            case "stone":
                {
                    var ta = GameObject.Find("TutorialAnimation").GetComponent<TutorialAnimation>();
					switch(cam.PlatformCamera)
					{
					case AutoAdjustingCamera.CameraType.Tablet:
						ta.DisplayTutorialAnimation(mStoneText.transform.position + new Vector3(50.0f, 85.0f, 0.0f) + new Vector3(0,128,0), TutorialAnimationType.arrow_on_top_up_left);
						break;
					case AutoAdjustingCamera.CameraType.Phone:
					default:
						ta.DisplayTutorialAnimation(mStoneText.transform.position + new Vector3(50.0f, 85.0f, 0.0f), TutorialAnimationType.arrow_on_top_up_left);
						break;
					}
                }
                break;

            case "worker":
                {
                    var ta = GameObject.Find("TutorialAnimation").GetComponent<TutorialAnimation>();
					switch(cam.PlatformCamera)
					{
					case AutoAdjustingCamera.CameraType.Tablet:
						ta.DisplayTutorialAnimation(mWorkerText.transform.position + new Vector3(50.0f, 85.0f, 0.0f) + new Vector3(0,128,0), TutorialAnimationType.arrow_on_top_up_left);
						break;
					case AutoAdjustingCamera.CameraType.Phone:
					default:
						ta.DisplayTutorialAnimation(mWorkerText.transform.position + new Vector3(50.0f, 85.0f, 0.0f), TutorialAnimationType.arrow_on_top_up_left);
						break;
					}
                }
                break;

            case "priest":
                {
                    var ta = GameObject.Find("TutorialAnimation").GetComponent<TutorialAnimation>();
					switch(cam.PlatformCamera)
					{
					case AutoAdjustingCamera.CameraType.Tablet:
                    ta.DisplayTutorialAnimation(mPriestText.transform.position + new Vector3(50.0f, 85.0f, 0.0f) + new Vector3(0,128,0), TutorialAnimationType.arrow_on_top_up_left);
						break;
					case AutoAdjustingCamera.CameraType.Phone:
					default:
                    	ta.DisplayTutorialAnimation(mPriestText.transform.position + new Vector3(50.0f, 85.0f, 0.0f), TutorialAnimationType.arrow_on_top_up_left);
						break;
					}
                }
                break;

            case "joy":
                {
                    var ta = GameObject.Find("TutorialAnimation").GetComponent<TutorialAnimation>();
					switch(cam.PlatformCamera)
					{
					case AutoAdjustingCamera.CameraType.Tablet:
                    	// The joy arrow uses a different arrow type per platform: arrow_up_left on
                    	// tablet and arrow_on_top_up_right on phone.
                    	ta.DisplayTutorialAnimation(mJoyText.transform.position + new Vector3(-60.0f, 90.0f, 0.0f) + new Vector3(0,128,0), TutorialAnimationType.arrow_up_left);
						break;
					case AutoAdjustingCamera.CameraType.Phone:
					default:
						ta.DisplayTutorialAnimation(mJoyText.transform.position + new Vector3(-60.0f, 90.0f, 0.0f), TutorialAnimationType.arrow_on_top_up_right);
						break;
					}
                }
                break;

            case "timebar":
                {
                    var ta = GameObject.Find("TutorialAnimation").GetComponent<TutorialAnimation>();
                    // The timebar cases have no platform branch. They offset from the progress
                    // bar's ScreenPosition, which is already platform dependent.
                    ta.DisplayTutorialAnimation(mLevelTimeProgressBar.ScreenPosition + new Vector2(38.0f, -150.0f), TutorialAnimationType.arrow_on_top_up_left);
                }
                break;

            case "timebarbonus":
                {
                    var ta = GameObject.Find("TutorialAnimation").GetComponent<TutorialAnimation>();
                    ta.DisplayTutorialAnimation(mLevelTimeProgressBar.ScreenPosition + new Vector2(42.0f, 55.0f), TutorialAnimationType.arrow_on_top_up_left);
                }
                break;

            case "objectives":
                {
                    var ta = GameObject.Find("TutorialAnimation").GetComponent<TutorialAnimation>();
                    // Anchored to the center of the objective list background, with the arrow
                    // pointing up and to the right.
                    ta.DisplayTutorialAnimation(mListBackgroundSprite.GetCenterPosition() + new Vector2(-120.0f, 57.0f), TutorialAnimationType.arrow_on_top_up_right);
                }
                break;
        }
    }

    /// <summary>
    /// The order within a frame: counts, then objective marks and glows, then timer sound and
    /// color, then the worker icon.
    /// </summary>
    private void Update() {
        if (!mInitialized)
            return;

        UpdateResourceCount();

        mBeetleTimerSprite.Transform();

        // Check Objective completion state
        foreach (Objective objective in ObjectiveManager.GetObjectives()) {
            // The objective's completion equals the mark's hidden flag only when the two disagree.
            // A newly completed objective (true, hidden true) shows its mark and plays feedback.
            // An objective that becomes incomplete again hides its mark without feedback.
            if(objective.IsCompleted() == ((Sprite)mCheckboxs[objective]).hidden)
            {
                ((Sprite)mCheckboxs[objective]).hidden = !objective.IsCompleted();
                if (objective.IsCompleted()) {
                    PlayObjectiveCompleteFeedback((TextMesh)mObjectivesText[objective], (Sprite)mObjectivesGlowSprite[objective]);
                }
            }

            // Transform is called each frame only on glow sprites that are visible.
            if(((Sprite)mObjectivesGlowSprite[objective]).hidden == false)
                ((Sprite)mObjectivesGlowSprite[objective]).Transform();
        }

        // The sound is stopped but mTimerSound stays set, so the threshold branch below does not
        // restart it while a scenario is shown.
        if (ScenarioManager.ScenarioDisplayed && mTimerSound != null) {
            mTimerSound.Stop();
        }

        // Time over takes precedence over the warning threshold. TimeOverActions runs every frame
        // from then on but acts only once, because of mBeetleTweenStarted.
        if (ResourceManager.Instance().GetProgress() >= 1.0f) {
            if (mTimerSound != null)
                mTimerSound.Stop();

            TimeOverActions();
        }
        else if (ResourceManager.Instance().IsSoundThresholdReached() && mTimerSound == null) {
            TimeThresholdReached();
        }
        // The bar color is reset every frame: gray while time is stopped, red past the sound
        // threshold, otherwise none.
        if (!ResourceManager.Instance().IsTimeRunning()) {
            mLevelTimeProgressBar.ChangeColor(ProgressBar.BarColor.gray);

        }
        else if (ResourceManager.Instance().IsSoundThresholdReached()) {
            mLevelTimeProgressBar.ChangeColor(ProgressBar.BarColor.red);
        }
        else {
            mLevelTimeProgressBar.ChangeColor(ProgressBar.BarColor.none);
        }

        // Completing the level silences the warning loop. mTimerSound is left non-null, so the
        // loop is not restarted.
        if (ObjectiveManager.LevelCompleted && mTimerSound != null)
            mTimerSound.Stop();

        CheckSpruceUpAndUpdateIcon();
    }

    /// <summary>
    /// Starts the looping warning sound, turns the bar red and makes the beetle pulse. It scales to
    /// 1.1 over 0.25 s, then back to 1.0 over 0.25 s after a 0.25 s delay, with loopArray set.
    /// </summary>
    private void TimeThresholdReached() {
        mTimerSound = AudioManager.PlayLoopingSFX("60_temps_ecoule(loop)");
        mLevelTimeProgressBar.ChangeColor(ProgressBar.BarColor.red);
        var unityTween = mBeetleTimerSprite.GetGameObject().AddComponent<UnityTween>();
        unityTween.scales = new TweenScaleObject[2];
        var scaleIn = new TweenScaleObject();
        scaleIn.delay = 0.0f;
        scaleIn.ease = Ease.EaseOutSine;
        scaleIn.totalTime = 0.25f;
        scaleIn.tweenValue = new Vector3(1.1f, 1.1f, 1.1f);
        unityTween.scales[0] = scaleIn;
        var scaleOut = new TweenScaleObject();
        scaleOut.delay = 0.25f;
        scaleOut.ease = Ease.EaseInSine;
        scaleOut.totalTime = 0.25f;
        scaleOut.tweenValue = new Vector3(1.0f, 1.0f, 1.0f);
        unityTween.scales[1] = scaleOut;
        unityTween.loopArray = true;
    }

    /// <summary>
    /// Rebuilds the worker icon only when the spruce-up type changes. It saves the old sprite's
    /// position, frees it, creates the icon for the new type, and restores the position, z and draw
    /// layer. That keeps GetWorkerPosition and the layout stable.
    /// </summary>
    void CheckSpruceUpAndUpdateIcon() {
        if(mCurrentSpruceUpIcon != CharacterManager.Instance().GetCurrentSpruceType()) {
            mCurrentSpruceUpIcon = CharacterManager.Instance().GetCurrentSpruceType();

            Vector2 initialPosition = mWorkerSprite.GetPosition();
            mWorkerSprite.FreeSprite();
            if(mCurrentSpruceUpIcon == CharacterType.CharacterType_Worker) {
                mWorkerSprite = SpriteSet.InstanciateSprite("worker_resource_icon");
            }
            else if(mCurrentSpruceUpIcon == CharacterType.CharacterType_Camel) {
                mWorkerSprite = SpriteSet.InstanciateSprite("camel_resource_icon");
            }
            else if(mCurrentSpruceUpIcon == CharacterType.CharacterType_Elephant) {
                mWorkerSprite = SpriteSet.InstanciateSprite("elephant_resource_icon");
            }

            mWorkerSprite.SetPosition(initialPosition);
            mWorkerSprite.SetZ(-620.0f);
            mWorkerSprite.SetDrawLayer(2);
        }
    }

    /// <summary>
    /// Runs its body once. It plays the time-up sound and adds a tween that shrinks the beetle to
    /// scale 0 while fading its alpha to 0, both over 0.75 s.
    /// </summary>
    private void TimeOverActions() {
        if (!mBeetleTweenStarted)
        {
            AudioManager.PlaySFX("60_temps_ecoule");
            mBeetleTweenStarted = true;
            var unityTween = mBeetleTimerSprite.GetGameObject().AddComponent<UnityTween>();
            unityTween.scales = new TweenScaleObject[1];
            var scaleOut = new TweenScaleObject();
            scaleOut.delay = 0.0f;
            scaleOut.ease = Ease.EaseOutSine;
            scaleOut.totalTime = 0.75f;
            scaleOut.tweenValue.x = 0.0f;
            scaleOut.tweenValue.y = 0.0f;
            scaleOut.tweenValue.z = 0.0f;
            unityTween.scales[0] = scaleOut;
            unityTween.spriteAlphas = new TweenSpriteAlphaObject[1];
            var sprite = new TweenSpriteAlphaObject(mBeetleTimerSprite);
            sprite.delay = 0.0f;
            sprite.ease = Ease.EaseOutSine;
            sprite.totalTime = 0.75f;
            sprite.tweenValue = 0.0f;
            unityTween.spriteAlphas[0] = sprite;
        }
    }

    /// <summary>
    /// Shares mBeetleTweenStarted with TimeOverActions, so it does nothing if time ran out first.
    /// Otherwise the beetle grows to 1.5 on x and y while fading out over 0.75 s, with no sound.
    /// </summary>
    public void StartWonWithGoldAnimation()
    {
        if (!mBeetleTweenStarted)
        {
            mBeetleTweenStarted = true;
            var unityTween = mBeetleTimerSprite.GetGameObject().AddComponent<UnityTween>();
            unityTween.scales = new TweenScaleObject[1];
            var scaleOut = new TweenScaleObject();
            scaleOut.delay = 0.0f;
            scaleOut.ease = Ease.EaseOutSine;
            scaleOut.totalTime = 0.75f;
            scaleOut.tweenValue.x = 1.5f;
            scaleOut.tweenValue.y = 1.5f;
            scaleOut.tweenValue.z = 1.0f;
            unityTween.scales[0] = scaleOut;
            unityTween.spriteAlphas = new TweenSpriteAlphaObject[1];
            var sprite = new TweenSpriteAlphaObject(mBeetleTimerSprite);
            sprite.delay = 0.0f;
            sprite.ease = Ease.EaseInSine;
            sprite.totalTime = 0.75f;
            sprite.tweenValue = 0.0f;
            unityTween.spriteAlphas[0] = sprite;
        }

    }

    /// <summary>
    /// Places the glow just left of and above the label, using the label's renderer bounds. For a
    /// center of (300, -100) and a size of (80, 20), x = 300 - 40 - 10 = 250 and y = 100 - 10 - 15
    /// = 75. The y is negated into sprite coordinates.
    /// </summary>
    private static void PlayObjectiveCompleteFeedback(TextMesh text, Sprite sprite) {
        var pos = text.renderer.bounds.center;
        sprite.SetPosition(new Vector2(pos.x - text.renderer.bounds.size.x / 2 - 10.0f, -pos.y - text.renderer.bounds.size.y / 2 - 15.0f));
        sprite.SetZ(-620.0f);

        sprite.hidden = false;
        var unityTweenLabel = sprite.GetGameObject().GetComponent<UnityTween>();
        unityTweenLabel.enabled = true;
        unityTweenLabel.Start();

        // Reuses a UnityTween already on the label if there is one, replacing its scale and
        // position arrays instead of adding a second component.
        var objectiveTextTweenScale = text.gameObject.GetComponent<UnityTween>();
        if (objectiveTextTweenScale == null) {
            objectiveTextTweenScale = text.gameObject.AddComponent<UnityTween>();
        }
        objectiveTextTweenScale.scales = new TweenScaleObject[2];
        var scaleIn = new TweenScaleObject();
        scaleIn.delay = 0.5f;
        scaleIn.ease = Ease.EaseOutBounce;
        scaleIn.totalTime = 1.0f;
        // After a 0.5 s delay the label grows to 1.1 times its current scale. The second entry
        // restores the scale captured here after a 4 s delay.
        scaleIn.tweenValue = new Vector3(text.transform.localScale.x * 1.1f, text.transform.localScale.y * 1.1f, text.transform.localScale.z * 1.1f);
        objectiveTextTweenScale.scales[0] = scaleIn;
        var scaleOut = new TweenScaleObject();
        scaleOut.delay = 4.0f;
        scaleOut.ease = Ease.EaseOutBounce;
        scaleOut.totalTime = 1.0f;
        scaleOut.tweenValue = text.transform.localScale;
        objectiveTextTweenScale.scales[1] = scaleOut;

        objectiveTextTweenScale.positions = new TweenPositionObject[2];
        var scaleIn2 = new TweenPositionObject();
        scaleIn2.delay = 0.5f;
        scaleIn2.ease = Ease.EaseOutBounce;
        scaleIn2.totalTime = 1.0f;
        // The position tween moves the label 2 units up in local y, then back to the local
        // position captured here.
        scaleIn2.tweenValue = new Vector3(text.transform.localPosition.x, text.transform.localPosition.y + 2.0f, text.transform.localPosition.z);
        objectiveTextTweenScale.positions[0] = scaleIn2;
        var scaleOut2 = new TweenPositionObject();
        scaleOut2.delay = 4.0f;
        scaleOut2.ease = Ease.EaseOutBounce;
        scaleOut2.totalTime = 1.0f;
        scaleOut2.tweenValue = text.transform.localPosition;
        objectiveTextTweenScale.positions[1] = scaleOut2;
    }

    /// <summary>
    /// Priest and worker counts show available over total, for example "2/5". Gold, stone and joy
    /// show their raw values.
    /// </summary>
    private void UpdateResourceCount() {
        mGoldText.text = ResourceManager.Instance().GetGold().ToString();
        mStoneText.text = ResourceManager.Instance().GetStone().ToString();
        mPriestText.text = ResourceManager.Instance().GetAvailablePriests() + "/" + ResourceManager.Instance().GetPriests();
        mWorkerText.text = ResourceManager.Instance().GetAvailableBuilders() + "/" + ResourceManager.Instance().GetBuilders();
        mJoyText.text = ResourceManager.Instance().GetJoy().ToString();
    }

    /// <summary>
    /// Most tablet coordinates are the phone ones shifted by (32, 64). For example, the gold text
    /// moves from (50, -10) to (82, -74). Sprite positions use positive y, while TextMesh
    /// transforms use negative y. The list background is right-aligned on a 1024-wide layout: with
    /// a width of 300 it sits at x = 692 on tablet and 724 on phone.
    /// </summary>
    public void PositionGUI(AutoAdjustingCamera.CameraType type) {
		if(type == AutoAdjustingCamera.CameraType.Tablet)
		{                                         
			mLeftBackgroundSprite.SetPosition(32.0f, 64.0f);
            mMiddleBackgroundSprite.SetPosition(136.0f, 64.0f);
            mTimerBackgroundSprite.SetPosition(32.0f, 164.0f);
            mListBackgroundSprite.SetPosition(1024.0f - mListBackgroundSprite.width - 32.0f, 64.0f);
			
			mLevelTimeProgressBarObject.transform.position = new Vector2(38.0f, -399.0f);
			
			mMenuButton.ScreenPosition = new Vector2(34.0f, 119.0f);
			
			mGoldSprite.SetPosition(37.0f, 66.0f);
			mGoldText.transform.position = new Vector3(82.0f, -74.0f, -630);

			mStoneSprite.SetPosition(171.0f, 64.0f);
			mStoneText.transform.position = new Vector3(209.0f, -74.0f, -630) ;
			
			mWorkerSprite.SetPosition(296.0f, 61.0f);
			mWorkerText.transform.position = new Vector3(350.0f, -74.0f, -630);
			
			mPriestSprite.SetPosition(423.0f, 62.0f);
			mPriestText.transform.position = new Vector3(472.0f, -74.0f, -630);
			
			mJoySprite.SetPosition(551.0f, 64.0f);
			mJoyText.transform.position = new Vector3(605.0f, -74.0f, -630);
			
            // The objectives label sits 33 units in from the list background's left edge on both
            // platforms. Its y is 0 on phone and -64 on tablet.
            mObjectivesLabel.transform.position = new Vector3(1024.0f - mListBackgroundSprite.width + 33.0f - 32.0f, -64.0f, -630.0f);
            mBeetleTimerSprite.SetPosition(15.0f, 393.0f);
		}
		else
		{
			mLeftBackgroundSprite.SetPosition(0.0f, 0.0f);
            mMiddleBackgroundSprite.SetPosition(104.0f, 0.0f);
            mTimerBackgroundSprite.SetPosition(0.0f, 100.0f);
            mListBackgroundSprite.SetPosition(1024.0f - mListBackgroundSprite.width, 0.0f);
			
			mLevelTimeProgressBarObject.transform.position = new Vector2(6.0f, -333.0f);
			
			mMenuButton.ScreenPosition = new Vector2(2.0f, 55.0f);
			
			mGoldSprite.SetPosition(5.0f, 0.0f);
			mGoldText.transform.position = new Vector3(50.0f, -10.0f, -630);
	
			mStoneSprite.SetPosition(136.0f, 0.0f);
			mStoneText.transform.position = new Vector3(177.0f, -10.0f, -630) ;
			
			mWorkerSprite.SetPosition(264.0f, 0.0f);
			mWorkerText.transform.position = new Vector3(318.0f, -10.0f, -630);
			
			mPriestSprite.SetPosition(391.0f, 0.0f);
			mPriestText.transform.position = new Vector3(440.0f, -10.0f, -630);
			
			mJoySprite.SetPosition(519.0f, 0.0f);
			mJoyText.transform.position = new Vector3(573.0f, -10.0f, -630);
			
            mObjectivesLabel.transform.position = new Vector3(1024.0f - mListBackgroundSprite.width + 33.0f, 0.0f, -630.0f);
            mBeetleTimerSprite.SetPosition(-17.0f, 329.0f);
		}
		
		
        // All HUD sprites share z = -620, and the count texts use -630. Objective rows and a
        // rebuilt worker icon are set to the same -620.
        mLeftBackgroundSprite.SetZ(-620.0f);
        mMiddleBackgroundSprite.SetZ(-620.0f);
        mListBackgroundSprite.SetZ(-620.0f);
        mTimerBackgroundSprite.SetZ(-620.0f);
        mGoldSprite.SetZ(-620.0f);
        mStoneSprite.SetZ(-620.0f);
        mWorkerSprite.SetZ(-620.0f);
        mPriestSprite.SetZ(-620.0f);
        mJoySprite.SetZ(-620.0f);
        mBeetleTimerSprite.SetZ(-620.0f);
    }

    /// <summary>
    /// Uses the most recent AutoAdjustingCamera to pick the layout. Init calls it before building
    /// the objective rows.
    /// </summary>
    public void PositionGUI() {
        var cam = AutoAdjustingCamera.LastInstance;
        PositionGUI(cam.PlatformCamera);
    }
}
