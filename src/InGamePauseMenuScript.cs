/*
 * Handles the pause-menu buttons: resume play, restart the current level, or save and leave for
 * the world map or main menu. Whatever the action, the pause is deactivated after the switch.
 */
using UnityEngine;
using System.Collections.Generic;

public class InGamePauseMenuScript : MonoBehaviour 
{
    public void OnButtonClicked()
    {
        AudioManager.PlaySFX("01_menu_click");

        switch (gameObject.GetComponent<Button>().mAssociatedAction)
        {
            case "Resume":
                ResumeSound();
                break;
            case "Restart":
                ParamsObject obj = LoadLevelHelper.GetOrCreateParamObject();
                obj.mLevelToLoad = LevelLoader.Instance.GetCurrentLevel();
                // The current level is reloaded through the LevelLoader scene as a fresh game, not
                // a continued one.
                obj.mContinueGame = false;
                LoadLevelHelper.LoadLevel("LevelLoader", new List<LoadingScreenWaitableObject>(), true);
                break;
            case "World_Map":
                // Unlock values are updated and the game is saved before the level is left.
                WorldMapPageHandler.Instance().UpdateUnlockValue();
                SceneSerializer.GetInstance().SaveGame();
                LoadLevelHelper.LoadWorldMap();
                break;
            case "Main_Menu":
                WorldMapPageHandler.Instance().UpdateUnlockValue();
                SceneSerializer.GetInstance().SaveGame();
                LoadLevelHelper.LoadLevel("Menu");
                break;
        }

        PauseManager.Instance().DeactivatePause();
    }

    private static void ResumeSound()
    {
        // Only audio sources that carry an AudioPause are unpaused, then background music resumes.
        // Of the four actions, only Resume calls this.
        AudioSource[] objects = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];

        foreach (AudioSource b in objects)
        {
            var pause = b.GetComponent<AudioPause>();
            if (pause != null)
            {
                pause.OnMenuPause(false);
            }
        }

        AudioManager.ResumeBGM();
    }
}
