/*
 * Builds and animates the main-menu backdrop: fixed scenery sprites, a palm with two leaves
 * attached to its trunk, two characters that always appear (Touti and a cat), and one left-side
 * character chosen at random. The constructor creates every object and only then resets and starts
 * the timer, so the timer counts from the end of setup. The owner must call Update every frame; it
 * advances each animated piece, then the timer. Once the timer reaches 1, endOfAnimation is
 * invoked if set, and then cleared so it runs only once.
 */
using UnityEngine;

public class MenuGUIManager
{
	public delegate void EndOfAnimation(); 
	/// <summary>
	/// Invoked from Update when timer.getTime() is at least 1, then set to null. A delegate
	/// assigned after that point fires on the next Update, as long as getTime stays at or above 1.
	/// </summary>
	public EndOfAnimation endOfAnimation;
	
	private Scroll mScroll;
	
	private MenuGUIAnimatedObject mPalm;
	private MenuGUIAnimatedObject mPalmLeaf1;
	private MenuGUIAnimatedObject mPalmLeaf2;
	
	private Sprite mWindowBottom;
	private Sprite mWindowTop;
	private Sprite mTable;
	private Sprite mSanctuary;
	private Sprite mClothLine;
	private Sprite mWell;
	
	private Sprite mToutiBody;
	private EyeMovingCharacter mToutiMovingEyes;
	private MenuGUIAnimatedObject mToutiEyeAnimation;
	
	private EyeMovingCharacter mCatMovingEyes;
	private MenuGUIAnimatedObject mCatEyeAnimation;
	private MenuGUIAnimatedObject mCatMouthAnimation;
	
	/// <summary>
	/// Set by whichever of the three left-character methods CreateSprites picks. Update calls these
	/// fields without a null check, which relies on that pick always choosing one of the three.
	/// </summary>
	private Sprite mLeftCharacterBody;
	private EyeMovingCharacter mLeftCharacterMovingEyes;
	private MenuGUIAnimatedObject mLeftCharacterEyeAnimation;
	
	/// <summary>
	/// Reset and started in the constructor and advanced only in Update; it drives when
	/// endOfAnimation fires.
	/// </summary>
	private Timer timer;

	public MenuGUIManager ()
	{
		CreateSprites();
		
		timer = new Timer();
		timer.resetTime();
		timer.startTime();
	}

	/// <summary>
	/// Creates every sprite and animated object that Update later touches. The constructor calls it
	/// before starting the timer.
	/// </summary>
	private void CreateSprites()
	{
		mScroll = new Scroll();

		mPalm = new MenuGUIAnimatedObject();
		mPalm.Init("menu_palm", new Vector2(1124, -500), 2, -610, new Vector3(0, 0, -90));
		// Both rotations use animation index 0, and their numeric pairs (0, 10 then 10, 10) line
		// up end to start. The second entry, toward (0,0,0), therefore picks up after the first
		// one.
		mPalm.AddRotationAnimation(0, new Vector3(0, 0, 1), 0, 10, Ease.EaseInOutSine, 0, 0, new Vector2(112, 239));
		mPalm.AddRotationAnimation(0, new Vector3(0, 0, 0), 10, 10, Ease.EaseInOutSine);
		
		mPalmLeaf1 = new MenuGUIAnimatedObject();
		mPalmLeaf1.Init("menu_palm_leaf", new Vector2(1050, -250), 1, -608);
		// Calls mPalm.GetGameObject(), so mPalm must already be initialised. This is why the palm
		// is created before its leaves.
		mPalmLeaf1.SetParent(mPalm.GetGameObject());
		mPalmLeaf1.AddRotationAnimation(1, new Vector3(0, 0, 5), 7, 5, Ease.EaseInOutSine, 0, 0, new Vector2(176, 138));
		mPalmLeaf1.AddRotationAnimation(1, new Vector3(0, 0, 2), 15, 5, Ease.EaseInOutSine);
			
		mPalmLeaf2 = new MenuGUIAnimatedObject();
		// The second leaf reuses the same sprite name as the first, with its own position, an
		// extra 30 on z rotation, and animation index 2. Its timing numbers (8 and 16 against 7
		// and 15) are offset by one, so the leaves do not move in step.
		mPalmLeaf2.Init("menu_palm_leaf", new Vector2(1070, -240), 0, -607, new Vector3(0, 0, 30));
		mPalmLeaf2.SetParent(mPalm.GetGameObject());
		mPalmLeaf2.AddRotationAnimation(2, new Vector3(0, 0, 5), 8, 5, Ease.EaseInOutSine, 0, 0, new Vector2(176, 138));
		mPalmLeaf2.AddRotationAnimation(2, new Vector3(0, 0, 2), 16, 5, Ease.EaseInOutSine);
		
		// Static scenery sprites are each unhidden explicitly after being instanced. All are
		// placed on draw layer 0, with z values from -610 to -631.
		mWindowBottom = SpriteSet.InstanciateSprite("menu_window_bottom");
		mWindowBottom.hidden = false;
		mWindowBottom.SetPosition(new Vector2(0,486));
		mWindowBottom.SetDrawLayer(0);
		mWindowBottom.SetZ(-610);

		mWindowTop = SpriteSet.InstanciateSprite("menu_window_top_left");
		mWindowTop.hidden = false;
		mWindowTop.SetPosition(new Vector2(0,0));
		mWindowTop.SetDrawLayer(0);
		mWindowTop.SetZ(-610);
		
		mTable = SpriteSet.InstanciateSprite("menu_table");
		mTable.hidden = false;
		mTable.SetPosition(new Vector2(0,551));
		mTable.SetDrawLayer(0);
		mTable.SetZ(-631);
		
		mSanctuary = SpriteSet.InstanciateSprite("menu_sanctuary");
		mSanctuary.hidden = false;
		mSanctuary.SetPosition(new Vector2(275,465));
		mSanctuary.SetDrawLayer(0);
		mSanctuary.SetZ(-620);
		
		mClothLine = SpriteSet.InstanciateSprite("menu_cloth_line");
		mClothLine.hidden = false;
		mClothLine.SetPosition(new Vector2(240,448));
		mClothLine.SetDrawLayer(0);
		mClothLine.SetZ(-620);
		
		mWell = SpriteSet.InstanciateSprite("menu_well");
		mWell.hidden = false;
		mWell.SetPosition(new Vector2(540,535));
		mWell.SetDrawLayer(0);
		mWell.SetZ(-620);
		
		CreateToutieSpritesAndAnim();
		CreateCatSpritesAndAnim();
		
		// Random.Range with int arguments excludes the maximum, so pick is only 0, 1 or 2. Exactly
		// one case runs, and the left-character fields are always filled.
		int pick = Random.Range(0, 3);
		switch (pick)
		{
		case 0:
			CreateSenmoutSpriteAndAnim();
			break;
		case 1:
			CreateHattieSpriteAndAnim();
			break;
		case 2:
			CreateHappouSpriteAndAnim();
			break;
		}
	}
	
