/*
 * Runs the end-of-level screen as a frame-driven timeline on two timers. Start stops market and
 * port sounds, builds the message panel, the time sticker and the title text, fades out the level
 * music and starts the first timer. Update plays the end music once that timer passes 0.5, runs
 * the time-record and gold reveal at 3.7, and at 4.7 starts the second timer. After a further 0.5
 * the second timer records the level result with ProgressManager and spawns the continue button
 * and, in some cases, a retry button.
 */
using UnityEngine;

public class EndOfLevelHandler : MonoBehaviour
{
	Sprite mMessagePanel;
	Sprite mTimeSticker;
	Sprite mTimeGoldSticker;
	
	TextMesh mTitleText;
	TextMesh mTimeText;
	
	Timer mDelay = new Timer();
	Timer mDelayForButtons = new Timer();
	
	Button mContinueButton, mRetryButton;
	
	/// <summary>
	/// Both delays are measured on mDelay. The gold reveal sits in an else-if under the click
	/// check, so mGoldAnimationDelay must stay below mClickDelay or the reveal never runs.
	/// </summary>
	float mClickDelay = 4.7f;
	float mGoldAnimationDelay = 3.7f;
	bool mGoldAnimationStarted = false;
	
	bool wonWithGold;
	int levelTime;
	/// <summary>
	/// Guards the one-time button spawn, which also records level completion, so OnLevelCompleted
	/// runs once per screen.
	/// </summary>
	bool mButtonSpawned = false;
	
	int currentLevel;
	
	/// <summary>
	/// True once PlayBGM reports success; until then the end music is requested again every frame.
	/// </summary>
	bool mWalkLike = false;

    void Start()
    {
		EndOfLevelEstheticChanges();
		
		currentLevel = LoadLevelHelper.GetOrCreateParamObject().mLevelToLoad;
		
		mMessagePanel = SpriteSet.InstanciateSprite("EndOfLEvel");
		mMessagePanel.clientTransform.parent = gameObject.transform;
		mMessagePanel.clientTransform.localPosition = new Vector3(0f, 0f, 0f);
		mMessagePanel.SetDrawLayer(100);
		mMessagePanel.Transform();
		
		// A progress below 1 is what this screen treats as winning with gold; the elapsed time is
		// truncated toward zero to a whole number.
		wonWithGold = ResourceManager.Instance().GetProgress() < 1f;
		levelTime = (int)ResourceManager.Instance().GetElapedTime();
		
		mTimeSticker = SpriteSet.InstanciateSprite("CasualTime");
		mTimeSticker.clientTransform.parent = gameObject.transform;
		mTimeSticker.clientTransform.localPosition = new Vector3(0f, 0f, 0f);
		mTimeSticker.SetDrawLayer(101);
		mTimeSticker.Transform();
		
		InitText();
		
		// Panel, stickers and texts are placed at local offsets under this object, so moving it
		// moves the whole screen.
		gameObject.transform.position = new Vector3(512f, 200f, -720f);
		
		// mDelay drives the timeline; mDelayForButtons stays idle until the click delay starts it.
		mDelay.resetTime();
		mDelay.startTime();
		
		AudioManager.FadeOutAndDestroyBGM(0.5f);
    }
	
	private void OnDisable()
	{
		// IF FOR SOME REASON THE BGM WAS NOT DESTROYED, DESTROY IT
		AudioManager.FadeOutAndDestroyBGM(0.1f);
	}

    static Button.TextLabel CreateTextLabelForButton()
    {
        // Built fresh for each button; the caption is set after Init from localized text.
        Button.TextLabel textLabel = new Button.TextLabel();
        textLabel.characterSize = 28;
        textLabel.color = new Color(0.5686275f, 0.0627451f, 0.0627451f);
        textLabel.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
        textLabel.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlackPauseMenu");
        textLabel.position = new Vector2(0.0f, 0.0f);
        textLabel.pressedPositionScale = 0.9f;
        textLabel.pressedScale = 0.9f;
        textLabel.textFromLocal = false;
        return textLabel;
    }
	
