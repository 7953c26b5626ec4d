/*
 * Shows one scenario dialog page: a localized TextMesh framed by top, middle and bottom sprites,
 * plus continue and skip buttons. SetText lays out the text and sizes the frame around it. It then
 * starts a 0.75 second alpha fade, either of the whole frame when the box was closed or of a
 * replacement top sprite when the speaking character changes. Update keeps the sprites transformed
 * and, once the tween completes, swaps in the new top sprite and reveals the buttons hidden during
 * the fade. CloseDialog frees sprites and buttons, so the next SetText fades the frame in again.
 */
using UnityEngine;

public class ScenarioDisplay : MonoBehaviour
{
    /// <summary>
    /// Indexed by the DialogCharacter value cast to int to pick the top sprite for each speaker.
    /// </summary>
    private string[] mTopSpriteNames = { string.Empty, "dialog_top1", "dialog_top2" };

    private UnityTween mTween;
    public Color FontColor = new Color();
    private bool mVisible;
    /// <summary>
    /// Holds the incoming top sprite for a new speaker. It fades in over the current one and is
    /// promoted to mTopSprite by Update.
    /// </summary>
    private Sprite mTempTopSprite;
    private Sprite mTopSprite;
    private Sprite mMiddleSprite;
    private Sprite mBottomSprite;
    private bool mCanClickToContinue;
    private GameObject mContinueButton;
    private GameObject mSkipButton;
    public bool CanClickToContinue()
    {
        return mCanClickToContinue;
    }
    /// <summary>
    /// Set by each SetText; Update reads it to decide whether to show the continue button after the
    /// fade.
    /// </summary>
    private bool mDisplayClickToContinue;
    private bool dontDisplaySkip;

    public bool IsVisible()
    {
        return mVisible;
    }

    public Vector2 ArrowStart
    {
        get
        {
            return mBottomSprite.GetCenterPosition();
        }
    }

    /// <summary>
    /// Before any tween exists there is nothing to wait for; otherwise interaction waits until the
    /// fade completes.
    /// </summary>
    public bool CanInteract()
    {
        if (mTween != null)
        {
            return mTween.IsTweenCompleted();
        }
        return true;
    }

    public void CloseDialog()
    {
        // The three frame sprites are created and freed together, so checking the top one covers
        // all three.
        if (mTopSprite != null)
        {
            mTopSprite.FreeSprite();
            mMiddleSprite.FreeSprite();
            mBottomSprite.FreeSprite();
            mTopSprite = null;
            mMiddleSprite = null;
            mBottomSprite = null;
        }
        if (mTempTopSprite != null)
        {
            mTempTopSprite.FreeSprite();
            mTempTopSprite = null;
        }
        TextMesh text = gameObject.GetComponent<TextMesh>();
        Color c = text.renderer.material.color;
        // Hides the text by zeroing its alpha rather than clearing its contents.
        c.a = 0;
        text.renderer.material.color = c;

        if (mContinueButton != null)
        {
            mContinueButton.GetComponent<Button>().FreeButton();
            mSkipButton.GetComponent<Button>().FreeButton();
            GameObject.Destroy(mContinueButton);
            GameObject.Destroy(mSkipButton);
        }
        // With mTopSprite left null, the next SetText treats the box as new and fades it in.
        mVisible = false;
    }

