/*
 * Shows the player's city built from gold earned: each gold advances one step of a fixed unlock
 * sequence that raises one spot to its next building tier. The current tier of every spot is
 * drawn, along with a pulsing, faded preview of the final tier for spots not yet at their top
 * tier. Start reads and clears the save's just-earned flag, builds the sprites, creates the stone
 * panel, labels and button, and then picks a state. When a gold was just earned, or the game was
 * finished and the pyramid not yet shown, the state machine runs StateWait, then
 * StateProcessUnlock (animation and crossfade), then StateWaitForClickToContinueAfterUnlock, which
 * loads the next scene; otherwise StateWaitForExit simply enables the button. All states share the
 * sprite sets, mUnlockedSprite, mPreviousSprite and lastUnlocked through the owning component.
 */
using System.Collections.Generic;
using UnityEngine;

public class MetaGoalGUI : MonoBehaviour
{
	/// <summary>
	/// Timings are compared against Timer.getTime(); WAIT_TIME_AFTER_UNLOCK_PROCESS also sets the
	/// locked-sprite pulse timing in StartLockedTween.
	/// </summary>
	private const float WAIT_TIME_BEFORE_UNLOCK_PROCESS = 0.5f;
	private const float WAIT_TIME_DURING_UNLOCK_PROCESS = 5.0f;
	private const float WAIT_TIME_AFTER_UNLOCK_PROCESS = 2.5f;
	private const float UNLOCK_FADE_TIME = 1.0f;
	
	/// <summary>
	/// Starts as a no-op state so the first ChangeState in Start can call LeaveState without a null
	/// case.
	/// </summary>
	private State mCurrentState = new StateNull();
	/// <summary>
	/// Current-tier sprites of every spot except the one being animated; ClearSprite frees them.
	/// </summary>
	private HashSet<Sprite> mSprites = new HashSet<Sprite>();
	/// <summary>
	/// Final-tier previews of spots below their top tier, drawn one layer above the current tier
	/// and pulsed by StartLockedTween.
	/// </summary>
	private HashSet<Sprite> mLockedSprites = new HashSet<Sprite>();
	private Button continueButton;

	/// <summary>
	/// Copy taken in Start before the saved flag is cleared, so the unlock sequence plays on this
	/// visit only.
	/// </summary>
	private bool LastLevelGoldJustUnlocked;
	private bool mGameFinishedUnlock;
	private int mUnlockCount = 0;

	private Sprite mStoneGUI;
	private TextLabel mCityNameLabel;
	private TextLabel mUnlockCountLabel;	
	private Sprite mPreviousSprite;
	/// <summary>
	/// Set only by InitSpriteArray when the last unlocked spot matches and an unlock is being
	/// shown; the unlock states read its position, size and alpha.
	/// </summary>
	private Sprite mUnlockedSprite;

	/// <summary>
	/// Spot of the last UnlockOrder entry covered by mUnlockCount, Pyramid on a first game-finished
	/// visit, or None when the count is zero or below.
	/// </summary>
	private SpotEnum lastUnlocked;

