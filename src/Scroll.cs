/*
 * Unrolls a scroll. A bottom roller slides down by bottomScrollTranslate over Duration, and on
 * each tween step the scroll body is cropped in UV and size to the span between targetPosition and
 * the roller. When the tween completes, the roller's "unroll" sprite animation is stopped. Update
 * is empty; all the work runs in tween callbacks.
 */
using UnityEngine;

public class Scroll
{
    public const float Duration = 1f;

	MenuGUIAnimatedObject mScrollBottom;

	Sprite mScroll;

	readonly Vector2 targetPosition = new Vector2(570f, 0f);
	readonly Vector2 bottomScrollStart = new Vector2(574f, 125f);
	readonly Vector2 bottomScrollTranslate = new Vector2(0f, 419f);
    Vector2 originallowerLeftUV;

    public Scroll()
    {
		//Scroll
		mScroll = SpriteSet.InstanciateSprite("menu_scroll");
		mScroll.hidden = false;
		mScroll.SetDrawLayer(1);
		mScroll.SetZ(-620f);
        originallowerLeftUV = mScroll.lowerLeftUV;

		mScrollBottom = new MenuGUIAnimatedObject();
		mScrollBottom.Init("menu_scroll_bottom", bottomScrollStart, 3, -621);
		// Passing 0, 0 takes the start-immediately path, so the roller moves as soon as the scroll
		// is built.
		mScrollBottom.AddTranslationAnimation(0, bottomScrollTranslate, 0f, Duration, Ease.EaseInOutSine, 0, 0);
		mScrollBottom.SetTweenCompleteDelegate(0, 0, StopScrollAnimation);
		mScrollBottom.AddSpriteAnimation("unroll", 0, 0);
		// Replaces the default Transform delegate so each step also resizes the body.
		mScrollBottom.TweenArray[0].positions[0].tweenUpdateDelegate = OnSpriteUpdate;
		mScrollBottom.sprite.Transform();
        UpdateValues();
    }

    void UpdateValues()
    {
        Vector2 uvDimensions = mScroll.CurrentSpriteoid.OriginalSize;
        Vector2 sizeParse = mScroll.CurrentSpriteoid.OriginalLogicalSize;
        float pos = mScrollBottom.sprite.GetCenterPosition().y;
        // Fraction of the body's logical height shown: roller y 300, target y 0 and height 600
        // give 0.5, so half the UV height and size are used, and the lower-left UV shifts by 0.5
        // of the height.
        float factor = (pos - this.targetPosition.y) / sizeParse.y;
        mScroll.uvDimensions = new Vector2(uvDimensions.x, factor * uvDimensions.y);
        mScroll.lowerLeftUV = this.originallowerLeftUV + new Vector2(0f, (1f - factor) * uvDimensions.y);
        mScroll.SetSizeXY(sizeParse.x, factor * sizeParse.y);
        mScroll.SetLocalPosition(this.targetPosition, false);
        mScroll.SetZ(-620f);
        mScroll.Transform();
    }

    void OnSpriteUpdate()
    {
        mScrollBottom.Update();
        mScrollBottom.sprite.Transform();
        UpdateValues();
    }

	public void Update()
	{
	}

	public void StopScrollAnimation()
	{
		mScrollBottom.StopAnimation("unroll");
	}
}
