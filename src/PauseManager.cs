/*
 * Controls game pause through one lazily built shared instance. Pausing stops every AudioPause
 * component and the background music and sets the time scale to zero. When asked, it also spawns
 * the pause menu prefab and pauses tutorial animations. DeactivatePause undoes these steps and
 * restores the configured time scale. The spawned menu is renamed so IsPauseMenuContains can
 * recognise its children by their parent's name.
 */
using System;
using UnityEngine;

public class PauseManager
{
	private static PauseManager mInstance = null;

	private bool mIsPauseActivated;

	private GameObject mPauseGUIGameObject;

	public PauseManager()
	{
	}

	public static PauseManager Instance()
	{
		if (PauseManager.mInstance == null)
		{
			PauseManager.mInstance = new PauseManager();
		}
		return PauseManager.mInstance;
	}

	public static void OnLevelWasLoaded(int level)
	{
		// Drops the instance so the next Instance() call builds a fresh one for the new level.
		PauseManager.mInstance = null;
	}

	public void ActivatePause()
	{
		this.ActivatePause(true);
	}

	public void ActivatePause(bool showDialog)
	{
		// In the level editor pausing does nothing at all, not even freezing time.
		if (ConfigSwitcher.LevelDesign.IsLevelEditor)
		{
			return;
		}
		AudioPause[] audioPauses = UnityEngine.Object.FindObjectsOfType(typeof(AudioPause)) as AudioPause[];
		foreach (AudioPause audioPause in audioPauses)
		{
			audioPause.OnMenuPause(true);
		}
		AudioManager.PauseBGM();
		this.mIsPauseActivated = true;
		Time.timeScale = 0f;
		if (showDialog)
		{
			this.mPauseGUIGameObject = (UnityEngine.Object.Instantiate(AssetLoader.Load<GameObject>("Prefabs/PauseMenuGUI")) as GameObject);
			// IsPauseMenuContains compares parent names against this exact string.
			this.mPauseGUIGameObject.name = "PauseManager";
			UnityEngine.Object[] tutorialAnimations = UnityEngine.Object.FindObjectsOfType(typeof(TutorialAnimation));
			foreach (UnityEngine.Object obj in tutorialAnimations)
			{
				(obj as TutorialAnimation).DoPause(true);
			}
		}
	}

	public void DeactivatePause()
	{
		this.mIsPauseActivated = false;
		Time.timeScale = ConfigSwitcher.TimeScale;
		// Only a pause shown with a dialog has GUI to free and tutorial animations to resume.
		if (this.mPauseGUIGameObject != null)
		{
			this.mPauseGUIGameObject.GetComponent<PauseMenuGUI>().FreeButton();
			UnityEngine.Object.Destroy(this.mPauseGUIGameObject);
			UnityEngine.Object[] tutorialAnimations = UnityEngine.Object.FindObjectsOfType(typeof(TutorialAnimation));
			foreach (UnityEngine.Object obj in tutorialAnimations)
			{
				(obj as TutorialAnimation).DoPause(false);
			}
		}
		AudioPause[] audioPauses = UnityEngine.Object.FindObjectsOfType(typeof(AudioPause)) as AudioPause[];
		foreach (AudioPause audioPause in audioPauses)
		{
			audioPause.OnMenuPause(false);
		}
		AudioManager.ResumeBGM();
	}

	public bool IsPauseActivated()
	{
		return this.mIsPauseActivated;
	}

	public static bool IsPauseMenuContains(GameObject go)
	{
		return go.transform.parent != null && go.transform.parent.name == "PauseManager";
	}
}