	/// <summary>
	/// Rows are looked up by (int)SpotEnum, so row order must follow the enum; each row lists a
	/// spot's tiers from first to last. Arguments are sprite name, position, z offset and an
	/// optional draw layer.
	/// </summary>
	private readonly List<MetaGoalUnlock[]> Spots = new List<MetaGoalUnlock[]>()
	{
		new MetaGoalUnlock[] { new MetaGoalUnlock("Simple_Hut1",           new Vector2(262, 367), 5), new MetaGoalUnlock("Embellished_Villa1",    new Vector2(262, 369), 5), new MetaGoalUnlock("Luxurious_Palace1",    new Vector2(262, 369), 5) },
		new MetaGoalUnlock[] { new MetaGoalUnlock("Simple_Hut2",           new Vector2(410, 321), 6), new MetaGoalUnlock("Embellished_Villa2",    new Vector2(410, 321), 6), new MetaGoalUnlock("Luxurious_Palace2",    new Vector2(410, 321), 6) },
		new MetaGoalUnlock[] { new MetaGoalUnlock("Simple_Hut3",           new Vector2(594, 317), 8), new MetaGoalUnlock("Embellished_Villa3",    new Vector2(594, 317), 8), new MetaGoalUnlock("Luxurious_Palace3",    new Vector2(594, 317), 8) },
		new MetaGoalUnlock[] { new MetaGoalUnlock("Simple_Hut4",           new Vector2(726, 466), 5), new MetaGoalUnlock("Embellished_Villa4",    new Vector2(726, 466), 5), new MetaGoalUnlock("Luxurious_Palace4",    new Vector2(726, 466), 5) },
		new MetaGoalUnlock[] { new MetaGoalUnlock("Simple_Hut5",           new Vector2(569, 481), 9), new MetaGoalUnlock("Embellished_Villa5",    new Vector2(569, 480), 9), new MetaGoalUnlock("Luxurious_Palace5",    new Vector2(569, 480), 9) },
		new MetaGoalUnlock[] { new MetaGoalUnlock("Simple_Hut6",           new Vector2(246, 519), 9, 1), new MetaGoalUnlock("Embellished_Villa6",    new Vector2(246, 519), 9, 1), new MetaGoalUnlock("Luxurious_Palace6",    new Vector2(246, 519), 9, 1) },
		new MetaGoalUnlock[] { new MetaGoalUnlock("Simple_Hut7",           new Vector2(132, 459), 8), new MetaGoalUnlock("Embellished_Villa7",    new Vector2(132, 459), 8), new MetaGoalUnlock("Luxurious_Palace7",    new Vector2(132, 459), 8) },
		new MetaGoalUnlock[] { new MetaGoalUnlock("Simple_Sanctuary",      new Vector2(668, 329), 9, 1), new MetaGoalUnlock("Embellished_Sanctuary", new Vector2(668, 329), 9, 1), new MetaGoalUnlock("Luxurious_Sanctuary", new Vector2(668, 329), 9, 1) },
		new MetaGoalUnlock[] { new MetaGoalUnlock("Primitive_Road",        new Vector2(  16, 390), 0), new MetaGoalUnlock("Stone_Road",           new Vector2(  16, 390), 0) },
		new MetaGoalUnlock[] { new MetaGoalUnlock("Primitive_Fountain",    new Vector2(519, 433), 7), new MetaGoalUnlock("Magnificient_Fountain", new Vector2(519, 420), 7) },
		new MetaGoalUnlock[] { new MetaGoalUnlock("Simple_Market",         new Vector2(389, 445), 8, 1), new MetaGoalUnlock("Super_Market",          new Vector2(346, 441), 8, 1) },
		new MetaGoalUnlock[] { new MetaGoalUnlock("Simple_Port",           new Vector2( 98, 344), 4), new MetaGoalUnlock("Super_Port",            new Vector2(  98, 344), 4) },
		new MetaGoalUnlock[] { new MetaGoalUnlock("Palm_Trees1",           new Vector2( -10, 305), 2) },
		new MetaGoalUnlock[] { new MetaGoalUnlock("Obelix_Palm_Trees",     new Vector2( 863, 297), 7) },
		new MetaGoalUnlock[] { new MetaGoalUnlock("Oasis",                 new Vector2( 167, 592), 11, 1) },
		new MetaGoalUnlock[] { new MetaGoalUnlock("Palm_Trees2",           new Vector2(   0, 418), 12, 1) },
		new MetaGoalUnlock[] { new MetaGoalUnlock("Palm_Trees3",           new Vector2( 752, 000), 13, 1) },
		new MetaGoalUnlock[] { new MetaGoalUnlock("Statue1",               new Vector2( 593, 363), 10) },
		new MetaGoalUnlock[] { new MetaGoalUnlock("Statue2",               new Vector2( 480, 547), 6) },
		new MetaGoalUnlock[] { new MetaGoalUnlock("Amon_Ra",               new Vector2(   0, -25), 0) },
		new MetaGoalUnlock[] { new MetaGoalUnlock("Pyramid",               new Vector2( 371,  95), 1, 1) }
	};

	/// <summary>
	/// Each entry covered by the gold count raises that spot by one tier, so a spot appears here as
	/// many times as its Spots row has tiers. With a count of 3, House2, House1 and House7 each
	/// reach tier 1 and lastUnlocked is House7.
	/// </summary>
	private readonly SpotEnum[] UnlockOrder = new SpotEnum[]
	{
		SpotEnum.House2, SpotEnum.House1, SpotEnum.House7, SpotEnum.House3, SpotEnum.House6, SpotEnum.House5, SpotEnum.House4,
		SpotEnum.Sanctuary, SpotEnum.Road, SpotEnum.Fountain, SpotEnum.Oasis,
		SpotEnum.House2, SpotEnum.House7, SpotEnum.PalmTrees1, SpotEnum.House1, SpotEnum.Market, SpotEnum.House4,
		SpotEnum.PalmTrees2, SpotEnum.House3, SpotEnum.House5, SpotEnum.House6, SpotEnum.Port, SpotEnum.Trees,
		SpotEnum.Sanctuary, SpotEnum.Road, SpotEnum.Market, SpotEnum.House3, SpotEnum.House4, SpotEnum.House6, SpotEnum.House5,
		SpotEnum.Sanctuary, SpotEnum.Port, SpotEnum.House1, SpotEnum.House7, SpotEnum.House2,
		SpotEnum.Statue2, SpotEnum.Statue1, SpotEnum.Fountain, SpotEnum.PalmTrees3, SpotEnum.AmonRa, SpotEnum.Pyramid
	};

