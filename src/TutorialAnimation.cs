/*
 * Shows looping tutorial hints built from sprites and tweens, and removes them when a scenario
 * ends. DisplayTutorialAnimation picks sprite names, offsets and draw layers for the requested
 * hint type. It builds each sprite through CreateSprite, attaches a configured UnityTween through
 * CreateTweenAnimator, and records the pair in mCurrentAnimations. That list is the shared state:
 * Update re-transforms every recorded sprite each frame, DoPause toggles the renderers behind
 * them, and RemoveTutorialAnimations hides, frees and forgets them. The end-of-scenario callback
 * registered in Start calls RemoveTutorialAnimations, so a new hint can be shown only after the
 * previous set is cleared, unless allowMultiple is passed.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialAnimation : MonoBehaviour
{
    /// <summary>
    /// Every sprite shown by this component, paired with its tween, in creation order. Entries are
    /// value copies of SpriteAnimation, so changing a local struct after Add leaves the stored
    /// entry untouched. While the list is non-empty, DisplayTutorialAnimation refuses new hints
    /// unless allowMultiple is true; only RemoveTutorialAnimations empties it.
    /// </summary>
    private System.Collections.Generic.List<SpriteAnimation> mCurrentAnimations = new System.Collections.Generic.List<SpriteAnimation>();


    /// <summary>
    /// Pairs one sprite with the UnityTween component added to that sprite's game object. Because
    /// it is a struct, it is copied on Add, which lets the display code reuse one local variable
    /// for several entries.
    /// </summary>
    struct SpriteAnimation
    {
        public Sprite sprite;                // The sprite to animate
        public UnityTween tweenAnimator;      // The animator
    }

    /// <summary>
    /// Hooks this component into ScenarioManager's end event when Unity first runs it, before its
    /// first Update.
    /// </summary>
    void Start()
    {
        ScenarioManager.RegisterEndEvent(new ScenarioManager.ScenarioEventDelegate(OnScenarioEvent));
    }

    /// <summary>
    /// Ignores the message contents: any scenario end event removes all current tutorial sprites,
    /// which also lifts the single-animation block in DisplayTutorialAnimation.
    /// </summary>
    public void OnScenarioEvent(ScenarioManager.ScenarioEvent message)
    {
        RemoveTutorialAnimations();
    }

    #region removeTutorialAnimations
    /// <summary>
    /// Remove current tutorial animations
    /// </summary>
    public void RemoveTutorialAnimations()
    {
        // Each sprite is hidden and then freed, and the list is cleared only after the loop,
        // because changing a List during foreach throws. On an empty list nothing happens.
        foreach (SpriteAnimation anim in this.mCurrentAnimations)
        {
            anim.sprite.hidden = true;
            anim.sprite.FreeSprite();
        }
        // Clearing also drops the stored tween references; after this call
        // DisplayTutorialAnimation accepts a new hint even with allowMultiple false.
        this.mCurrentAnimations.Clear();
    }
    #endregion

    #region doPause

    /// <summary>
    /// Shows or hides the tutorial by switching renderers rather than individual sprites: pause
    /// true disables them, false enables them. Sprites are first grouped by their SpriteManager,
    /// since several sprites can share one manager, and each distinct manager is switched exactly
    /// once. An empty list does nothing.
    /// </summary>
    public void DoPause(bool pause)
    {
        // A HashSet discards duplicate managers, so the second loop visits each distinct manager
        // once.
        HashSet<SpriteManager> colSpriteManagers = new HashSet<SpriteManager>();
        foreach (TutorialAnimation.SpriteAnimation anim in this.mCurrentAnimations)
        {
            colSpriteManagers.Add(anim.sprite.manager);
        }
        foreach (SpriteManager manager in colSpriteManagers)
        {
            // The renderer ends up enabled exactly when pause is false; the tweens themselves are
            // not touched here.
            manager.renderer.enabled = !pause;
        }
    }
    #endregion

    #region displayTutorialAnimation

    /// <summary>
    /// Display a tutorial animation on the given position
    /// </summary>
    /// <param name="position">position to display the animation</param>
    /// <param name="type">type of the animation</param>
    /// <returns>returns true if an animation has been played</returns>
    public bool DisplayTutorialAnimation(Vector2 position, TutorialAnimationType type)
    {
        // Single-animation form: it returns false and draws nothing while any tutorial sprite is
        // still tracked.
        return DisplayTutorialAnimation(position, type, false);
    }

    /// <summary>
    /// Helper method to display a tutorial animation on the given position
    /// </summary>
    /// <param name="position">position to display the animation</param>
    /// <param name="type">type of the animation</param>
    /// <param name="allowMultiple">if true, will allow multiple animations at the same time</param>
    /// <returns>returns true if an animation has been played</returns>
    public bool DisplayTutorialAnimation(Vector2 position, TutorialAnimationType type, bool allowMultiple)
    {
        // Guard against stacking hints: with one hint already showing (Count > 0) and
        // allowMultiple false, nothing is created and false is returned. With allowMultiple true,
        // the new sprites are appended, and a later RemoveTutorialAnimations removes old and new
        // together.
        if (this.mCurrentAnimations.Count > 0 && !allowMultiple)
        {
            return false;
        }

        // Each case creates one or more sprites, gives each a tween and appends the pair to the
        // list. A type with no case here creates nothing but still reaches return true.
        switch (type)
        {
            // Plain arrow types use the enum member name itself as the sprite name, so each of
            // these members must match a sprite in the sprite set. All of them share the arrow
            // pulse tween and keep the draw layer that CreateSprite leaves them with.
            case TutorialAnimationType.arrow_up_left:
            case TutorialAnimationType.arrow_up_right:
            case TutorialAnimationType.arrow_down:
            case TutorialAnimationType.arrow_down_right:
            case TutorialAnimationType.arrow_on_top_up_left:
            case TutorialAnimationType.arrow_on_top_up_right:
            case TutorialAnimationType.arrow_on_top_down:
            case TutorialAnimationType.arrow_on_top_down_right:
                {
                    SpriteAnimation firstAnim = new SpriteAnimation();
                    // ToString gives the enum member name, so for example arrow_down asks
                    // SpriteSet for a sprite named arrow_down.
                    firstAnim.sprite = CreateSprite(type.ToString(), position);
                    firstAnim.tweenAnimator = CreateTweenAnimator(TutoTweenType.arrow, firstAnim.sprite);
                    this.mCurrentAnimations.Add(firstAnim);
                }
                break;

            // There is no dedicated sprite for this type: the down-pointing on-top arrow is reused
            // and rotated 90 degrees about Z.
            case TutorialAnimationType.arrow_on_top_right:
                {
                    SpriteAnimation firstAnim = new SpriteAnimation();
                    firstAnim.sprite = CreateSprite("arrow_on_top_down", position);
                    // The rotation is set after CreateSprite has already called Transform once;
                    // Update calls Transform again on later frames.
                    firstAnim.sprite.clientTransform.eulerAngles = new Vector3(0, 0, 90);
                    firstAnim.tweenAnimator = CreateTweenAnimator(TutoTweenType.arrow, firstAnim.sprite);
                    this.mCurrentAnimations.Add(firstAnim);
                }
                break;

            case TutorialAnimationType.arrow_down_click:
                {
                    SpriteAnimation firstAnim = new SpriteAnimation();
                    firstAnim.sprite = CreateSprite("arrow_on_top_down", position);
                    // Layer 10 draws this arrow above the layer-0 icons. Its arrow_click tween
                    // pulses it and moves it by 25 units on the tween's Y.
                    firstAnim.sprite.SetDrawLayer(10);
                    firstAnim.tweenAnimator = CreateTweenAnimator(TutoTweenType.arrow_click, firstAnim.sprite);
                    this.mCurrentAnimations.Add(firstAnim);
                }
                break;

            // Icon hints (camel, elephant, destroy, thief, joy, gold) share one layout: the icon
            // at position on layer 0, and tuto_icon_arrow 30 units along X and 2 along Y from it.
            // Both bounce with identical timings, so they move together. For example, position
            // (100, 200) puts the arrow at (130, 202).
            case TutorialAnimationType.camel:
                {
                    SpriteAnimation firstAnim = new SpriteAnimation();
                    firstAnim.sprite = CreateSprite("tuto_icon_camel_top_gui", position);
                    firstAnim.sprite.SetDrawLayer(0);
                    firstAnim.tweenAnimator = CreateTweenAnimator(TutoTweenType.bounce, firstAnim.sprite);
                    this.mCurrentAnimations.Add(firstAnim);

                    // The struct is re-created before the second sprite; the first entry was
                    // already copied into the list on Add.
                    firstAnim = new SpriteAnimation();
                    firstAnim.sprite = CreateSprite("tuto_icon_arrow", position + new Vector2(30, 2));
                    firstAnim.sprite.SetDrawLayer(0);
                    firstAnim.tweenAnimator = CreateTweenAnimator(TutoTweenType.bounce, firstAnim.sprite);
                    this.mCurrentAnimations.Add(firstAnim);
                }
                break;

            // Same icon-plus-arrow layout as camel, using the elephant icon.
            case TutorialAnimationType.elephant:
                {
                    SpriteAnimation firstAnim = new SpriteAnimation();
                    firstAnim.sprite = CreateSprite("tuto_icon_elephant_top_gui", position);
                    firstAnim.sprite.SetDrawLayer(0);
                    firstAnim.tweenAnimator = CreateTweenAnimator(TutoTweenType.bounce, firstAnim.sprite);
                    this.mCurrentAnimations.Add(firstAnim);

                    firstAnim = new SpriteAnimation();
                    firstAnim.sprite = CreateSprite("tuto_icon_arrow", position + new Vector2(30, 2));
                    firstAnim.sprite.SetDrawLayer(0);
                    firstAnim.tweenAnimator = CreateTweenAnimator(TutoTweenType.bounce, firstAnim.sprite);
                    this.mCurrentAnimations.Add(firstAnim);
                }
                break;

            // Same icon-plus-arrow layout as camel, using the destroy icon.
            case TutorialAnimationType.destroy:
                {
                    SpriteAnimation firstAnim = new SpriteAnimation();
                    firstAnim.sprite = CreateSprite("tuto_icon_destroy_top_gui", position);
                    firstAnim.sprite.SetDrawLayer(0);
                    firstAnim.tweenAnimator = CreateTweenAnimator(TutoTweenType.bounce, firstAnim.sprite);
                    this.mCurrentAnimations.Add(firstAnim);

                    firstAnim = new SpriteAnimation();
                    firstAnim.sprite = CreateSprite("tuto_icon_arrow", position + new Vector2(30, 2));
                    firstAnim.sprite.SetDrawLayer(0);
                    firstAnim.tweenAnimator = CreateTweenAnimator(TutoTweenType.bounce, firstAnim.sprite);
                    this.mCurrentAnimations.Add(firstAnim);
                }
                break;

            // Same icon-plus-arrow layout as camel, using the thief icon.
            case TutorialAnimationType.thief:
                {
                    SpriteAnimation firstAnim = new SpriteAnimation();
                    firstAnim.sprite = CreateSprite("tuto_icon_thief_top_gui", position);
                    firstAnim.sprite.SetDrawLayer(0);
                    firstAnim.tweenAnimator = CreateTweenAnimator(TutoTweenType.bounce, firstAnim.sprite);
                    this.mCurrentAnimations.Add(firstAnim);

                    firstAnim = new SpriteAnimation();
                    firstAnim.sprite = CreateSprite("tuto_icon_arrow", position + new Vector2(30, 2));
                    firstAnim.sprite.SetDrawLayer(0);
                    firstAnim.tweenAnimator = CreateTweenAnimator(TutoTweenType.bounce, firstAnim.sprite);
                    this.mCurrentAnimations.Add(firstAnim);
                }
                break;

            // Builds a five-sprite scene: two overlapping thief frames that cross-fade, a cursor,
            // and right and left click signs. Their tweens share one timeline: the cursor travels
            // for 1 s and rests. At 1.2 s the cursor shrinks, the click signs pop and the thief
            // frames swap. At 2 s the frames swap back and the cursor snaps home.
            case TutorialAnimationType.thief_freeze:
                {
                    SpriteAnimation firstAnim = new SpriteAnimation();

                    // The whole scene is anchored 45 units back on X and 60 along Y from the
                    // requested point. For position (300, 100), the cursor sits at (255, 160) and
                    // both thief frames at (190, 180).
                    position = position + new Vector2(-45, 60);

                    // thief on
                    firstAnim.sprite = CreateSprite("thief_1_top_gui", position + new Vector2(-65, 20));
                    // The first frame is fully visible at start; its thief_walking tween fades it
                    // out at 1.2 s and back in at 2 s.
                    firstAnim.sprite.SetDrawLayer(0);
                    firstAnim.tweenAnimator = CreateTweenAnimator(TutoTweenType.thief_walking, firstAnim.sprite);
                    this.mCurrentAnimations.Add(firstAnim);

                    // firstAnim is reused without new: the previous entry was copied into the
                    // list, so overwriting both fields here builds an independent second entry at
                    // the same spot.
                    firstAnim.sprite = CreateSprite("thief_2_top_gui", position + new Vector2(-65, 20));
                    // The second frame starts fully transparent; thief_caught fades it in at 1.2 s
                    // and out at 2 s, the mirror of the first frame, so the two swap.
                    firstAnim.sprite.SetColor(new Color(0, 0, 0, 0));
                    firstAnim.sprite.SetDrawLayer(0);
                    firstAnim.tweenAnimator = CreateTweenAnimator(TutoTweenType.thief_caught, firstAnim.sprite);
                    this.mCurrentAnimations.Add(firstAnim);

                    // hand
                    firstAnim = new SpriteAnimation();
                    // The OSX player, web player and editor get the Mac cursor art; every other
                    // platform gets the generic cursor.
                    if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.OSXEditor)
                    {
                        firstAnim.sprite = CreateSprite("tuto_mac_cursor_top_gui", position);
                    }
                    else
                    {
                        firstAnim.sprite = CreateSprite("tuto_cursor_top_gui", position);
                    }
                    // Scale 1 is also the value the cursor_click scale steps return to after
                    // dipping to 0.8.
                    firstAnim.sprite.clientTransform.localScale = new Vector3(1, 1, 1);
                    // Layer 10 keeps the cursor and click signs above the layer-0 thief frames.
                    firstAnim.sprite.SetDrawLayer(10);
                    firstAnim.tweenAnimator = CreateTweenAnimator(TutoTweenType.cursor_click, firstAnim.sprite);
                    this.mCurrentAnimations.Add(firstAnim);

                    // mouse right click
                    firstAnim = new SpriteAnimation();
                    // The right click sign sits at (-40, 30) from the shifted anchor, and the left
                    // one at (-75, 40).
                    firstAnim.sprite = CreateSprite("tuto_click_sign_right_top_gui", position + new Vector2(-40, 30));
                    firstAnim.sprite.SetDrawLayer(10);
                    // Scale 0 hides the sign until its tween scales it to 1.2 at 1.2 s; it shrinks
                    // back to 0 from 1.3 s.
                    firstAnim.sprite.clientTransform.localScale = new Vector3(0, 0, 0);
                    firstAnim.tweenAnimator = CreateTweenAnimator(TutoTweenType.mouse_click_right, firstAnim.sprite);
                    this.mCurrentAnimations.Add(firstAnim);

                    // mouse left click
                    firstAnim = new SpriteAnimation();
                    firstAnim.sprite = CreateSprite("tuto_click_sign_left_top_gui", position + new Vector2(-75, 40));
                    firstAnim.sprite.SetDrawLayer(10);
                    // Hidden at scale 0 like the right sign; both signs share one tween shape, so
                    // they pop together.
                    firstAnim.sprite.clientTransform.localScale = new Vector3(0, 0, 0);
                    firstAnim.tweenAnimator = CreateTweenAnimator(TutoTweenType.mouse_click_left, firstAnim.sprite);
                    this.mCurrentAnimations.Add(firstAnim);

                }
                break;

            // Three sprites: two thief frames and a cursor, all sliding 50 units along X and back
            // in 0.5 s each way. The frames swap visibility at 0.5 s and again at 1.1 s.
            case TutorialAnimationType.thief_shake:
                {
                    SpriteAnimation firstAnim = new SpriteAnimation();

                    // Same anchor shift as thief_freeze; the thief frames then sit at (-65, 25)
                    // from it and the cursor at (-50, 55).
                    position = position + new Vector2(-45, 60);

                    // thief
                    firstAnim.sprite = CreateSprite("thief_4_top_gui", position + new Vector2(-65, 25));
                    firstAnim.sprite.SetDrawLayer(0);
                    // This frame starts visible, fades out at 0.5 s when the slide ends, and fades
                    // back in at 1.1 s when the return ends.
                    firstAnim.tweenAnimator = CreateTweenAnimator(TutoTweenType.thief_shake_left, firstAnim.sprite);
                    this.mCurrentAnimations.Add(firstAnim);

                    // Reused without new; the first frame's entry is already stored as a copy.
                    firstAnim.sprite = CreateSprite("thief_3_top_gui", position + new Vector2(-65, 25));
                    firstAnim.sprite.SetColor(new Color(0, 0, 0, 0));
                    firstAnim.sprite.SetDrawLayer(0);
                    // This frame starts transparent, fades in at 0.5 s and out at 1.1 s,
                    // alternating with the first frame.
                    firstAnim.tweenAnimator = CreateTweenAnimator(TutoTweenType.thief_shake_right, firstAnim.sprite);
                    this.mCurrentAnimations.Add(firstAnim);

                    // hand
                    if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.OSXEditor)
                    {
                        // The cursor also reuses firstAnim; both thief entries are already stored
                        // as copies.
                        firstAnim.sprite = CreateSprite("tuto_mac_cursor_top_gui", position + new Vector2(-50, 55));
                    }
                    else
                    {
                        firstAnim.sprite = CreateSprite("tuto_cursor_top_gui", position + new Vector2(-50, 55));
                    }
                    // Layer 1 puts the cursor just above the layer-0 thief frames, lower than the
                    // layer 10 used for the cursor in thief_freeze.
                    firstAnim.sprite.SetDrawLayer(1);
                    // tweenArrowThief uses the same 50-unit slide and 0.5 s timing as the thief
                    // frames, so the cursor moves in step with them.
                    firstAnim.tweenAnimator = CreateTweenAnimator(TutoTweenType.tweenArrowThief, firstAnim.sprite);
                    this.mCurrentAnimations.Add(firstAnim);

                }
                break;

            case TutorialAnimationType.joy:
                {

                    SpriteAnimation firstAnim = new SpriteAnimation();
                    // Same icon-plus-arrow layout as camel, using the joy icon.
                    firstAnim.sprite = CreateSprite("tuto_icon_joy_top_gui", position);
                    firstAnim.sprite.SetDrawLayer(0);
                    firstAnim.tweenAnimator = CreateTweenAnimator(TutoTweenType.bounce, firstAnim.sprite);
                    this.mCurrentAnimations.Add(firstAnim);

                    firstAnim = new SpriteAnimation();
                    firstAnim.sprite = CreateSprite("tuto_icon_arrow", position + new Vector2(30, 2));
                    firstAnim.sprite.SetDrawLayer(0);
                    firstAnim.tweenAnimator = CreateTweenAnimator(TutoTweenType.bounce, firstAnim.sprite);
                    this.mCurrentAnimations.Add(firstAnim);
                }
                break;

            case TutorialAnimationType.gold:
                {

                    SpriteAnimation firstAnim = new SpriteAnimation();
                    // Same icon-plus-arrow layout as camel, using the gold icon.
                    firstAnim.sprite = CreateSprite("tuto_icon_gold_top_gui", position);
                    firstAnim.sprite.SetDrawLayer(0);
                    firstAnim.tweenAnimator = CreateTweenAnimator(TutoTweenType.bounce, firstAnim.sprite);
                    this.mCurrentAnimations.Add(firstAnim);

                    firstAnim = new SpriteAnimation();
                    firstAnim.sprite = CreateSprite("tuto_icon_arrow", position + new Vector2(30, 2));
                    firstAnim.sprite.SetDrawLayer(0);
                    firstAnim.tweenAnimator = CreateTweenAnimator(TutoTweenType.bounce, firstAnim.sprite);
                    this.mCurrentAnimations.Add(firstAnim);
                }
                break;

        }
        // Reached by every type that got past the guard, including types with no case.
        return true;
    }
    #endregion

    #region createSprite

    /// <summary>
    /// Helper method to create a sprite that will be animated
    /// </summary>
    /// <param name="spriteName">name of the sprite will create</param>
    /// <param name="position">initial position of the sprite</param>
    /// <returns>the sprite</returns>
    private static Sprite CreateSprite(string spriteName, Vector2 position)
    {
        // Every tutorial sprite is instantiated by name from SpriteSet, made visible and centered
        // on position.
        Sprite sprite = SpriteSet.InstanciateSprite(spriteName);
        sprite.hidden = false;
        sprite.SetCenterPosition(position);
        // Fixed depth -700 for every tutorial sprite; order among them is set by the callers
        // through SetDrawLayer. Position tweens below set their own Z between -700 and -620.
        sprite.SetZ(-700);
        // Applies the new center and depth once now; Update repeats Transform on every later
        // frame.
        sprite.Transform();

        return sprite;
    }
    #endregion

    #region tweenCreator

    // Tweens creator
    private static UnityTween CreateTweenAnimator(TutoTweenType type, Sprite sprite)
    {
        // A new UnityTween component is added to the sprite's game object on every call, and each
        // case fills step arrays and then calls Start. Each step has a delay, a duration, an ease
        // and a target. The Y targets are built from the negated center Y, so that sign convention
        // must be kept when adding cases. A type with no case returns a tween with no arrays set
        // and Start not called.
        UnityTween animator = sprite.GetGameObject().AddComponent<UnityTween>();
        switch (type)
        {
            // Pulse: scale to 1 in 0.3 s, then to 0.8 in the next 0.3 s, giving a 0.6 s cycle. The
            // Z scale target is 0 in both steps.
            case TutoTweenType.arrow:
                {
                    // SCALE
                    animator.scales = new TweenScaleObject[2];
                    // I
                    TweenScaleObject scaleStruct = new TweenScaleObject();
                    scaleStruct.delay = 0;
                    scaleStruct.ease = Ease.EaseOutSine;
                    scaleStruct.totalTime = 0.3f;
                    scaleStruct.tweenValue.x = 1;
                    scaleStruct.tweenValue.y = 1;
                    scaleStruct.tweenValue.z = 0;
                    animator.scales[0] = scaleStruct;

                    scaleStruct = new TweenScaleObject();
                    scaleStruct.delay = 0.3f;
                    scaleStruct.ease = Ease.EaseOutSine;
                    scaleStruct.totalTime = 0.3f;
                    scaleStruct.tweenValue.x = 0.8f;
                    scaleStruct.tweenValue.y = 0.8f;
                    scaleStruct.tweenValue.z = 0;
                    animator.scales[1] = scaleStruct;

                    // loopArray is set on every tween built here, and all arrays are assigned
                    // before Start is called.
                    animator.loopArray = true;
                    animator.Start();
                }
                break;

            // Same pulse timing as arrow, but the second step stretches to 1.1 by 0.8 while the
            // position moves 25 units. Step one targets the creation point; step two targets the
            // point with 25 subtracted from the negated Y.
            case TutoTweenType.arrow_click:
                {
                    // SCALE
                    animator.scales = new TweenScaleObject[2];
                    // I
                    TweenScaleObject scaleStruct = new TweenScaleObject();
                    scaleStruct.delay = 0;
                    scaleStruct.ease = Ease.EaseOutSine;
                    scaleStruct.totalTime = 0.3f;
                    scaleStruct.tweenValue.x = 1f;
                    scaleStruct.tweenValue.y = 1f;
                    scaleStruct.tweenValue.z = 0;
                    animator.scales[0] = scaleStruct;

                    scaleStruct = new TweenScaleObject();
                    scaleStruct.delay = 0.3f;
                    scaleStruct.ease = Ease.EaseOutSine;
                    scaleStruct.totalTime = 0.3f;
                    scaleStruct.tweenValue.x = 1.1f;
                    scaleStruct.tweenValue.y = 0.8f;
                    scaleStruct.tweenValue.z = 0;
                    animator.scales[1] = scaleStruct;

                    // POSITION
                    animator.positions = new TweenPositionObject[2];
                    // I
                    TweenPositionObject posStruct = new TweenPositionObject();
                    posStruct.delay = 0;
                    posStruct.ease = Ease.EaseOutSine;
                    posStruct.totalTime = 0.3f;
                    // Position targets are read from the sprite when the tween is built, so the
                    // motion stays anchored where CreateSprite put it; the Z of -700 matches
                    // CreateSprite's depth.
                    posStruct.tweenValue.x = sprite.GetCenterPosition().x;
                    posStruct.tweenValue.y = -sprite.GetCenterPosition().y;
                    posStruct.tweenValue.z = -700;
                    animator.positions[0] = posStruct;

                    posStruct = new TweenPositionObject();
                    posStruct.delay = 0.3f;
                    posStruct.ease = Ease.EaseOutSine;
                    posStruct.totalTime = 0.3f;
                    posStruct.tweenValue.x = sprite.GetCenterPosition().x;
                    posStruct.tweenValue.y = -sprite.GetCenterPosition().y - 25f;
                    posStruct.tweenValue.z = -700;
                    animator.positions[1] = posStruct;

                    animator.loopArray = true;
                    animator.Start();
                }
                break;

            // Moves 50 units on both tween axes over 1 s, then snaps back in 0.1 s starting at 1
            // s, at depth -670.
            case TutoTweenType.hand_click:
                {
                    animator.positions = new TweenPositionObject[2];
                    TweenPositionObject posStruct = new TweenPositionObject();
                    posStruct.delay = 0;
                    posStruct.ease = Ease.Linear;
                    posStruct.totalTime = 1;
                    posStruct.tweenValue.x = sprite.GetCenterPosition().x - 50;
                    posStruct.tweenValue.y = -sprite.GetCenterPosition().y - 50;
                    posStruct.tweenValue.z = -670;
                    animator.positions[0] = posStruct;

                    posStruct = new TweenPositionObject();
                    posStruct.delay = 1;
                    posStruct.ease = Ease.Linear;
                    posStruct.totalTime = 0.1f;
                    posStruct.tweenValue.x = sprite.GetCenterPosition().x;
                    posStruct.tweenValue.y = -sprite.GetCenterPosition().y;
                    posStruct.tweenValue.z = -670;
                    animator.positions[1] = posStruct;

                    animator.loopArray = true;
                    animator.Start();
                }
                break;

            // Three position steps: travel 50 units on both axes in 1 s, hold that target from 1 s
            // to 2 s, and snap back in 0.1 s at 2 s. The scale dip to 0.8 at 1.2 s and the return
            // to 1 at 1.3 s fall inside the hold. They coincide with the thief frame swap and the
            // click-sign pop in thief_freeze.
            case TutoTweenType.cursor_click:
                {
                    // Position
                    animator.positions = new TweenPositionObject[3];
                    TweenPositionObject posStruct = new TweenPositionObject();
                    posStruct.delay = 0;
                    posStruct.ease = Ease.Linear;
                    posStruct.totalTime = 1;
                    posStruct.tweenValue.x = sprite.GetCenterPosition().x - 50;
                    posStruct.tweenValue.y = -sprite.GetCenterPosition().y - 50;
                    posStruct.tweenValue.z = -700;
                    animator.positions[0] = posStruct;

                    posStruct = new TweenPositionObject();
                    posStruct.delay = 1;
                    posStruct.ease = Ease.Linear;
                    posStruct.totalTime = 1;
                    // Same target as step one, so this second step holds position rather than
                    // moving.
                    posStruct.tweenValue.x = sprite.GetCenterPosition().x - 50;
                    posStruct.tweenValue.y = -sprite.GetCenterPosition().y - 50;
                    posStruct.tweenValue.z = -700;
                    animator.positions[1] = posStruct;

                    posStruct = new TweenPositionObject();
                    posStruct.delay = 2;
                    posStruct.ease = Ease.Linear;
                    posStruct.totalTime = 0.1f;
                    posStruct.tweenValue.x = sprite.GetCenterPosition().x;
                    posStruct.tweenValue.y = -sprite.GetCenterPosition().y;
                    posStruct.tweenValue.z = -700;
                    animator.positions[2] = posStruct;

                    // Scale
                    animator.scales = new TweenScaleObject[2];
                    // I
                    TweenScaleObject scaleStruct = new TweenScaleObject();
                    // The scale steps start at 1.2 s, 0.2 s into the hold. Here the Z scale
                    // follows X and Y, whereas the other scale tweens leave it at 0.
                    scaleStruct.delay = 1.2f;
                    scaleStruct.ease = Ease.Linear;
                    scaleStruct.totalTime = 0.1f;
                    scaleStruct.tweenValue.x = 0.8f;
                    scaleStruct.tweenValue.y = 0.8f;
                    scaleStruct.tweenValue.z = 0.8f;
                    animator.scales[0] = scaleStruct;

                    scaleStruct = new TweenScaleObject();
                    scaleStruct.delay = 1.3f;
                    scaleStruct.ease = Ease.Linear;
                    scaleStruct.totalTime = 0.1f;
                    scaleStruct.tweenValue.x = 1f;
                    scaleStruct.tweenValue.y = 1f;
                    scaleStruct.tweenValue.z = 1f;
                    animator.scales[1] = scaleStruct;

                    animator.loopArray = true;
                    animator.Start();
                }
                break;

            // Both click signs share this shape: grow from 0 to 1.2 in 0.1 s at 1.2 s, then shrink
            // to 0 over 0.2 s from 1.3 s. A third zero-scale step at 2 s keeps them at 0 until the
            // cycle repeats.
            case TutoTweenType.mouse_click_right:
            case TutoTweenType.mouse_click_left:
                {
                    // Scale
                    animator.scales = new TweenScaleObject[3];
                    // I
                    TweenScaleObject scaleStruct = new TweenScaleObject();
                    scaleStruct.delay = 1.2f;
                    scaleStruct.ease = Ease.Linear;
                    scaleStruct.totalTime = 0.1f;
                    scaleStruct.tweenValue.x = 1.2f;
                    scaleStruct.tweenValue.y = 1.2f;
                    scaleStruct.tweenValue.z = 0;
                    animator.scales[0] = scaleStruct;

                    scaleStruct = new TweenScaleObject();
                    scaleStruct.delay = 1.3f;
                    scaleStruct.ease = Ease.Linear;
                    scaleStruct.totalTime = 0.2f;
                    scaleStruct.tweenValue.x = 0;
                    scaleStruct.tweenValue.y = 0;
                    scaleStruct.tweenValue.z = 0;
                    animator.scales[1] = scaleStruct;

                    scaleStruct = new TweenScaleObject();
                    scaleStruct.delay = 2;
                    scaleStruct.ease = Ease.Linear;
                    scaleStruct.totalTime = 0.1f;
                    scaleStruct.tweenValue.x = 0;
                    scaleStruct.tweenValue.y = 0;
                    scaleStruct.tweenValue.z = 0;
                    animator.scales[2] = scaleStruct;

                    animator.loopArray = true;
                    animator.Start();
                }
                break;

            // Like hand_click, but the hold lasts 2 s (step two runs from 1 s to 3 s) before the
            // snap back at 3 s, at depth -620.
            case TutoTweenType.hand_click_and_hold:
                {
                    animator.positions = new TweenPositionObject[3];
                    TweenPositionObject posStruct = new TweenPositionObject();
                    posStruct.delay = 0;
                    posStruct.ease = Ease.Linear;
                    posStruct.totalTime = 1;
                    posStruct.tweenValue.x = sprite.GetCenterPosition().x - 50;
                    posStruct.tweenValue.y = -sprite.GetCenterPosition().y - 50;
                    posStruct.tweenValue.z = -620;
                    animator.positions[0] = posStruct;

                    posStruct = new TweenPositionObject();
                    posStruct.delay = 1;
                    posStruct.ease = Ease.Linear;
                    posStruct.totalTime = 2;
                    posStruct.tweenValue.x = sprite.GetCenterPosition().x - 50;
                    posStruct.tweenValue.y = -sprite.GetCenterPosition().y - 50;
                    posStruct.tweenValue.z = -620;
                    animator.positions[1] = posStruct;

                    posStruct = new TweenPositionObject();
                    posStruct.delay = 3;
                    posStruct.ease = Ease.Linear;
                    posStruct.totalTime = 0.1f;
                    posStruct.tweenValue.x = sprite.GetCenterPosition().x;
                    posStruct.tweenValue.y = -sprite.GetCenterPosition().y;
                    posStruct.tweenValue.z = -620;
                    animator.positions[2] = posStruct;

                    animator.loopArray = true;
                    animator.Start();
                }
                break;

            // Steps in array order: scale to 1 at 2.5 s, to 0 at 3 s, and to 0 over 0.2 s at 2.9
            // s.
            case TutoTweenType.number_zero:
                {
                    // Scale
                    animator.scales = new TweenScaleObject[3];
                    TweenScaleObject scaleStruct = new TweenScaleObject();
                    scaleStruct.delay = 2.5f;
                    scaleStruct.ease = Ease.Linear;
                    scaleStruct.totalTime = 0.1f;
                    scaleStruct.tweenValue.x = 1f;
                    scaleStruct.tweenValue.y = 1f;
                    scaleStruct.tweenValue.z = 0;
                    animator.scales[0] = scaleStruct;

                    scaleStruct = new TweenScaleObject();
                    scaleStruct.delay = 3;
                    scaleStruct.ease = Ease.Linear;
                    scaleStruct.totalTime = 0.1f;
                    scaleStruct.tweenValue.x = 0f;
                    scaleStruct.tweenValue.y = 0f;
                    scaleStruct.tweenValue.z = 0;
                    animator.scales[1] = scaleStruct;

                    scaleStruct = new TweenScaleObject();
                    scaleStruct.delay = 2.9f;
                    scaleStruct.ease = Ease.Linear;
                    scaleStruct.totalTime = 0.2f;
                    scaleStruct.tweenValue.x = 0;
                    scaleStruct.tweenValue.y = 0;
                    scaleStruct.tweenValue.z = 0;
                    animator.scales[2] = scaleStruct;

                    animator.loopArray = true;
                    animator.Start();
                }
                break;

            // Alpha-only tween whose steps are constructed with the sprite they fade. The sprite
            // goes from visible to invisible in 0.1 s at 1.2 s and back at 2 s. Explicit start
            // values make each step fade from a known alpha.
            case TutoTweenType.thief_walking:
                {

                    animator.spriteAlphas = new TweenSpriteAlphaObject[2];

                    TweenSpriteAlphaObject alphaStruct = new TweenSpriteAlphaObject(sprite);
                    alphaStruct.delay = 1.2f;
                    alphaStruct.ease = Ease.Linear;
                    alphaStruct.totalTime = 0.1f;
                    alphaStruct.tweenValue = 0;
                    alphaStruct.startValue = 1;
                    animator.spriteAlphas[0] = alphaStruct;

                    alphaStruct = new TweenSpriteAlphaObject(sprite);
                    alphaStruct.delay = 2;
                    alphaStruct.ease = Ease.Linear;
                    alphaStruct.totalTime = 0.1f;
                    alphaStruct.tweenValue = 1;
                    alphaStruct.startValue = 0;
                    animator.spriteAlphas[1] = alphaStruct;

                    animator.loopArray = true;
                    animator.Start();
                }
                break;

            // Exact inverse of thief_walking at the same times, so outside the 0.1 s fades exactly
            // one of the two overlapping thief frames is opaque.
            case TutoTweenType.thief_caught:
                {
                    animator.spriteAlphas = new TweenSpriteAlphaObject[2];

                    TweenSpriteAlphaObject alphaStruct = new TweenSpriteAlphaObject(sprite);
                    alphaStruct.delay = 1.2f;
                    alphaStruct.ease = Ease.Linear;
                    alphaStruct.totalTime = 0.1f;
                    alphaStruct.tweenValue = 1;
                    alphaStruct.startValue = 0;
                    animator.spriteAlphas[0] = alphaStruct;

                    alphaStruct = new TweenSpriteAlphaObject(sprite);
                    alphaStruct.delay = 2;
                    alphaStruct.ease = Ease.Linear;
                    alphaStruct.totalTime = 0.1f;
                    alphaStruct.tweenValue = 0;
                    alphaStruct.startValue = 1;
                    animator.spriteAlphas[1] = alphaStruct;

                    animator.loopArray = true;
                    animator.Start();
                }
                break;

            // Slides 50 units along X in 0.5 s, then back from 0.6 s, at depth -670. Alpha drops
            // to 0 at 0.5 s when the slide ends and returns at 1.1 s when the return ends.
            case TutoTweenType.thief_shake_left:
                {
                    animator.spriteAlphas = new TweenSpriteAlphaObject[2];

                    TweenSpriteAlphaObject alphaStruct = new TweenSpriteAlphaObject(sprite);
                    alphaStruct.delay = 0.5f;
                    alphaStruct.ease = Ease.Linear;
                    alphaStruct.totalTime = 0.1f;
                    alphaStruct.tweenValue = 0f;
                    alphaStruct.startValue = 1f;
                    animator.spriteAlphas[0] = alphaStruct;

                    alphaStruct = new TweenSpriteAlphaObject(sprite);
                    alphaStruct.delay = 1.1f;
                    alphaStruct.ease = Ease.Linear;
                    alphaStruct.totalTime = 0.1f;
                    alphaStruct.tweenValue = 1f;
                    alphaStruct.startValue = 0f;
                    animator.spriteAlphas[1] = alphaStruct;

                    // Position
                    animator.positions = new TweenPositionObject[2];
                    TweenPositionObject posStruct = new TweenPositionObject();
                    posStruct.delay = 0;
                    posStruct.ease = Ease.Linear;
                    posStruct.totalTime = 0.5f;
                    posStruct.tweenValue.x = sprite.GetCenterPosition().x + 50;
                    posStruct.tweenValue.y = -sprite.GetCenterPosition().y;
                    posStruct.tweenValue.z = -670;
                    animator.positions[0] = posStruct;

                    posStruct = new TweenPositionObject();
                    posStruct.delay = 0.6f;
                    posStruct.ease = Ease.Linear;
                    posStruct.totalTime = 0.5f;
                    posStruct.tweenValue.x = sprite.GetCenterPosition().x;
                    posStruct.tweenValue.y = -sprite.GetCenterPosition().y;
                    posStruct.tweenValue.z = -670;
                    animator.positions[1] = posStruct;

                    animator.loopArray = true;
                    animator.Start();

                }
                break;

            // Same slide as thief_shake_left with the alpha steps inverted, so this frame is
            // visible from about 0.6 s to 1.1 s while the other is hidden.
            case TutoTweenType.thief_shake_right:
                {
                    animator.spriteAlphas = new TweenSpriteAlphaObject[2];

                    TweenSpriteAlphaObject alphaStruct = new TweenSpriteAlphaObject(sprite);
                    alphaStruct.delay = 0.5f;
                    alphaStruct.ease = Ease.Linear;
                    alphaStruct.totalTime = 0.1f;
                    alphaStruct.tweenValue = 1f;
                    alphaStruct.startValue = 0f;
                    animator.spriteAlphas[0] = alphaStruct;

                    alphaStruct = new TweenSpriteAlphaObject(sprite);
                    alphaStruct.delay = 1.1f;
                    alphaStruct.ease = Ease.Linear;
                    alphaStruct.totalTime = 0.1f;
                    alphaStruct.tweenValue = 0f;
                    alphaStruct.startValue = 1f;
                    animator.spriteAlphas[1] = alphaStruct;

                    // Position
                    animator.positions = new TweenPositionObject[2];
                    TweenPositionObject posStruct = new TweenPositionObject();
                    posStruct.delay = 0;
                    posStruct.ease = Ease.Linear;
                    posStruct.totalTime = 0.5f;
                    posStruct.tweenValue.x = sprite.GetCenterPosition().x + 50;
                    posStruct.tweenValue.y = -sprite.GetCenterPosition().y;
                    posStruct.tweenValue.z = -670;
                    animator.positions[0] = posStruct;

                    posStruct = new TweenPositionObject();
                    posStruct.delay = 0.6f;
                    posStruct.ease = Ease.Linear;
                    posStruct.totalTime = 0.5f;
                    posStruct.tweenValue.x = sprite.GetCenterPosition().x;
                    posStruct.tweenValue.y = -sprite.GetCenterPosition().y;
                    posStruct.tweenValue.z = -670;
                    animator.positions[1] = posStruct;

                    animator.loopArray = true;
                    animator.Start();
                }
                break;

            // Same slide out and back as the shake tweens, plus a 0.1 s step at 1.1 s that targets
            // the rest point, at depth -680.
            case TutoTweenType.tweenArrowThief:
                {
                    animator.positions = new TweenPositionObject[3];
                    TweenPositionObject posStruct = new TweenPositionObject();
                    posStruct.delay = 0;
                    posStruct.ease = Ease.Linear;
                    posStruct.totalTime = 0.5f;
                    posStruct.tweenValue.x = sprite.GetCenterPosition().x + 50;
                    posStruct.tweenValue.y = -sprite.GetCenterPosition().y;
                    posStruct.tweenValue.z = -680;
                    animator.positions[0] = posStruct;
                    // Slot 1 gets a copy of step one here and is replaced by the return step
                    // below; the finished array is out, back, hold.
                    animator.positions[1] = posStruct;

                    posStruct = new TweenPositionObject();
                    posStruct.delay = 0.6f;
                    posStruct.ease = Ease.Linear;
                    posStruct.totalTime = 0.5f;
                    posStruct.tweenValue.x = sprite.GetCenterPosition().x;
                    posStruct.tweenValue.y = -sprite.GetCenterPosition().y;
                    posStruct.tweenValue.z = -680;
                    animator.positions[1] = posStruct;

                    posStruct = new TweenPositionObject();
                    posStruct.delay = 1.1f;
                    posStruct.ease = Ease.Linear;
                    posStruct.totalTime = 0.1f;
                    posStruct.tweenValue.x = sprite.GetCenterPosition().x;
                    posStruct.tweenValue.y = -sprite.GetCenterPosition().y;
                    posStruct.tweenValue.z = -680;
                    animator.positions[2] = posStruct;

                    animator.loopArray = true;
                    animator.Start();
                }
                break;

            // Scale to 1 at 2 s, to 0 at 2.5 s, and a final zero step over 0.2 s at 2.9 s.
            case TutoTweenType.number_one:
                {
                    // Scale
                    animator.scales = new TweenScaleObject[3];
                    TweenScaleObject scaleStruct = new TweenScaleObject();
                    scaleStruct.delay = 2f;
                    scaleStruct.ease = Ease.Linear;
                    scaleStruct.totalTime = 0.1f;
                    scaleStruct.tweenValue.x = 1f;
                    scaleStruct.tweenValue.y = 1f;
                    scaleStruct.tweenValue.z = 0;
                    animator.scales[0] = scaleStruct;

                    scaleStruct = new TweenScaleObject();
                    scaleStruct.delay = 2.5f;
                    scaleStruct.ease = Ease.Linear;
                    scaleStruct.totalTime = 0.1f;
                    scaleStruct.tweenValue.x = 0f;
                    scaleStruct.tweenValue.y = 0f;
                    scaleStruct.tweenValue.z = 0;
                    animator.scales[1] = scaleStruct;

                    scaleStruct = new TweenScaleObject();
                    scaleStruct.delay = 2.9f;
                    scaleStruct.ease = Ease.Linear;
                    scaleStruct.totalTime = 0.2f;
                    scaleStruct.tweenValue.x = 0;
                    scaleStruct.tweenValue.y = 0;
                    scaleStruct.tweenValue.z = 0;
                    animator.scales[2] = scaleStruct;

                    animator.loopArray = true;
                    animator.Start();
                }
                break;

            // Scale to 1 at 1.5 s, to 0 over 0.2 s from 2 s, and a zero step at 2.9 s. Together
            // with number_one and number_zero, the appearances fall at 1.5 s, 2 s and 2.5 s.
            case TutoTweenType.number_two:
                {
                    // Scale
                    animator.scales = new TweenScaleObject[3];
                    TweenScaleObject scaleStruct = new TweenScaleObject();
                    scaleStruct.delay = 1.5f;
                    scaleStruct.ease = Ease.Linear;
                    scaleStruct.totalTime = 0.1f;
                    scaleStruct.tweenValue.x = 1f;
                    scaleStruct.tweenValue.y = 1f;
                    scaleStruct.tweenValue.z = 0;
                    animator.scales[0] = scaleStruct;

                    scaleStruct = new TweenScaleObject();
                    scaleStruct.delay = 2;
                    scaleStruct.ease = Ease.Linear;
                    scaleStruct.totalTime = 0.2f;
                    scaleStruct.tweenValue.x = 0;
                    scaleStruct.tweenValue.y = 0;
                    scaleStruct.tweenValue.z = 0;
                    animator.scales[1] = scaleStruct;

                    scaleStruct = new TweenScaleObject();
                    scaleStruct.delay = 2.9f;
                    scaleStruct.ease = Ease.Linear;
                    scaleStruct.totalTime = 0.2f;
                    scaleStruct.tweenValue.x = 0;
                    scaleStruct.tweenValue.y = 0;
                    scaleStruct.tweenValue.z = 0;
                    animator.scales[2] = scaleStruct;

                    animator.loopArray = true;
                    animator.Start();
                }
                break;

            // Two 0.25 s steps at depth -620: ease in to the creation point, then ease out to the
            // point with 10 added to the negated Y. Every icon hint uses this with the same
            // timings, so an icon and its arrow stay in step.
            case TutoTweenType.bounce:
                {
                    // Position
                    animator.positions = new TweenPositionObject[2];
                    // I
                    TweenPositionObject posStruct = new TweenPositionObject();
                    posStruct.delay = 0;
                    posStruct.ease = Ease.EaseInSine;
                    posStruct.totalTime = 0.25f;
                    posStruct.tweenValue.x = sprite.GetCenterPosition().x;
                    posStruct.tweenValue.y = -sprite.GetCenterPosition().y;
                    posStruct.tweenValue.z = -620;
                    animator.positions[0] = posStruct;

                    // II
                    posStruct = new TweenPositionObject();
                    posStruct.delay = 0.25f;
                    posStruct.ease = Ease.EaseOutSine;
                    posStruct.totalTime = 0.25f;
                    posStruct.tweenValue.x = sprite.GetCenterPosition().x;
                    posStruct.tweenValue.y = -sprite.GetCenterPosition().y + 10f;
                    posStruct.tweenValue.z = -620;
                    animator.positions[1] = posStruct;

                    animator.loopArray = true;
                    animator.Start();
                }
                break;
        }
        // Returned so the caller can store it with the sprite in mCurrentAnimations.
        return animator;
    }
    #endregion

    #region update

    /// <summary>
    /// Update
    /// </summary>
    void Update()
    {
        // Calls Transform on every tracked sprite each frame while the tweens run, repeating the
        // call CreateSprite made once at creation; with an empty list it does nothing.
        foreach (SpriteAnimation anim in this.mCurrentAnimations)
        {
            anim.sprite.Transform();
        }
    }
    #endregion
}