    public void SetText(DialogCharacter chr, string textID, bool displayClickToContinue, bool dontDisplaySkip)
    {
        // Clears the flag ContinueScript uses to swallow a pending continue, so each new page
        // starts clean.
        ContinueScript.ActionTrigerred = false;
        
        float xOffset = 0;
        
        if(Application.loadedLevelName == "WorldMap")
        {
            xOffset = 500;
        }

        this.dontDisplaySkip = dontDisplaySkip;
        bool newTopSprite = false;
        bool transition = true;
        // If textID has no localized entry, only the flags above change and nothing is drawn or
        // rebuilt.
        StringSizePair p = LocalizationManager.GetInstance().GetLocalizedText(textID);
        mDisplayClickToContinue = displayClickToContinue;
        mVisible = true;
        if (p != null)
        {
            AudioManager.PlaySFX("17_dialog_change_page");
            if (mTopSprite != null)
            {
                // An existing frame means the box is already on screen, so it is reused without a
                // full fade.
                transition = false; 
            }
            // A different top sprite name means another speaker, which triggers the cross-fade
            // through mTempTopSprite.
            if ((mTopSprite != null) && (mTopSprite.Name != mTopSpriteNames[(int)chr]))
            {
                newTopSprite = true;
            }

            gameObject.transform.localScale = new Vector3(1f, 1f, 1f) * p.FontScale();
            TextMesh tm = gameObject.GetComponent<TextMesh>();
            tm.text = p.str;
            
            MeshRenderer mr = gameObject.GetComponent<MeshRenderer>();

            if (mMiddleSprite == null)
            {
                mMiddleSprite = SpriteSet.InstanciateSprite("dialog_middle");
            }
            mMiddleSprite.SetDrawLayer(-1);
            // Wraps the text to 50 units narrower than the middle sprite before measuring, so the
            // bounds below reflect the wrapped height.
            InsertCarriageReturn(mMiddleSprite.width - 50);
            int hExtent = Mathf.CeilToInt(mr.bounds.extents.y);
            int h = Mathf.CeilToInt(mr.bounds.size.y);
            // Moves the text down by half its wrapped height from y -280. For example, a 40-unit
            // block has an extent of 20 and ends up at y -300.
            gameObject.transform.position = new Vector2(230 + xOffset, -280 - hExtent);
            mMiddleSprite.clientTransform.parent = gameObject.transform;
            // Subtracts 11 from an odd height and 10 from an even one, so the middle height is
            // always even. For example, both 41 and 40 give 30.
            if (h % 2 == 1) mMiddleSprite.SetSizeXY(mMiddleSprite.width, h - 11);
            else mMiddleSprite.SetSizeXY(mMiddleSprite.width, h - 10);
            mMiddleSprite.clientTransform.localPosition = new Vector3(0, 0, 0);
            mMiddleSprite.SetZ(-620);
            // On a fresh box the sprites start fully transparent, and the tween below fades them
            // in.
            if (transition) mMiddleSprite.SetColor(new Color(0, 0, 0, 0));
            mMiddleSprite.Transform();

            if (newTopSprite)
            {
                mTempTopSprite = SpriteSet.InstanciateSprite(mTopSpriteNames[(int)chr]);
                mTempTopSprite.SetDrawLayer(0);
                mTempTopSprite.clientTransform.parent = gameObject.transform;
                // Placed on the middle sprite with the current top sprite's height, at the same
                // spot the outgoing top sprite occupies.
                mTempTopSprite.SetPosition(mMiddleSprite.GetPosition() - new Vector2(0, mTopSprite.height));
                mTempTopSprite.SetZ(-620);
                mTempTopSprite.SetColor(new Color(0, 0, 0, 0));
                mTempTopSprite.hidden = false;
                mTempTopSprite.Transform();
            }

            if (mTopSprite == null)
            {
                mTopSprite = SpriteSet.InstanciateSprite(mTopSpriteNames[(int)chr]);
            }
            mTopSprite.SetDrawLayer(-1);
            mTopSprite.clientTransform.parent = gameObject.transform;
            // Offset from the middle sprite by the top sprite's own height so that the two edges
            // meet.
            mTopSprite.SetPosition(mMiddleSprite.GetPosition() - new Vector2(0, mTopSprite.height));
            mTopSprite.SetZ(-620);
            if (transition) mTopSprite.SetColor(new Color(0, 0, 0, 0));
            mTopSprite.Transform();

            if (mBottomSprite == null)
            {
                mBottomSprite = SpriteSet.InstanciateSprite("dialog_bottom");
            }
            mBottomSprite.SetDrawLayer(-1);
            mBottomSprite.clientTransform.parent = gameObject.transform;
            // Offset the other way by the middle sprite's height, so the frame grows with the
            // text.
            mBottomSprite.SetPosition(mMiddleSprite.GetPosition() + new Vector2(0, mMiddleSprite.height));
            mBottomSprite.SetZ(-620);
            if (transition) mBottomSprite.SetColor(new Color(0, 0, 0, 0));
            mBottomSprite.Transform();

            //Transition:
            mTween = gameObject.GetComponent<UnityTween>();
            TweenSpriteAlphaObject alphaObj = null;
            // A speaker change fades only the incoming top sprite, and a fresh box fades all three
            // sprites. A page for the same speaker starts no tween and leaves mTween as it was.
            if (newTopSprite)
            {
                mTween.spriteAlphas = new TweenSpriteAlphaObject[1];
                alphaObj = new TweenSpriteAlphaObject(mTempTopSprite);
                alphaObj.ease = Ease.Linear;
                alphaObj.startValue = 0f;
                alphaObj.tweenValue = 1f;
                alphaObj.totalTime = 0.75f;
                mTween.spriteAlphas[0] = alphaObj;
                mTween.Start();
            }
            else if (transition)
            {
                mTween.spriteAlphas = new TweenSpriteAlphaObject[3];
                alphaObj = new TweenSpriteAlphaObject(mTopSprite);
                alphaObj.ease = Ease.Linear;
                alphaObj.startValue = 0f;
                alphaObj.tweenValue = 1f;
                alphaObj.totalTime = 0.75f;
                mTween.spriteAlphas[0] = alphaObj;
                alphaObj = new TweenSpriteAlphaObject(mMiddleSprite);
                alphaObj.ease = Ease.Linear;
                alphaObj.startValue = 0f;
                alphaObj.tweenValue = 1f;
                alphaObj.totalTime = 0.75f;
                mTween.spriteAlphas[1] = alphaObj;
                alphaObj = new TweenSpriteAlphaObject(mBottomSprite);
                alphaObj.ease = Ease.Linear;
                alphaObj.startValue = 0f;
                alphaObj.tweenValue = 1f;
                alphaObj.totalTime = 0.75f;
                mTween.spriteAlphas[2] = alphaObj;
                mTween.Start();
            }

            #region Continuer Button
            // Buttons are rebuilt for every page, and the previous pair is freed and destroyed
            // first.
            if (mContinueButton != null)
            {
                mContinueButton.GetComponent<Button>().FreeButton();
                mSkipButton.GetComponent<Button>().FreeButton();
                GameObject.Destroy(mContinueButton);
                GameObject.Destroy(mSkipButton);
            }
            mContinueButton = GameObject.Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
            mContinueButton.name = "ScenarioDisplay_continue";
            // The attached ContinueScript turns clicks into NextButtonClicked triggers for this
            // page.
            mContinueButton.AddComponent<ContinueScript>();
            Button btn = mContinueButton.GetComponent<Button>();
            Vector2 pos = mBottomSprite.GetPosition() + new Vector2(23, 10);
            btn.Init("click_continue_normal", "click_continue_down", "click_continue_over", "click_continue_normal", pos, string.Empty, 0, true, false, false, string.Empty, string.Empty, CreateTextLabelForButton("CLICK_TO_CONTINUE"));
            // Hidden while a fade runs or when the page does not offer continuing. Update shows it
            // once the tween completes, if mDisplayClickToContinue is set.
            if ((transition) || (!displayClickToContinue) || (newTopSprite))
            {
                mCanClickToContinue = false;
                btn.SetVisible(false);
            }
            #endregion

            #region Skip Button
            mSkipButton = GameObject.Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
            mSkipButton.name = "ScenarioDisplay_skip";
            mSkipButton.AddComponent<SkipScript>();
            btn = mSkipButton.GetComponent<Button>();
            // Positioned from mTopSprite, which during a speaker change is still the outgoing
            // sprite at the same place.
            pos = mTopSprite.GetPosition() + new Vector2(56, 84);
            btn.Init("click_skip_normal", "click_skip_down", "click_skip_over", "click_skip_normal", pos, string.Empty, 0, true, false, false, string.Empty, string.Empty, CreateTextLabelForButton("SKIP"));
            // Update shows this button after the tween completes, unless dontDisplaySkip is set.
            if ((transition) || (dontDisplaySkip) || (newTopSprite))
            {
                btn.SetVisible(false);
            }
            #endregion
        }
    }