	/// <summary>
	/// Leave runs before Enter so the old state's cleanup (for example unsubscribing the button)
	/// finishes first; states call this from their own Update.
	/// </summary>
	private void ChangeState(State newState)
	{
		if (mCurrentState != null)
			mCurrentState.LeaveState(this);
		mCurrentState = newState;
		if (mCurrentState != null)
			mCurrentState.EnterState(this);
	}

	/// <summary>
	/// Integer values index Spots; None is only used as the empty value of lastUnlocked.
	/// </summary>
	private enum SpotEnum
	{
		House1, House2, House3, House4, House5, House6, House7,
		Sanctuary, Road, Fountain, Market, Port, Trees, PalmTrees1, Oasis, PalmTrees2, PalmTrees3, Statue1, Statue2, AmonRa,
		Pyramid,
		Maximum = Pyramid,
		None = -1
	}

	void Start()
	{
		// The flag is read, cleared and saved right away so leaving the scene by any route does
		// not replay the unlock.
		LastLevelGoldJustUnlocked = SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.LastLevelGoldJustUnlocked;
		SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.LastLevelGoldJustUnlocked = false;
		SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.Save();
		ParamsObject ParamObject = LoadLevelHelper.GetOrCreateParamObject();
		mGameFinishedUnlock = ParamObject.mGameFinished;
		// Capped at the sequence length so InitSpriteArray never counts past the table.
		mUnlockCount = Mathf.Min(SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.GetGoldCount(), UnlockOrder.Length);
		// Must run before the branch below, because it creates mUnlockedSprite, and it must read
		// PyramidAlreadyUnlocked before that flag is set below.
		InitSpriteArray();
		CreateGUI();

		// A game-finished visit plays the unlock only the first time, while the pyramid is not yet
		// marked unlocked.
		if (LastLevelGoldJustUnlocked || (mGameFinishedUnlock && !SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.PyramidAlreadyUnlocked))
		{
			if (mGameFinishedUnlock)
			{
				SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.PyramidAlreadyUnlocked = true;
				SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.Save();
			}
			// Fully transparent so StateProcessUnlock can fade it in over the previous tier.
			mUnlockedSprite.SetColor(new Color(0, 0, 0, 0));
			ChangeState(new StateWait());
		}
		else
		{
			ChangeState(new StateWaitForExit());
		}

		// Sets every locked preview to alpha 0 so its pulse tween starts from invisible.
		UpdatePulse(0);
		StartLockedTween();
	}

