using System;
using UnityEngine;

// Token: 0x020000B4 RID: 180
public class PauseManager
{
	// Token: 0x0400038E RID: 910
	private static PauseManager mInstance = null;

	// Token: 0x0400038F RID: 911
	private bool mIsPauseActivated;

	// Token: 0x04000390 RID: 912
	private GameObject mPauseGUIGameObject;

	// Token: 0x04000391 RID: 913
	public PauseManager()
	{
	}

	// Token: 0x06000545 RID: 1349 RVA: 0x00020DF4 File Offset: 0x0001EFF4
	public static PauseManager Instance()
	{
		if (PauseManager.mInstance == null)
		{
			PauseManager.mInstance = new PauseManager();
		}
		return PauseManager.mInstance;
	}

	// Token: 0x06000546 RID: 1350 RVA: 0x00020E0B File Offset: 0x0001F00B
	public static void OnLevelWasLoaded(int level)
	{
		// Clearing the instance on each level load means the next call starts unpaused with no
		// overlay reference from the old scene.
		PauseManager.mInstance = null;
	}

	// Token: 0x06000547 RID: 1351 RVA: 0x00020E13 File Offset: 0x0001F013
	public void ActivatePause()
	{
		this.ActivatePause(true);
	}

	// Token: 0x06000548 RID: 1352 RVA: 0x00020E20 File Offset: 0x0001F020
	public void ActivatePause(bool showDialog)
	{
		// In the level editor nothing is paused, not even the flag.
		if (ConfigSwitcher.LevelDesign.IsLevelEditor)
		{
			return;
		}
		AudioPause[] array = UnityEngine.Object.FindObjectsOfType(typeof(AudioPause)) as AudioPause[];
		foreach (AudioPause audioPause in array)
		{
			audioPause.OnMenuPause(true);
		}
		AudioManager.PauseBGM();
		this.mIsPauseActivated = true;
		Time.timeScale = 0f;
		// With showDialog false, time and sound stop but no menu is made and tutorial animations
		// keep running.
		if (showDialog)
		{
			this.mPauseGUIGameObject = (UnityEngine.Object.Instantiate(AssetLoader.Load<GameObject>("Prefabs/PauseMenuGUI")) as GameObject);
			// This name is what IsPauseMenuContains matches, so the two strings must stay equal.
			this.mPauseGUIGameObject.name = "PauseManager";
			UnityEngine.Object[] array3 = UnityEngine.Object.FindObjectsOfType(typeof(TutorialAnimation));
			foreach (UnityEngine.Object obj in array3)
			{
				(obj as TutorialAnimation).DoPause(true);
			}
		}
	}

	// Token: 0x06000549 RID: 1353 RVA: 0x00020F08 File Offset: 0x0001F108
	public void DeactivatePause()
	{
		this.mIsPauseActivated = false;
		// Time resumes at the configured scale, not at 1, so a slowed or sped-up game keeps its
		// speed.
		Time.timeScale = ConfigSwitcher.TimeScale;
		if (this.mPauseGUIGameObject != null)
		{
			// FreeButton releases the background sprite and the four buttons before the overlay
			// object is destroyed, so they do not stay behind.
			this.mPauseGUIGameObject.GetComponent<PauseMenuGUI>().FreeButton();
			UnityEngine.Object.Destroy(this.mPauseGUIGameObject);
			UnityEngine.Object[] array = UnityEngine.Object.FindObjectsOfType(typeof(TutorialAnimation));
			foreach (UnityEngine.Object obj in array)
			{
				(obj as TutorialAnimation).DoPause(false);
			}
		}
		AudioPause[] array3 = UnityEngine.Object.FindObjectsOfType(typeof(AudioPause)) as AudioPause[];
		foreach (AudioPause audioPause in array3)
		{
			audioPause.OnMenuPause(false);
		}
		AudioManager.ResumeBGM();
	}

	// Token: 0x0600054A RID: 1354 RVA: 0x00020FF8 File Offset: 0x0001F1F8
	public bool IsPauseActivated()
	{
		return this.mIsPauseActivated;
	}

	// Token: 0x0600054B RID: 1355 RVA: 0x00021000 File Offset: 0x0001F200
	public static bool IsPauseMenuContains(GameObject go)
	{
		// Only direct children of the overlay count, and the check goes by name alone, so any
		// object named this way also matches.
		return go.transform.parent != null && go.transform.parent.name == "PauseManager";
	}
}