    private static Button.TextLabel CreateTextLabelForButton(string localeID)
    {
        StringSizePair strLocal = LocalizationManager.GetInstance().GetLocalizedText(localeID);
        Button.TextLabel textLabel = new Button.TextLabel();
        textLabel.characterSize = strLocal.fontSize;
        textLabel.color = new Color(0, 0, 0);
        textLabel.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
        textLabel.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
        textLabel.position = new Vector2(0, 0);
        textLabel.pressedPositionScale = 0.9f;
        textLabel.pressedScale = 0.9f;
        // The text is already localized here, so the label does not look it up again.
        textLabel.textFromLocal = false;
        textLabel.text = strLocal.str;
        return textLabel;
    }

    private void InsertCarriageReturn(float maxWidth)
    {
        TextMesh tm = gameObject.GetComponent<TextMesh>();
        StringUtils.WrapText(tm, maxWidth);
    }

    void Start()
    {
        // The text sits at z -630 while the frame sprites use -620. The font color starts fully
        // transparent.
        TextMesh tm = gameObject.GetComponent<TextMesh>();
        Vector3 v = gameObject.transform.position;
        v.z = -630;
        gameObject.transform.position = v;

        FontColor.a = 0f;
        tm.renderer.material.color = FontColor;
        // Registering here routes scenario begin events for the dialog target to the tutorial
        // animation.
        ScenarioManager.RegisterBeginEvent(OnScenarioEvent);
    }