	/// <summary>
	/// Rebuilds sprites from mUnlockCount, adding to the sprite sets without freeing what they
	/// already hold, so callers free old sprites first.
	/// </summary>
	public void InitSpriteArray()
	{
		// Tier count reached per spot; every spot in UnlockOrder gets an entry, even at zero, so
		// each one gets a locked preview.
		Dictionary<SpotEnum, int> spot = new Dictionary<SpotEnum, int>();
		lastUnlocked = SpotEnum.None;
		int index = 0;
		foreach (SpotEnum s in UnlockOrder)
		{
			if (!spot.ContainsKey(s))
				spot[s] = 0;
			if (index < mUnlockCount)
			{
				lastUnlocked = s;
				spot[s]++;
			}
			index++;
		}

		// The pyramid's tier comes from the game-finished state rather than the gold count.
		spot[SpotEnum.Pyramid] = (mGameFinishedUnlock || SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.PyramidAlreadyUnlocked) ? 1 : 0;
		if (mGameFinishedUnlock && !SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.PyramidAlreadyUnlocked)
			lastUnlocked = SpotEnum.Pyramid;

		foreach (KeyValuePair<SpotEnum, int> i in spot)
		{
			// Spots below their top tier get a preview of the last tier at odd layer
			// drawLayer*2+1.
			if (i.Value < Spots[(int)i.Key].Length)
			{
				MetaGoalUnlock unlock = Spots[(int)i.Key][Spots[(int)i.Key].Length - 1];
				Sprite sprite = SpriteSet.InstanciateSprite(unlock.mSpriteName);
				sprite.hidden = false;
				sprite.SetPosition(unlock.mPosition);
				sprite.SetZ(unlock.mZIndex);
				sprite.SetDrawLayer(unlock.mDrawLayer * 2 + 1);
				mLockedSprites.Add(sprite);
			}
			// A reached tier draws its current sprite at even layer drawLayer*2, below previews on
			// the same base layer.
			if (i.Value > 0)
			{
				MetaGoalUnlock unlock = Spots[(int)i.Key][i.Value - 1];
				Sprite sprite = SpriteSet.InstanciateSprite(unlock.mSpriteName);
				sprite.hidden = false;
				sprite.SetPosition(unlock.mPosition);
				sprite.SetZ(unlock.mZIndex);
				sprite.SetDrawLayer(unlock.mDrawLayer * 2);

				// The spot being unlocked moves to the odd layer so it draws over the previous
				// tier beneath it. Example: count 12 ends on the second House2 entry, so
				// Embellished_Villa2 is unlocked over Simple_Hut2.
				if (lastUnlocked == i.Key && (LastLevelGoldJustUnlocked || mGameFinishedUnlock))
				{
					mUnlockedSprite = sprite;
					sprite.SetDrawLayer(unlock.mDrawLayer * 2 + 1);

					// Only a second or higher tier has an earlier sprite to fade out; a first tier
					// fades in from nothing.
					if (i.Value > 1)
					{
						MetaGoalUnlock unlock2 = Spots[(int)i.Key][i.Value - 2];
						mPreviousSprite = SpriteSet.InstanciateSprite(unlock2.mSpriteName);
						mPreviousSprite.hidden = false;
						mPreviousSprite.SetPosition(unlock2.mPosition);
						mPreviousSprite.SetZ(unlock2.mZIndex);
						mPreviousSprite.SetDrawLayer(unlock2.mDrawLayer * 2);
					}
				}
				else
				{
					mSprites.Add(sprite);
				}
			}
		}
	}

	private void CreateGUI()
	{
		// Zero offset shared by all panel parts, so shifting it moves the panel as a whole.
		Vector2 offsetPosition = Vector2.zero;

		mStoneGUI = SpriteSet.InstanciateSprite("city_bottom_gui");
		mStoneGUI.hidden = false;
		mStoneGUI.SetPosition(new Vector2(352, 578) + offsetPosition);
		// Unlock z values run from -620 downward (up to -633 in the table), and the panel sits at
		// -650.
		mStoneGUI.SetZ(-650);
		mStoneGUI.SetDrawLayer(10);

		CreateCityNameLabel(offsetPosition);
		CreateUnlockProgressLabel(offsetPosition);
		CreateButton(offsetPosition);
	}

	/// <summary>
	/// The text is already localized, so textFromLocal is false to use it as given.
	/// </summary>
	private static Button.TextLabel CreateTextLabelForButton(StringSizePair locale)
	{
		Button.TextLabel textLabel = new Button.TextLabel();
		textLabel.characterSize = locale.fontSize;
		textLabel.text = locale.str;
		textLabel.color = GUIConstant.RED_GOLD_TIME;
		textLabel.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
		textLabel.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlackPauseMenu");
		textLabel.position = new Vector2(0, 0);
		textLabel.pressedPositionScale = 0.9f;
		textLabel.pressedScale = 0.9f;
		textLabel.textFromLocal = false;
		return textLabel;
	}

	private void CreateButton(Vector2 offset)
	{
		GameObject continueButtonObject = Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
		continueButtonObject.name = "BackButton";
		continueButton = continueButtonObject.GetComponent<Button>();
		continueButton.Init("worldmap_button_up",
							"worldmap_button_down",
							"worldmap_button_over",
							"worldmap_button_disable",
							new Vector2(396, 700) + offset,
							string.Empty,
							0,
							true,
							false,
							false,
							string.Empty,
							string.Empty,
							CreateTextLabelForButton(LocalizationManager.GetInstance().GetLocalizedText("CLICK_TO_CONTINUE_SHORT")));
		// After a completed level RayCasterManager casts no more, so the button casts for itself,
		// as the end-of-level buttons do.
		continueButton.DoesItsOwnRaycasting = true;
		// Stays disabled until a state enables it, so it cannot be clicked during the animation.
		continueButton.SetEnabled(false);
	}