	private void CreateToutieSpritesAndAnim()
	{
		mToutiBody = SpriteSet.InstanciateSprite("touti_body");
		mToutiBody.hidden = false;
		mToutiBody.SetPosition(new Vector2(845,400));
		mToutiBody.SetDrawLayer(3);
		mToutiBody.SetZ(-630);
		
		mToutiEyeAnimation = new MenuGUIAnimatedObject();
		mToutiEyeAnimation.Init("touti_eyes", new Vector2(874, 432), 4, -631);
		mToutiEyeAnimation.AddSpriteAnimation("open_eye", 5, 10);
		
		mToutiMovingEyes = new EyeMovingCharacter();
		mToutiMovingEyes.Init("touti_right_eye", "touti_left_eye", "touti_eye_background", new Vector2(938, 471), new Vector2(899, 483), new Vector2(879, 456), -629);
		// Touti is the only character given a list of free-look targets. The cat and the left
		// characters never call SetFreeLookingEye.
		Vector2[] lookPos = new Vector2[5];
		lookPos[0] = new Vector2(0, 0);
		lookPos[1] = new Vector2(868, 629);
		lookPos[2] = new Vector2(311, 658);
		lookPos[3] = new Vector2(761, 141);
		lookPos[4] = new Vector2(149, 333);
		mToutiMovingEyes.SetFreeLookingEye(lookPos, 3, 15);
	}
	
	private void CreateCatSpritesAndAnim()
	{	
		// The cat has no separate body sprite; the "cat_head" image is loaded through its eye
		// animation object.
		mCatEyeAnimation = new MenuGUIAnimatedObject();
		mCatEyeAnimation.Init("cat_head", new Vector2(851, 590), 4, -640);
		mCatEyeAnimation.AddSpriteAnimation("open_eye", 5, 10);
		
		mCatMouthAnimation = new MenuGUIAnimatedObject();
		mCatMouthAnimation.Init("cat_mouth", new Vector2(872, 665), 3, -639);
		mCatMouthAnimation.AddTranslationAnimation(0, new Vector3(0, 5, 0), 0, 0.5f, Ease.EaseInOutSine, 15, 30);
		mCatMouthAnimation.AddTranslationAnimation(0, new Vector3(0, 0, 0), 3, 0.5f, Ease.EaseInOutSine);
		// The index 0 refers to the animation index used by the two mouth translations above, so
		// the purring sound is tied to that animation.
		mCatMouthAnimation.PlaySoundOnAnimStart(0, "cat_purring");
		
		mCatMovingEyes = new EyeMovingCharacter();
		mCatMovingEyes.Init("cat_right_eye", "cat_left_eye", "cat_eye_background", new Vector2(898, 644), new Vector2(873, 644), new Vector2(857, 630), -635);
	}
	