    public void OnScenarioEvent(ScenarioManager.ScenarioEvent scenarioEvent)
    {
        // Only Misc targets named "dialog" are handled. The animation goes at (300, 30) from the
        // top sprite's center, which requires the dialog to be showing.
        ScenarioManager.ScenarioAnimationTarget.Misc mTarget = scenarioEvent.Target as ScenarioManager.ScenarioAnimationTarget.Misc;
        if (mTarget == null)
        {
            return;
        }
        if (mTarget.Target == "dialog")
        {
            TutorialAnimation t = GameObject.Find("TutorialAnimation").GetComponent<TutorialAnimation>();
            t.DisplayTutorialAnimation(mTopSprite.GetCenterPosition() + new Vector2(300, 30), scenarioEvent.AnimType);
        }

    }

    void Update()
    {
        // While a frame exists, its three sprites are re-transformed on every frame.
        if (mTopSprite != null)
        {
            mTopSprite.Transform();
            mMiddleSprite.Transform();
            mBottomSprite.Transform();
            // Runs on every frame after completion. The sprite swap happens only once, while the
            // buttons keep being set visible.
            if (mTween.IsTweenCompleted())
            {
                if (mTempTopSprite != null)
                {
                    // Frees the old sprite and promotes the faded-in one, restoring the draw layer
                    // and depth used by the other frame sprites.
                    mTopSprite.FreeSprite();
                    mTopSprite = mTempTopSprite;
                    mTopSprite.SetDrawLayer(-1);
                    mTopSprite.SetZ(-620);
                    mTempTopSprite = null;
                }
                if (mDisplayClickToContinue)
                {
                    mCanClickToContinue = true;
                    mContinueButton.GetComponent<Button>().SetVisible(true);
                }
                if (!dontDisplaySkip)
                {
                    mSkipButton.GetComponent<Button>().SetVisible(true);
                }
            }
        }
        // The incoming top sprite needs its own per-frame transform until it is promoted.
        if (mTempTopSprite != null)
        {
            mTempTopSprite.Transform();
        }
    }
}