	void Update()
	{
		mDelay.Update();
		mMessagePanel.Transform();
		mTimeSticker.Transform();
		
		mDelayForButtons.Update();
		
		// Fires once, 0.5 after mDelayForButtons is started at the click delay, so the buttons
		// appear about 5.2 into the screen.
		if (mDelayForButtons.getTime() >= 0.5f && !mButtonSpawned)
		{
			mDelayForButtons.resetTime();
			mDelayForButtons.stopTime();
			mButtonSpawned = true;
			
            WorldMapPageHandler.Instance().UpdateUnlockValue();
			
			// Records the result; the returned flag tells whether gold was newly unlocked, which
			// switches the button tags to the MetaGoal variants.
			bool goldJustUnlocked = ProgressManager.OnLevelCompleted(LoadLevelHelper.GetOrCreateParamObject().mLevelToLoad, wonWithGold, levelTime);
			
			string continueTag = "Continue";
			string retryTag = "Retry";
			
			if (goldJustUnlocked)
			{
				continueTag = "MetaGoalThenContinue";
				retryTag = "MetaGoalThenRetry";
			}
			
			// On level 12 with this ConfigSwitcher flag set, Continue leads to the survey screen,
			// the episode's gold-unlock flag is cleared and saved, and no retry button is made.
			// Otherwise a retry button appears only when gold was not just unlocked.
			if (ConfigSwitcher.IsPellaRaReviewBuild && currentLevel == 12)
			{
				continueTag = "SurveyScreen";
				SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.LastLevelGoldJustUnlocked = false;
				SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.Save();
			}
			else if (!goldJustUnlocked)
			{
				GameObject buttonObject = Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
				buttonObject.AddComponent<EndOfLevelButtonScript>();
				mRetryButton = buttonObject.GetComponent<Button>();
				// Retry sits left of the panel at center plus (-width/2 - 250, -20); with a width
				// of 400 that is 450 left of center and 20 down.
				mRetryButton.Init("button_up", "button_down", "button_over", "button_up", mMessagePanel.GetCenterPosition() + new Vector2(-mMessagePanel.width / 2.0f - 250.0f, -20.0f), retryTag, 0, true, false, false, string.Empty, string.Empty, CreateTextLabelForButton());
				mRetryButton.textLabel.Text = LocalizationManager.GetInstance().GetLocalizedText("RESTART").str;
				mRetryButton.DoesItsOwnRaycasting = true;
			}

			GameObject continueObject = Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
			continueObject.AddComponent<EndOfLevelButtonScript>();
			mContinueButton = continueObject.GetComponent<Button>();
			// Created in every case, at the panel's right edge: center plus (width/2, -20).
			mContinueButton.Init("button_up", "button_down", "button_over", "button_up", mMessagePanel.GetCenterPosition() + new Vector2(mMessagePanel.width / 2.0f, -20.0f), continueTag, 0, true, false, false, string.Empty, string.Empty, CreateTextLabelForButton());
			mContinueButton.textLabel.Text = LocalizationManager.GetInstance().GetLocalizedText("TITLE_MENU_CONTINUE").str;
			mContinueButton.DoesItsOwnRaycasting = true;
		}
		
		if (mDelay.getTime() >= mClickDelay)
		{
			// mDelay is reset and stopped here, handing the timeline over to mDelayForButtons.
			mDelayForButtons.startTime();
			mDelay.resetTime();
			mDelay.stopTime();
		}
		else if (mDelay.getTime() >= mGoldAnimationDelay && !mGoldAnimationStarted)
		{
			// Runs once: the time-record text is created transparent and the title gets a
			// one-second alpha tween; the gold effects follow only for a gold win.
			mGoldAnimationStarted = true;
			InitTimeRecordText();
			
			UnityTween timeTween = mTitleText.gameObject.AddComponent<UnityTween>();
			timeTween.alphas = new TweenAlphaObject[1];
			TweenAlphaObject titleTween = new TweenAlphaObject();
			titleTween.delay = 0f;
			titleTween.ease = Ease.EaseInSine;
			titleTween.totalTime = 1.0f;
			titleTween.tweenValue = 1.0f;
			timeTween.alphas[0] = titleTween;
			
			if (wonWithGold)
			{
				AudioManager.PlaySFX("16_medal_received");
		
				ResourceGUI rGui = GameObject.Find("ResourceGUI").GetComponent<ResourceGUI>();
				rGui.StartWonWithGoldAnimation();
				
				mTimeGoldSticker = SpriteSet.InstanciateSprite("GoldTime");
				mTimeGoldSticker.clientTransform.parent = gameObject.transform;
				// The gold sticker starts transparent and hidden, one unit lower in z than the
				// time sticker and on a higher draw layer, so the fade tweens can cross-fade the
				// two.
				mTimeGoldSticker.color = new Color(0f, 0f, 0f, 0f);
				mTimeGoldSticker.hidden = true;
				mTimeGoldSticker.SetCenterPosition(mTimeSticker.GetCenterPosition());
				mTimeGoldSticker.SetZ(mTimeSticker.GetZ() - 1.0f);
				mTimeGoldSticker.SetDrawLayer(102);
				mTimeGoldSticker.Transform();
				StartTimeStickerFade();
			}
		}
		else if (mDelay.getTime() >= mGoldAnimationDelay && mTimeGoldSticker != null)
		{
			// Unhides the gold sticker on the frames after it was created, once its fade is under
			// way.
			mTimeGoldSticker.hidden = false;
		}
		
		if (mDelay.getTime() >= 0.5f && !mWalkLike)
		{
			// Retried each frame until PlayBGM returns true.
			mWalkLike = AudioManager.PlayBGM("WalkLike");
		}
	}
	