	private void CreateCityNameLabel(Vector2 offset)
	{
		GameObject cityNameGO = new GameObject("CityNameLabel");
		// Label y is negated relative to sprite positions, so the offset's y is subtracted.
		cityNameGO.transform.position = new Vector3(765 + offset.x, -685 - offset.y, 0.0f);
		mCityNameLabel = cityNameGO.AddComponent<TextLabel>();

		string bbCodeString = string.Empty;
		bbCodeString = LocalizationManager.GetInstance().GetLocalizedText("META_GOAL_CITY_NAME").str;

		// "@@" in the localized string marks a line break and "%%" is replaced by the profile
		// name.
		bbCodeString = bbCodeString.Replace("@@", "\n");
		bbCodeString = bbCodeString.Replace("%%", SaveGameGlobals.Instance.CurrentProfile.ProfileName);

		mCityNameLabel.text = bbCodeString;
		mCityNameLabel.characterSize = 30;
		mCityNameLabel.textFromLocal = false;

		mCityNameLabel.textMeshPrefab = "Prefabs/MultiLineParagraphCenter";
		mCityNameLabel.material = Resources.Load("GUI/RedLithosFontBlack") as Material;
		mCityNameLabel.font = Resources.Load("GUI/LithosPro-Black") as Font;
		mCityNameLabel.color = GUIConstant.MY_CITY_ROCK_TEXT;

		mCityNameLabel.WrapText = false;
		mCityNameLabel.MaxWidth = 0;

		mCityNameLabel.Recreate();
	}

	private void CreateUnlockProgressLabel(Vector2 offset)
	{
		// Update finds this label by name to destroy it, so the name must stay the same.
		GameObject unlockCountGO = new GameObject("UnlockTotalLabel");
		unlockCountGO.transform.position = new Vector3(958 + offset.x, -719 - offset.y, 0.0f);
		mUnlockCountLabel = unlockCountGO.AddComponent<TextLabel>();
		mUnlockCountLabel.text = mUnlockCount + " / 40";
		mUnlockCountLabel.characterSize = 30;
		mUnlockCountLabel.textFromLocal = false;

		mUnlockCountLabel.textMeshPrefab = "Prefabs/ButtonText";
		mUnlockCountLabel.material = Resources.Load("GUI/RedLithosFontBlack") as Material;
		mUnlockCountLabel.font = Resources.Load("GUI/LithosPro-Black") as Font;
		mUnlockCountLabel.color = GUIConstant.MY_CITY_ROCK_TEXT;

		mUnlockCountLabel.WrapText = false;
		mUnlockCountLabel.MaxWidth = 0;

		mUnlockCountLabel.Recreate();
	}

	void Update()
	{
		// The state runs first, then the cheat keys; Q sets the count to zero, W adds one and E
		// removes one, with no clamping.
		mCurrentState.Update(this);
		if (ConfigSwitcher.IsCheatEnabled)
		{
			int oldUnlockCount = mUnlockCount;
			if (Input.GetKeyDown(KeyCode.Q))
				mUnlockCount = 0;
			if (Input.GetKeyDown(KeyCode.W))
				++mUnlockCount;
			if (Input.GetKeyDown(KeyCode.E))
				--mUnlockCount;
			if (oldUnlockCount != mUnlockCount)
			{
				// Every sprite set and both single sprites are freed before rebuilding, since
				// InitSpriteArray only adds.
				ClearSprite();
				foreach (Sprite sprite in mLockedSprites)
				{
					sprite.FreeSprite();
				}
				mLockedSprites.Clear();
				if (mUnlockedSprite != null) mUnlockedSprite.FreeSprite();
				mUnlockedSprite = null;
				if (mPreviousSprite != null) mPreviousSprite.FreeSprite();
				mPreviousSprite = null;
				InitSpriteArray();
				// A rebuild creates new previews, which need their alpha reset and their own
				// tweens.
				UpdatePulse(0);
				StartLockedTween();
				Destroy(GameObject.Find("UnlockTotalLabel"));
				CreateUnlockProgressLabel(Vector2.zero);
			}
		}
	}

	/// <summary>
	/// No clamping; a negative count simply leaves every spot at tier zero.
	/// </summary>
	public void ChangeUnlockCount(int variation)
	{
		mUnlockCount += variation;
	}

	public void ClearSprite()
	{
		foreach (Sprite sprite in mSprites)
		{
			sprite.FreeSprite();
		}
		mSprites.Clear();
	}

	public Vector2 GetUnlockedSpriteCenterPosition()
	{
		// Requires mUnlockedSprite, so it is only valid in the unlock path; the centre is shifted
		// 50 units along x.
		return mUnlockedSprite.GetCenterPosition() + new Vector2(50f, 0);
	}

