/*
 * Drives one level button on the world map. CreateLoadLevelButton picks a prefab from the player's
 * progress (not completed, won with gold, or completed), labels and places it, and may start a
 * tutorial scenario. The button reacts to messages sent by name. The first click selects it and
 * starts a looping pulse on its down sprite and its own transform, and OnButtonUnselected stops
 * the pulse and restores the transform. A click while selected locks the button, disables
 * raycasting and loads the level after one second. On a newly unlocked button, the pulse waits for
 * the pop-in tween of NewUnlockedWorldMapRadioButton.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelRadioButton : MonoBehaviour
{
    /// <summary>
    /// Invoked with the level number on every accepted click, before the select-or-start decision.
    /// </summary>
    public LevelSelectedDelegate OnClickedDelegate;
    public bool selected;

    public int  Level = 1;
    /// <summary>
    /// Latched on the click that starts the level; nothing in this class clears it, so later clicks
    /// are ignored.
    /// </summary>
    bool clicked = false;
    /// <summary>
    /// Set once the pulse has started for a newly unlocked button, so Update starts it only once.
    /// </summary>
    bool tweenStarted = false;
    NewUnlockedWorldMapRadioButton newunlock;
    /// <summary>
    /// Stays null until TweenButton runs, so StopTweens does nothing before any pulse exists.
    /// </summary>
    RadioButton radio;
    private bool playSounds = true;
    /// <summary>
    /// Recorded by TweenText and written back by StopTweens, undoing the pulse's shift and shrink.
    /// </summary>
    private Vector3 textPosBeforeTween = Vector3.zero;
    private Vector3 textScaleBeforeTween = Vector3.zero;
    /// <summary>
    /// Cleared by SetEnabled(false), which turns clicks into no-ops.
    /// </summary>
    private bool mEnabled = true;

    public delegate void LevelSelectedDelegate(int level);

    /// <summary>
    /// After one second, writes the level into the shared load parameters as a new game and saves
    /// it as the last level played. It then loads the LevelLoader scene and turns raycasting back
    /// on, which OnButtonClicked switched off.
    /// </summary>
    IEnumerator startLevel()
    {
        yield return new WaitForSeconds(1.0f);

        ParamsObject param = LoadLevelHelper.GetOrCreateParamObject();
        param.mLevelToLoad = Level;
        param.mContinueGame = false;

        SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.LastLevelPlayed = Level;
        SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.Save();

        LoadLevelHelper.LoadLevel("LevelLoader", new List<LoadingScreenWaitableObject>() { }, true);

        RayCasterManager.Instance().mRaycasting = true;
    }
    void OnButtonClicked()
    {
        if (!mEnabled) {
            return;
        }

        if (clicked)
        {
            return;
        }

        // The scenario trigger and the delegate fire on every click that passes the guards,
        // whether it selects or starts.
        ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.LevelClicked(Level));

        if (OnClickedDelegate != null) 
        {
            OnClickedDelegate(Level);
        }

        // A first click on an unselected button only selects it; the click sound is skipped while
        // SetSelected runs.
        if (!selected)
        {
            if (playSounds) {
                AudioManager.PlaySFX("03_GUI_button_click", false);
            }
            OnButtonSelected();
        }
        else 
        {
            // Set before the coroutine starts, so a repeated click during the one-second wait
            // cannot start the level twice.
            clicked = true;
            AudioManager.PlaySFX("72_world_map_start_level");
            RayCasterManager.Instance().mRaycasting = false;
            StartCoroutine(startLevel());
        }
    }

    void OnButtonUnselected()
    {
        selected = false;
        StopTweens();
    }

    void StopTweens() 
    {
        // radio is set only by TweenButton, so a non-null value means a pulse was built and the
        // saved text position and scale are valid.
        if (radio != null)
        {
            Destroy(radio.DownButtonSprite.GetGameObject().GetComponent<UnityTween>());
            Destroy(gameObject.GetComponent<UnityTween>());  
            // Restores the down sprite to unit scale and to the normal sprite's centre.
            radio.DownButtonSprite.clientTransform.localScale = new Vector3(1, 1, 1);
            radio.DownButtonSprite.SetCenterPosition(radio.NormalButtonSprite.GetCenterPosition());
            transform.position = textPosBeforeTween;
            transform.localScale = textScaleBeforeTween;
        }
    }

    /// <summary>
    /// Attaches a two-step tween to the down sprite: over 0.65 s it moves 4 units and shrinks to
    /// 0.9, then over the next 0.65 s it returns to scale 1. The targets use the negated centre y;
    /// a centre at (100, 50) gives (100, -54, -620) and then (100, -50, -620).
    /// </summary>
    void TweenButton()
    {
        radio = GetComponent<RadioButton>();
        if (radio == null)
        {
            // Without a RadioButton there is nothing to pulse.
            return;
        }
        float scale = 1.0f;
        float scaleDown = 0.9f;//or as you wish
        float time = 0.65f;//or as you wish
        Vector3 currentPos = (Vector3)radio.DownButtonSprite.GetCenterPosition();

        UnityTween tw = radio.DownButtonSprite.GetGameObject().AddComponent<UnityTween>();
        tw.scales = new TweenScaleObject[2];
        tw.positions = new TweenPositionObject[2];

        TweenPositionObject p = new TweenPositionObject();
        p.delay = 0.0f;
        p.totalTime = time;
        p.ease = Ease.EaseOutSine;
        p.tweenValue = new Vector3(currentPos.x, -currentPos.y-4, -620);
        tw.positions[0] = p;

        TweenScaleObject s =  new TweenScaleObject();
        s.delay = 0.0f;
        s.ease = Ease.EaseOutSine;
        s.totalTime = time;
        s.tweenValue.x = scaleDown;
        s.tweenValue.y = scaleDown;
        s.tweenValue.z = 0;
        tw.scales[0] = s;

        p = new TweenPositionObject();
        p.delay = time;
        p.totalTime = time;
        p.ease = Ease.EaseOutSine;
        p.tweenValue = new Vector3(currentPos.x, -currentPos.y, -620);
        tw.positions[1] = p;

        s = new TweenScaleObject();
        s.delay = time;
        s.ease = Ease.EaseOutSine;
        s.totalTime = time;
        s.tweenValue.x = scale;
        s.tweenValue.y = scale;
        s.tweenValue.z = 0;
        tw.scales[1] = s;

        tw.loopArray = true;
    }

    void TweenText()
    {
        float scale = 1.0f;
        float scaleDown = 0.9f;//or as you wish
        float time = 0.65f;//or as you wish
        // Removing an existing tween first keeps a single tween on this object.
        if(gameObject.transform.gameObject.GetComponent<UnityTween>() != null)
        {
            Destroy(gameObject.transform.gameObject.GetComponent<UnityTween>());
        }

        UnityTween tw = gameObject.transform.gameObject.AddComponent<UnityTween>();
        Vector3 currentPos = transform.position;
        textPosBeforeTween = currentPos;
        textScaleBeforeTween = transform.localScale;

        tw.scales = new TweenScaleObject[2];
        tw.positions = new TweenPositionObject[2];

        TweenPositionObject p = new TweenPositionObject();
        p.delay = 0.0f;
        p.totalTime = time;
        p.ease = Ease.EaseOutSine;
        // Unlike in TweenButton, y is not negated: the text drops 4 units from its current
        // position and comes back.
        p.tweenValue = new Vector3(currentPos.x, currentPos.y - 4, -620);
        tw.positions[0] = p;

        TweenScaleObject s =  new TweenScaleObject();
        s.delay = 0.0f;
        s.ease = Ease.EaseOutSine;
        s.totalTime = time;
        s.tweenValue.x = scaleDown;
        s.tweenValue.y = scaleDown;
        s.tweenValue.z = 0;
        tw.scales[0] = s;

        p = new TweenPositionObject();
        p.delay = time;
        p.totalTime = time;
        p.ease = Ease.EaseOutSine;
        p.tweenValue = new Vector3(currentPos.x, currentPos.y, -620);
        tw.positions[1] = p;

        s = new TweenScaleObject();
        s.delay = time;
        s.ease = Ease.EaseOutSine;
        s.totalTime = time;
        s.tweenValue.x = scale;
        s.tweenValue.y = scale;
        s.tweenValue.z = 0;
        tw.scales[1] = s;

        tw.loopArray = true;
    }

    void OnButtonSelected()
    {
        newunlock = GetComponent<NewUnlockedWorldMapRadioButton>();
        selected = true;
        // A newly unlocked button whose pop-in is still running is only marked selected; Update
        // starts the pulse once the pop-in is done.
        if (newunlock != null && newunlock.TweenIsDone)
        {
            tweenStarted = true;
            StopTweens();
            TweenButton();
            TweenText();
        }
		else if (newunlock == null)
		{
			StopTweens();
			TweenButton();
		    TweenText();
		}

    }

    void Update() 
    {
        // Starts the deferred pulse once the pop-in has finished and no scenario is displayed; it
        // does not check selected.
        if (newunlock != null && newunlock.TweenIsDone && tweenStarted == false && !ScenarioManager.ScenarioDisplayed) {
            tweenStarted = true;
            TweenButton();
            TweenText();
        }
        if (selected == true && radio != null) {
            // Refreshes the down sprite's transform each frame while selected.
            radio.DownButtonSprite.Transform();
        }
    }

    /// <summary>
    /// Sets the level, name, parent and label, then initialises the RadioButton at pos, shifted by
    /// (10, 10) for levels won with gold.
    /// </summary>
    static void SetupButton(int level, Transform parent, Vector2 pos, GameObject obj)
    {
        obj.GetComponent<LevelRadioButton>().Level = level;
        obj.name = "LevelButton" + level.ToString();
        obj.transform.parent = parent;
        RadioButton radioButton = obj.GetComponent<RadioButton>();
        radioButton.textLabel.text = level.ToString();
		// Levels above 40 get a longer label that still contains the number.
		if (level > 40)
		{
			radioButton.textLabel.text = "Louise's (" + level + ")";
		}
        Vector2 offset = (ProgressManager.Progress.IsLevelWonWithGold(level) ? new Vector2(10, 10) : new Vector2(0, 0));
        radioButton.Init(radioButton.NormalSpriteName, radioButton.DownSpriteName, pos + offset, radioButton.mHasResourcePopup);
    }

    public static GameObject CreateLoadLevelButton(int level, Vector2 pos, Transform parent, LevelSelectedDelegate function)
    {
        GameObject obj = null;
		
        // Gold is checked only for completed levels, so each level gets exactly one of the three
        // prefabs.
        bool levelCompleted = ProgressManager.Progress.IsLevelCompleted(level);
        if (!levelCompleted)
        {
            obj = Instantiate(AssetLoader.Load<GameObject>("Prefabs/UnplayedLevelRadioButton")) as GameObject;
            SetupButton(level, parent, pos, obj);
            // The first time an uncompleted level appears, it is marked seen, saved and given the
            // pop-in component. For level 1, ScenarioManager is also told level 100 was loaded.
            if (ProgressManager.Progress.IsLevelNeverSeenOnWorldMap(level))
            {
                SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.LevelSeenOnWorldMap[level] = 1;
                SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.Save();
                obj.AddComponent<NewUnlockedWorldMapRadioButton>();
                if (level == 1)
                {
                    ScenarioManager.OnLevelWasLoaded(100);
                }
            }
        }
        else if (ProgressManager.Progress.IsLevelWonWithGold(level))
        {
            // With exactly one gold level and the world map tutorial not yet played,
            // ScenarioManager is told level 101 was loaded. The flag is then saved, so this
            // happens once.
            if (SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.GetGoldCount() == 1 && !SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.WorldmapTutorialPlayed)
            {
                ScenarioManager.OnLevelWasLoaded(101);
                SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.WorldmapTutorialPlayed = true;
                SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.Save();
            }
            obj = Instantiate(AssetLoader.Load<GameObject>("Prefabs/GoldLevelRadioButton")) as GameObject;
            SetupButton(level, parent, pos, obj);
        }
        else
        {
            obj = Instantiate(AssetLoader.Load<GameObject>("Prefabs/LevelRadioButton")) as GameObject;
            SetupButton(level, parent, pos, obj);   
        }

        // The delegate is wired after setup, whichever prefab was chosen.
        obj.GetComponent<LevelRadioButton>().OnClickedDelegate = function;

        return obj;
    }

    public void SetEnabled(bool value) {
        mEnabled = value;
    }

    /// <summary>
    /// Simulates a hit and then a click by message, with the click sound muted; playSounds is
    /// restored afterwards.
    /// </summary>
    public void SetSelected()
    {
        playSounds = false;
        base.gameObject.SendMessage("OnHitByRayCast", SendMessageOptions.DontRequireReceiver);
        base.gameObject.SendMessage("OnButtonClicked", SendMessageOptions.DontRequireReceiver);
        playSounds = true;
    }
}
