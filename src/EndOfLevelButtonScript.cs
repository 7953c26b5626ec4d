/*
 * Plays a click, then after 0.05 seconds of game time maps the Button's associated action string
 * to a scene change. For some actions it first writes follow-up targets into the shared
 * ParamsObject returned by LoadLevelHelper. Action strings not listed in the switch do nothing.
 */
using UnityEngine;
using System.Collections;

public class EndOfLevelButtonScript : MonoBehaviour
{
    public void OnButtonClicked()
    {
        AudioManager.PlaySFX("01_menu_click");

        //Do this stuff only after sound has played
        StartCoroutine(DoActionsAfterSound(gameObject.GetComponent<Button>().mAssociatedAction));
        ParamsObject obj = LoadLevelHelper.GetOrCreateParamObject();
    }

    private IEnumerator DoActionsAfterSound(string action)
    {
        yield return new WaitForSeconds(.05f);
        ParamsObject obj = LoadLevelHelper.GetOrCreateParamObject();
        switch (action)
        {
            case "Continue":
                LoadLevelHelper.LoadWorldMap();
                break;
            // Both MetaGoal cases load the MetaGoal scene first. mSceneToLoad, plus mLevelToLoad
            // on retry, record where to go afterwards.
            case "MetaGoalThenRetry":
                obj.mLevelToLoad = LevelLoader.Instance.GetCurrentLevel();
                obj.mSceneToLoad = "LevelLoader";
                LoadLevelHelper.LoadLevel("MetaGoal");
                break;
            case "MetaGoalThenContinue":
                obj.mSceneToLoad = "WorldMap";
                LoadLevelHelper.LoadLevel("MetaGoal");
                break;
            case "Retry":
                obj.mLevelToLoad = LevelLoader.Instance.GetCurrentLevel();
                // A retry reloads LevelLoader with the current level, an empty waitable list and a
                // true flag.
                LoadLevelHelper.LoadLevel("LevelLoader", new System.Collections.Generic.List<LoadingScreenWaitableObject>(), true);
                break;
            case "SurveyScreen":
                LoadLevelHelper.LoadLevel("Survey");
                break;
        }
    }
}