	private Vector2 GetUnlockedSpriteSize()
	{
		return new Vector2(mUnlockedSprite.width, mUnlockedSprite.height);
	}

	/// <summary>
	/// Crossfades between tiers: at percent 0.25 the previous sprite has alpha 0.75 and the new one
	/// 0.25.
	/// </summary>
	public void UpdateUnlockedSpriteAlpha(float percent)
	{
		if (mPreviousSprite != null)
			mPreviousSprite.SetColor(new Color(0, 0, 0, 1.0f - percent));
		mUnlockedSprite.SetColor(new Color(0, 0, 0, percent));
	}

	public void UpdatePulse(float percent)
	{
		Color c = new Color(0, 0, 0, 0);
		foreach (Sprite sprite in mLockedSprites)
		{
			sprite.SetColor(c);
		}
	}

	/// <summary>
	/// Each call adds a new UnityTween component to each locked sprite, so it is run once per set
	/// of new previews.
	/// </summary>
	public void StartLockedTween()
	{
		foreach (Sprite sprite in mLockedSprites)
		{
			UnityTween tween = sprite.GetGameObject().AddComponent<UnityTween>();
			// Two looping alpha steps: delay 2.0 and duration 2.0 to alpha 0.1, then delay 4.0 and
			// duration 2.5 to alpha 0.
			tween.spriteAlphas = new TweenSpriteAlphaObject[2];

			TweenSpriteAlphaObject fadeTween = new TweenSpriteAlphaObject(sprite);
			fadeTween.delay = WAIT_TIME_AFTER_UNLOCK_PROCESS - 0.5f;
			fadeTween.ease = Ease.EaseInOutSine;
			fadeTween.totalTime = WAIT_TIME_AFTER_UNLOCK_PROCESS - 0.5f;
			fadeTween.tweenValue = 0.1f;
			tween.spriteAlphas[0] = fadeTween;

			fadeTween = new TweenSpriteAlphaObject(sprite);
			fadeTween.delay = WAIT_TIME_AFTER_UNLOCK_PROCESS + 1.5f;
			fadeTween.ease = Ease.EaseInOutSine;
			fadeTween.totalTime = WAIT_TIME_AFTER_UNLOCK_PROCESS;
			fadeTween.tweenValue = 0.0f;
			tween.spriteAlphas[1] = fadeTween;
			tween.loopArray = true;
			tween.Start();
		}
	}

	/// <summary>
	/// One tier of one spot: its sprite name, position, z and base draw layer.
	/// </summary>
	private class MetaGoalUnlock
	{
		public string mSpriteName;
		public Vector2 mPosition;
		public int mZIndex;
		public int mDrawLayer;

		public MetaGoalUnlock(string spriteName, Vector2 position, int zIndex)
		{
			mSpriteName = spriteName;
			mPosition = position;
			// Z offset made negative from -620: zIndex 5 gives -625.
			mZIndex = -620 - zIndex;
		}

		/// <summary>
		/// Without this constructor mDrawLayer stays 0, so InitSpriteArray uses layers 0 and 1;
		/// layer 1 gives 2 and 3.
		/// </summary>
		public MetaGoalUnlock(string spriteName, Vector2 position, int zIndex, int drawLayer) : this(spriteName, position, zIndex)
		{
			mDrawLayer = drawLayer;
		}
	}

	/// <summary>
	/// Each method receives the owning GUI so nested states can reach its private fields and switch
	/// states.
	/// </summary>
	private interface State
	{
		void EnterState(MetaGoalGUI eh);
		void Update(MetaGoalGUI eh);
		void LeaveState(MetaGoalGUI eh);
	}

	private class StateNull : State
	{
		public StateNull()
		{
		}

		public void EnterState(MetaGoalGUI eh)
		{
		}

		public void Update(MetaGoalGUI eh)
		{
		}

		public void LeaveState(MetaGoalGUI eh)
		{
		}
	}

	/// <summary>
	/// Short pause before the unlock animation starts.
	/// </summary>
	private class StateWait : State
	{
		Timer stateTimer = new Timer();

		public StateWait()
		{
		}

		public void EnterState(MetaGoalGUI eh)
		{
			stateTimer.resetTime();
			stateTimer.startTime();
		}

		public void Update(MetaGoalGUI eh)
		{
			stateTimer.Update();
			// After more than 0.5 the unlock animation begins.
			if (stateTimer.getTime() > WAIT_TIME_BEFORE_UNLOCK_PROCESS)
			{
				eh.ChangeState(new StateProcessUnlock());
			}
		}

