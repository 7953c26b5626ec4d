using UnityEngine;

/// <summary>
/// Per-device settings: where saves go and which assets and layout the screen gets.
/// </summary>
public static class PlatformConfig
{
	/// <summary>
	/// Root folder of the save files (WSPlayerPrefs): the persistent data folder plus the suffix.
	/// </summary>
	public static string GameSavePath
	{
		get
		{
			return Application.persistentDataPath + ConfigSwitcher.GameSavePathSuffix;
		}
	}
	
	/// <summary>
	/// Folder where downloaded asset bundles are kept: the application's documents folder, which is
	/// its persistent data folder.
	/// </summary>
	public static string GetDocumentsPath()
	{
		return Application.persistentDataPath;
	}
	
	/// <summary>
	/// Full-size sprites. Only the small 480x320 iPhone screens get the half-size ones.
	/// </summary>
	public static bool IsHiDef
	{
		get
		{
			return Screen.width >= 960;
		}
	}
	
	/// <summary>
	/// iPhone and iPod touch: a screen wider than 4:3, so the 1024 wide layout loses 32 on each side.
	/// </summary>
	public static bool IsiPhoneiPod
	{
		get
		{
			return Application.platform == RuntimePlatform.IPhonePlayer && Screen.width * 3 > Screen.height * 4;
		}
	}
	
	/// <summary>
	/// Textures stay loaded between levels, so they can be preloaded in game. Only the handheld
	/// devices lack the memory for it.
	/// </summary>
	public static bool KeepUnusedTextures
	{
		get
		{
			return Application.platform != RuntimePlatform.IPhonePlayer;
		}
	}
}
