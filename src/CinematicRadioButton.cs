/*
 * A cinematic-select button that works on two clicks. The first click, while it is unselected,
 * marks it selected and adds a UnityTween to the RadioButton's down sprite that bobs and grows it.
 * A second click, while it is selected, locks out further clicks and turns off global raycasting.
 * After one second it plays the cinematic for Level and turns raycasting back on. While selected,
 * Update calls Transform on the down sprite every frame. OnButtonUnselected removes the tween and
 * restores the sprite, and CreateLoadLevelButton builds a configured instance from a prefab.
 */
using UnityEngine;
using System;
using System.Collections;

public class CinematicRadioButton : MonoBehaviour
{
    /// <summary>
    /// Receives the button's Level value on each accepted click.
    /// </summary>
    public delegate void CinematicSelectedDelegate(int level);
    public CinematicSelectedDelegate OnClickedDelegate;

    public bool selected = false;
    /// <summary>
    /// Set once the cinematic has been started and never cleared in this class, so every later
    /// click is ignored.
    /// </summary>
    private bool clicked = false;
    public int Level = 1;

    /// <summary>
    /// Stays null until OnButtonSelected looks it up. OnButtonUnselected and Update do nothing to
    /// the sprite while it is null.
    /// </summary>
    private RadioButton radio;

    /// <summary>
    /// Toggled through SetEnabled. While false, OnButtonClicked returns before the delegate or any
    /// sound runs.
    /// </summary>
    private bool mEnabled = true;

    /// <summary>
    /// WaitForSeconds counts scaled game time. Raycasting is only restored here, after the
    /// cinematic call, because OnButtonClicked switched it off.
    /// </summary>
    IEnumerator startLevel()
    {
        yield return new WaitForSeconds(1.0f);
        PlayCinematic();
        RayCasterManager.Instance().mRaycasting = true;
    }

    private void PlayCinematic()
    {
        LoadLevelHelper.PlayCinematic(Level);
    }

    void OnButtonClicked()
    {
        if (!mEnabled)
        {
            return;
        }
        if (clicked)
            return;
        // The delegate fires on every click that passes both guards, on the selecting click and on
        // the starting click alike.
        if (OnClickedDelegate!=null)
            OnClickedDelegate(this.Level);

        // The first click only selects the button and starts the highlight. A click on an already
        // selected button starts the cinematic.
        if (!selected)
        {
            AudioManager.PlaySFX("01_menu_click");
            OnButtonSelected();
        }
        else
        {
            clicked = true;
            AudioManager.PlaySFX("72_world_map_start_level");

            RayCasterManager.Instance().mRaycasting = false; // disable to avoid double-clicky issues
            StartCoroutine(startLevel());
        }
    }

    void OnButtonUnselected()
    {
        selected = false;

        if (radio != null)
        {
            // Removes the UnityTween found on the down sprite's object, then puts scale and
            // position back to their resting values.
            UnityEngine.Object.Destroy( radio.DownButtonSprite.GetGameObject().GetComponent<UnityTween>() );

            radio.DownButtonSprite.clientTransform.localScale = new Vector3( ( float )1f, ( float )1f, ( float )1f );

            radio.DownButtonSprite.SetCenterPosition( radio.NormalButtonSprite.GetCenterPosition() );
        }
    }

    void OnButtonSelected()
    {
        float scaleValue = 1.2f;
        float defaultScaleValue = 1f;
        float tweenTime = .65f;
        selected = true;

        radio = gameObject.GetComponent<RadioButton>();

        if ( radio == null )
        {
            return;
        }

        // The starting center is captured before the scale is reset, and both tween steps are
        // built from it.
        Vector3 centerPosition = ( Vector3 )radio.DownButtonSprite.GetCenterPosition();

        radio.DownButtonSprite.clientTransform.localScale = new Vector3( ( float )defaultScaleValue, ( float )defaultScaleValue, ( float )1f );

        // Tween
        UnityTween tween = radio.DownButtonSprite.GetGameObject().AddComponent<UnityTween>();

        // Two slots hold the two steps of the animation. Step 0 runs from time 0, and step 1
        // starts after a delay of tweenTime, so one pass lasts 1.3 seconds.
        tween.scales = new TweenScaleObject[ 2 ];
        tween.positions = new TweenPositionObject[ 2 ];

        TweenPositionObject position0 = new TweenPositionObject();

        position0.delay = 0f;
        position0.totalTime = tweenTime;
        position0.ease = Ease.EaseOutSine;
        // The y sign is flipped relative to the sprite's center value. For a center of (100, 50),
        // step 0 moves to (100, -42, -620) and step 1 returns to (100, -50, -620).
        position0.tweenValue = new Vector3( centerPosition.x, -centerPosition.y + 8.0f, -620f );

        tween.positions[ 0 ] = position0;

        TweenScaleObject scale0 = new TweenScaleObject();

        scale0.delay = 0f;
        scale0.ease = Ease.EaseOutSine;
        scale0.totalTime = tweenTime;
        // Step 0 grows x and y from 1 to 1.2 over 0.65 s. Step 1 below shrinks them back to 1.
        scale0.tweenValue.x = scaleValue;
        scale0.tweenValue.y = scaleValue;
        scale0.tweenValue.z = 0f;

        tween.scales[ 0 ] = scale0;

        TweenPositionObject position1 = new TweenPositionObject();

        position1.delay = tweenTime;
        position1.totalTime = tweenTime;
        position1.ease = Ease.EaseOutSine;
        position1.tweenValue = new Vector3( centerPosition.x, -centerPosition.y, -620f );

        tween.positions[ 1 ] = position1;

        scale0 = new TweenScaleObject();

        scale0.delay = tweenTime;
        scale0.ease = Ease.EaseOutSine;
        scale0.totalTime = tweenTime;
        scale0.tweenValue.x = defaultScaleValue;
        scale0.tweenValue.y = defaultScaleValue;
        scale0.tweenValue.z = 0f;

        tween.scales[ 1 ] = scale0;

        // loopArray is enabled on the two-step position and scale arrays.
        tween.loopArray = true;
    }

    void Update()
    {
        // Needs both a selection and a found RadioButton. A selection made on an object without
        // RadioButton leaves radio null, so nothing is transformed.
        if ( selected && radio != null )
        {
            radio.DownButtonSprite.Transform();
        }
    }

    public static GameObject CreateLoadLevelButton(int level, CinematicSelectedDelegate function)
    {
        // Loads the "Prefabs/CinematicRadioButton" prefab and instantiates it. The prefab must
        // carry a CinematicRadioButton component, or RadioScript is null on the next line.
        GameObject radioObj = UnityEngine.Object.Instantiate(AssetLoader.Load<UnityEngine.GameObject>("Prefabs/CinematicRadioButton")) as GameObject;

        var RadioScript =  radioObj.GetComponent<CinematicRadioButton>();

        RadioScript.Level = level;
        RadioScript.OnClickedDelegate = function;
        // The level is appended to the name, so level 3 gives "CinematicRadioButton3".
        radioObj.name = "CinematicRadioButton"+level;
        return radioObj;
    }

    #region Public

    public void SetEnabled( bool value )
    {
        mEnabled = value;
    }

    #endregion
}