		public void LeaveState(MetaGoalGUI eh)
		{
		}
	}

	private class StateProcessUnlock : State
	{
		Timer stateTimer = new Timer();
		MetaGoalAnimation metaGoalAnimation;

		public StateProcessUnlock()
		{
		}

		public void EnterState(MetaGoalGUI eh)
		{
			stateTimer.resetTime();
			stateTimer.startTime();
			// The animation object is found by name in the scene and centred and sized on the
			// unlocked sprite.
			metaGoalAnimation = GameObject.Find("MetaGoalUnlockAnimation").GetComponent<MetaGoalAnimation>();
			metaGoalAnimation.SetCenterPosition(eh.GetUnlockedSpriteCenterPosition());
			metaGoalAnimation.SetGlowSize(eh.GetUnlockedSpriteSize());
			metaGoalAnimation.StartAnimation();

			// For the pyramid the animation's own sprite is hidden.
			if (eh.lastUnlocked == SpotEnum.Pyramid)
			{
				metaGoalAnimation.HideSprite();
			}
		}

		public void Update(MetaGoalGUI eh)
		{
			stateTimer.Update();
			if (stateTimer.getTime() >= WAIT_TIME_DURING_UNLOCK_PROCESS)
			{
				eh.ChangeState(new StateWaitForClickToContinueAfterUnlock());
			}
			else if (stateTimer.getTime() >= WAIT_TIME_DURING_UNLOCK_PROCESS - UNLOCK_FADE_TIME)
			{
				float percent = (WAIT_TIME_DURING_UNLOCK_PROCESS - stateTimer.getTime()) / UNLOCK_FADE_TIME;
				metaGoalAnimation.SetBeetleAlpha(percent);
				eh.UpdateUnlockedSpriteAlpha((1 - percent));
				metaGoalAnimation.StopFairyDustEmission();
			}
		}

		public void LeaveState(MetaGoalGUI eh)
		{
		}
	}

	/// <summary>
	/// Shared exit step: subclasses supply Condition, and once it holds, Update loads the next
	/// scene. Gold unlocks return to LevelLoader or the world map; a finished game clears its flag
	/// and loads the main menu. With neither flag set, nothing happens.
	/// </summary>
	private abstract class StateWaitForConditionAfterUnlock : State
	{
		protected StateWaitForConditionAfterUnlock()
		{
		}

		public virtual void EnterState(MetaGoalGUI eh)
		{
		}

		protected virtual bool Condition(MetaGoalGUI eh)
		{
			return true;
		}

		public virtual void Update(MetaGoalGUI eh)
		{
			if (Condition(eh))
			{
				if (eh.LastLevelGoldJustUnlocked)
				{
					ParamsObject ParamObject = LoadLevelHelper.GetOrCreateParamObject();
					// The next scene choice comes from the shared params object set before this
					// scene loaded.
					if (ParamObject.mSceneToLoad == "LevelLoader")
					{
						LoadLevelHelper.LoadLevel("LevelLoader", new List<LoadingScreenWaitableObject>(), true);
					}
					else
					{
						LoadLevelHelper.LoadWorldMap();
					}
				}
				else if (eh.mGameFinishedUnlock)
				{
					ParamsObject ParamObject = LoadLevelHelper.GetOrCreateParamObject();
					// Cleared so the main menu does not treat the game as just finished again.
					ParamObject.mGameFinished = false;
					ParamObject.mMenuToLoad = "MainMenu";
					LoadLevelHelper.LoadLevel("Menu");
				}
			}
		}

		public virtual void LeaveState(MetaGoalGUI eh)
		{
		}
	}

	/// <summary>
	/// Shows a click-to-continue label fading in, and exits on a left mouse press.
	/// </summary>
	private class StateWaitForClickAfterUnlock : StateWaitForConditionAfterUnlock
	{
		private GameObject click;
		public StateWaitForClickAfterUnlock()
		{
		}