	/// <summary>
	/// The three left-character methods share one shape and differ only in sprite names, positions
	/// and eye offset. Each writes the same three fields, so only one of them may run per manager.
	/// </summary>
	private void CreateSenmoutSpriteAndAnim()
	{
		mLeftCharacterBody = SpriteSet.InstanciateSprite("senmout_body");
		mLeftCharacterBody.hidden = false;
		mLeftCharacterBody.SetPosition(new Vector2(-1,98));
		mLeftCharacterBody.SetDrawLayer(1);
		mLeftCharacterBody.SetZ(-630);
		
		mLeftCharacterEyeAnimation = new MenuGUIAnimatedObject();
		mLeftCharacterEyeAnimation.Init("senmout_eyes", new Vector2(72, 131), 2, -631);
		mLeftCharacterEyeAnimation.AddSpriteAnimation("open_eye", 5, 10);
		
		mLeftCharacterMovingEyes = new EyeMovingCharacter();
		mLeftCharacterMovingEyes.Init("senmout_right_eye", "senmout_left_eye", "senmout_eye_background", new Vector2(120, 163), new Vector2(92, 156), new Vector2(80, 142), -629);
		// Each left character uses its own eye offset: (-1,2) here, (-2,0) for Hattie and (-4,2)
		// for Happou.
		mLeftCharacterMovingEyes.SetEyeOffsetFromCenter(new Vector3(-1, 2, 0));
	}
	
	private void CreateHattieSpriteAndAnim()
	{
		mLeftCharacterBody = SpriteSet.InstanciateSprite("hattie_body");
		mLeftCharacterBody.hidden = false;
		mLeftCharacterBody.SetPosition(new Vector2(-1,130));
		mLeftCharacterBody.SetDrawLayer(1);
		mLeftCharacterBody.SetZ(-630);
		
		mLeftCharacterEyeAnimation = new MenuGUIAnimatedObject();
		mLeftCharacterEyeAnimation.Init("hattie_eyes", new Vector2(83, 173), 2, -631);
		mLeftCharacterEyeAnimation.AddSpriteAnimation("open_eye", 5, 10);
		
		mLeftCharacterMovingEyes = new EyeMovingCharacter();
		mLeftCharacterMovingEyes.Init("hattie_right_eye", "hattie_left_eye", "hattie_eye_background", new Vector2(137, 198), new Vector2(107, 198), new Vector2(96, 183), -629);
		mLeftCharacterMovingEyes.SetEyeOffsetFromCenter(new Vector3(-2, 0, 0));
	}
	
	private void CreateHappouSpriteAndAnim()
	{
		mLeftCharacterBody = SpriteSet.InstanciateSprite("Happou_body");
		mLeftCharacterBody.hidden = false;
		mLeftCharacterBody.SetPosition(new Vector2(-5,224));
		mLeftCharacterBody.SetDrawLayer(1);
		mLeftCharacterBody.SetZ(-630);
		
		mLeftCharacterEyeAnimation = new MenuGUIAnimatedObject();
		mLeftCharacterEyeAnimation.Init("happou_eyes", new Vector2(110, 316), 2, -631);
		mLeftCharacterEyeAnimation.AddSpriteAnimation("open_eye", 5, 10);
		
		mLeftCharacterMovingEyes = new EyeMovingCharacter();
		mLeftCharacterMovingEyes.Init("happou_right_eye", "happou_left_eye", "happou_eye_background", new Vector2(175, 351), new Vector2(136, 345), new Vector2(115, 330), -629);
		mLeftCharacterMovingEyes.SetEyeOffsetFromCenter(new Vector3(-4, 2, 0));	
	}
	
	public void Update()
	{
		// Each object's Update is called every frame; none of them advances unless this method is
		// called.
		mScroll.Update();
		
		mToutiMovingEyes.Update();
		mToutiEyeAnimation.Update();
	
		mCatMovingEyes.Update();
		mCatMouthAnimation.Update();
		mCatEyeAnimation.Update();
		
		mLeftCharacterMovingEyes.Update();
		mLeftCharacterEyeAnimation.Update();
		
		mPalm.Update();
		mPalmLeaf1.Update();
		mPalmLeaf2.Update();
		
		// The timer is updated after every animation so that the check below reads this frame's
		// time.
		timer.Update();
		
		// The null check lets frames pass quietly when no callback is assigned. Clearing the field
		// afterwards stops it from firing again on later frames.
		if ( (timer.getTime() >= 1) && (endOfAnimation != null) ) 
		{
			endOfAnimation();
			endOfAnimation = null;
		}
	}
}
