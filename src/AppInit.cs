/*
 * Sets up global game state at startup: time scale from config, build-type log, then save games,
 * localization, audio, progress and the social login binding.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class AppInit
	: MonoBehaviour
{
	[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
	public void Awake()
	{
		// Scales every time-based update from the first frame on.
		Time.timeScale = ConfigSwitcher.TimeScale;

		string buildType = AppVersionFlag.IsFull ? "Full" : "Lite";
		Debug.Log("You are running the " + buildType + " version of Pyramid Rising");

		SaveGames.Init();

		LocalizationManager.GetInstance();
		AudioManager.Init();
		ProgressManager.Init();
		
		FacebookBinding.init("YOUR_FACEBOOK_APP_ID");
	}
}