	void InitText()
	{
		GameObject newTextObject = Instantiate(AssetLoader.Load<GameObject>("Prefabs/ButtonText")) as GameObject;
		
		StringSizePair spStart = LocalizationManager.GetInstance().GetLocalizedText("MISSION_COMPLETED");
		mTitleText = newTextObject.GetComponent<TextMesh>();
		mTitleText.renderer.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlackPauseMenu");
		mTitleText.renderer.material.color = GUIConstant.BROWN;
		mTitleText.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
        mTitleText.transform.parent = gameObject.transform;
		// The title sits 78 above the object's origin and is scaled by the localized string's font
		// scale.
		mTitleText.transform.localPosition = new Vector3(0f, 78f, 0f);
		mTitleText.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f) * spStart.FontScale();
		mTitleText.text = spStart.str;
	}
	
	void InitTimeRecordText()
	{
		GameObject newTextObject = Instantiate(AssetLoader.Load<GameObject>("Prefabs/ButtonText")) as GameObject;
		
		StringSizePair spStart = LocalizationManager.GetInstance().GetLocalizedText("TIME_RECORD");
		mTimeText = newTextObject.GetComponent<TextMesh>();
		mTimeText.renderer.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlackPauseMenu");
		Color newColor = GUIConstant.GOLDER;
		// Starts fully transparent; only StartTimeStickerFade, run for gold wins, fades it in, so
		// without gold it stays invisible as well as empty.
		newColor.a = 0.0f;
		mTimeText.renderer.material.color = newColor;
		mTimeText.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
        mTimeText.transform.parent = gameObject.transform;
		mTimeText.transform.localPosition = new Vector3(0f, -80f, 0f);
		mTimeText.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f) * spStart.FontScale();
		if (wonWithGold)
			mTimeText.text = spStart.str;
		else
			mTimeText.text = string.Empty;
	}
	
	void StartTimeStickerFade()
	{
		// Three one-second EaseInSine tweens run together: the gold sticker fades in, the plain
		// time sticker fades out, and the time-record text fades in. mTimeGoldSticker and
		// mTimeText must exist before this is called.
		UnityTween goldStickerTween = mTimeGoldSticker.GetGameObject().AddComponent<UnityTween>();
		goldStickerTween.spriteAlphas = new TweenSpriteAlphaObject[1];
		TweenSpriteAlphaObject alphaGoldStickerTween = new TweenSpriteAlphaObject(mTimeGoldSticker);
		alphaGoldStickerTween.delay = 0f;
		alphaGoldStickerTween.ease = Ease.EaseInSine;
		alphaGoldStickerTween.totalTime = 1.0f;
		alphaGoldStickerTween.tweenValue = 1.0f;
		goldStickerTween.spriteAlphas[0] = alphaGoldStickerTween;
		
		UnityTween timeStickerTween = mTimeSticker.GetGameObject().AddComponent<UnityTween>();
		timeStickerTween.spriteAlphas = new TweenSpriteAlphaObject[1];
		alphaGoldStickerTween = new TweenSpriteAlphaObject(mTimeSticker);
		alphaGoldStickerTween.delay = 0f;
		alphaGoldStickerTween.ease = Ease.EaseInSine;
		alphaGoldStickerTween.totalTime = 1.0f;
		alphaGoldStickerTween.tweenValue = 0f;
		timeStickerTween.spriteAlphas[0] = alphaGoldStickerTween;
		
		UnityTween timeTween = mTimeText.gameObject.AddComponent<UnityTween>();
		timeTween.alphas = new TweenAlphaObject[1];
		TweenAlphaObject titleTween = new TweenAlphaObject();
		titleTween.delay = 0f;
		titleTween.ease = Ease.EaseInSine;
		titleTween.totalTime = 1.0f;
		titleTween.tweenValue = 1.0f;
		timeTween.alphas[0] = titleTween;
	}
	
	static void EndOfLevelEstheticChanges()
	{
		// Instance() creates a manager if none exists, in which case there are no buildings to
		// silence.
		BuildingManager.Instance().StopAllMarketAndPortSounds();
	}
}
