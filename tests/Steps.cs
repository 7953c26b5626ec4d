// Command sequences that many tests repeat.
public static class Steps
{
	// The first scene: the splash, skipped by a click, then the menu (first start: the enter-name screen).
	public static string[] Start(params string[] then)
	{
		return ["wait 0.1", "click 512 384", "wait 2.6", .. then];
	}

	// First start: names the first profile, which opens the main menu.
	public static string[] StartAs(string name, params string[] then)
	{
		return Start([TypeName(name), "key Return", "wait 0.1", .. then]);
	}

	// On the enter-name screen: erases the default name ("Profile") and types this one.
	public static string TypeName(string name)
	{
		return "type \b\b\b\b\b\b\b" + name;
	}

	// First start as a new profile, then Play: the first cinematic, skipped by a click, then the world map.
	public static string[] ToWorldMap(string name, params string[] then)
	{
		return StartAs(name, ["click 745 557", "wait 2", "click FadeMask", "wait 1", .. then]);
	}

	// From the main menu: Play, then a level on the world map (one click selects it, the next plays
	// it), through the loading screen and past its tip: the level runs.
	public static string[] PlayLevel(int level, params string[] then)
	{
		return ["click 745 557", "wait 1", "click LevelButton" + level, "wait 0.1", "click LevelButton" + level, "wait 4", "click TIP_CLICK", "wait 0.1", .. then];
	}

	// Before the run, saves (in the game's own files and format) a profile "Alice" that has completed
	// the levels below this one; the run starts, and the level is played from the world map.
	public static string[] PlayUnlockedLevel(GameRun run, int level, params string[] then)
	{
		string Levels(System.Func<int, int> value) => string.Join(",", System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 41), value));
		System.IO.Directory.CreateDirectory(run.DataPath + "/Alice/Episodes");
		System.IO.File.WriteAllText(run.DataPath + "/Globals.txt", "Language = English\nMusicVolume = 10\nSoundVolume = 10\nFullscreen = 0\nCurrentProfileIndex = 0\nDLCAmount = -1\nDLCCached = 0,0\nDLCDownloaded = 0,0\nDLCPurchased = 0,0\n");
		System.IO.File.WriteAllText(run.DataPath + "/Alice/Profile.txt", "Index = 0\nAchievementUnlocks = " + string.Join(",", new int[21]) + "\nAchievementUnlocksData = " + string.Join(",", new int[21]) +
			"\nFacebookID = \nFacebookName = \nGameSaved = None\nGameSavedEpisode = \nGameStateLevelToLoad = 0\n");
		System.IO.File.WriteAllText(run.DataPath + "/Alice/Episodes/FullGame.txt", "HighestLevelCompleted = " + (level - 1) + "\nGold = " + Levels(i => 0) +
			"\nlevelTime = " + Levels(i => i > 0 && i < level ? 600 : 0) + "\nLevelSeenOnWorldMap = " + Levels(i => i > 0 && i <= level ? 1 : 0) +
			"\nCinematicPlayed = 0,1,1,1,1,1\nLastLevelPlayed = " + System.Math.Max(level - 1, 1) + "\nLastLevelGoldJustUnlocked = 0\nPyramidAlreadyUnlocked = 0\nWorldmapTutorialPlayed = 0\n");
		return Start(PlayLevel(level, then));
	}
}