		public override void EnterState(MetaGoalGUI eh)
		{
			click = new GameObject("ClickToContinue");
			click.transform.position = new Vector3(512, -546, 0.0f);
			TextLabel clickText = click.AddComponent<TextLabel>();
			string text = string.Empty;
			text = LocalizationManager.GetInstance().GetLocalizedText("CLICK_TO_CONTINUE").str;
			clickText.text = text;
			clickText.characterSize = 30;
			clickText.textFromLocal = false;

			clickText.textMeshPrefab = "Prefabs/MultiLineParagraphCenter";
			clickText.material = Resources.Load("GUI/RedLithosFontBlack") as Material;
			clickText.font = Resources.Load("GUI/LithosPro-Black") as Font;
			clickText.color = GUIConstant.MY_CITY_ROCK_TEXT;

			clickText.WrapText = false;
			clickText.MaxWidth = 0;

			clickText.Recreate();

			GameObject textMeshGO = clickText.textMesh.gameObject;
			float oldColorR = textMeshGO.renderer.material.color.r;
			float oldColorG = textMeshGO.renderer.material.color.g;
			float oldColorB = textMeshGO.renderer.material.color.b;
			// The text starts at alpha 0 so the tween fades it to 0.5 over one time unit.
			textMeshGO.renderer.material.color = new Color(oldColorR, oldColorG, oldColorB, 0.0f);

			UnityTween tween = textMeshGO.AddComponent<UnityTween>();
			tween.alphas = new TweenAlphaObject[1];

			TweenAlphaObject fadeTween = new TweenAlphaObject();
			fadeTween.delay = 0.0f;
			fadeTween.ease = Ease.EaseInOutSine;
			fadeTween.totalTime = 1.0f;
			fadeTween.tweenValue = 0.5f;
			tween.alphas[0] = fadeTween;

			tween.Start();
			base.EnterState(eh);
		}

		protected override bool Condition(MetaGoalGUI eh)
		{
			// True only on the frame the left button goes down.
			return Input.GetMouseButtonDown(0);
		}

		public override void LeaveState(MetaGoalGUI eh)
		{
			base.LeaveState(eh);
			// The label lives only as long as this state.
			Destroy(click);
		}
	}

	private class StateWaitForClickToContinueAfterUnlock : StateWaitForConditionAfterUnlock
	{
		bool clicked;

		public StateWaitForClickToContinueAfterUnlock()
		{
		}

		public override void EnterState(MetaGoalGUI eh)
		{
			eh.continueButton.SetEnabled(true);
			// Subscribed on enter and removed on leave, so the handler never outlives the state.
			eh.continueButton.OnButtonClicked += OnClicked;
			base.EnterState(eh);
		}

		protected override bool Condition(MetaGoalGUI eh)
		{
			// Set by the button event and read on the state's next Update.
			return clicked;
		}

		public override void LeaveState(MetaGoalGUI eh)
		{
			eh.continueButton.OnButtonClicked -= OnClicked;
		}

		private void OnClicked(Button button)
		{
			clicked = true;
		}
	}

	/// <summary>
	/// Exits after WAIT_TIME_AFTER_UNLOCK_PROCESS without needing input.
	/// </summary>
	private class StateWaitForExitAfterUnlock : StateWaitForConditionAfterUnlock
	{
		private Timer stateTimer = new Timer();

		public StateWaitForExitAfterUnlock()
		{
		}

		public override void EnterState(MetaGoalGUI eh)
		{
			stateTimer.resetTime();
			stateTimer.startTime();
			base.EnterState(eh);
		}

		protected override bool Condition(MetaGoalGUI eh)
		{
			return stateTimer.getTime() > WAIT_TIME_AFTER_UNLOCK_PROCESS;
		}

		public override void Update(MetaGoalGUI eh)
		{
			// The timer advances before the base check so Condition sees this frame's time.
			stateTimer.Update();
			base.Update(eh);
		}
	}

	/// <summary>
	/// Plain visit with nothing newly unlocked.
	/// </summary>
	private class StateWaitForExit : State
	{
		public StateWaitForExit()
		{
		}

		public void EnterState(MetaGoalGUI eh)
		{
			eh.continueButton.SetEnabled(true);
			// Plain visits use MetaGoalBackButton for navigation; after an unlock the state navigates.
			eh.continueButton.gameObject.AddComponent<MetaGoalBackButton>();
		}

		public void Update(MetaGoalGUI eh)
		{
			// Cheat arrows change the count and rebuild only the current-tier sprites.
			if (ConfigSwitcher.IsCheatEnabled)
			{
				if (Input.GetKeyDown(KeyCode.UpArrow))
				{
					eh.ChangeUnlockCount(1);
					eh.ClearSprite();
					eh.InitSpriteArray();
				}
				else if (Input.GetKeyDown(KeyCode.DownArrow))
				{
					eh.ChangeUnlockCount(-1);
					eh.ClearSprite();
					eh.InitSpriteArray();
				}
			}
		}

		public void LeaveState(MetaGoalGUI eh)
		{
		}
	}
}
