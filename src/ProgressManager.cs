using UnityEngine;

/// <summary>
/// Unlock rules of levels, gold and cinematics, on top of the current profile's episode save.
/// Levels 1 to ConfigSwitcher.MaxLevel are played in order: the highest playable level is the one
/// after the highest completed level.
/// </summary>
public static class ProgressManager
{
    /// <summary>
    /// Product identifier of the game itself (see DLCContent).
    /// </summary>
    public const string DefaultEpisode = "FullGame";

    private static EpisodeProgress mCurrentProgress = null;

    public static void Init()
    {
        SetCurrentEpisode(DefaultEpisode);
    }

    public static EpisodeProgress CurrentProgress
    {
        get { return mCurrentProgress; }
    }

    /// <summary>
    /// The same object as CurrentProgress.
    /// </summary>
    public static EpisodeProgress Progress
    {
        get { return mCurrentProgress; }
    }

    public static void SetCurrentEpisode(string productIdentifier)
    {
        mCurrentProgress = new EpisodeProgress(new EpisodeInfo(productIdentifier));
    }

    public static int HighestLevelCompleted
    {
        get { return SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.HighestLevelCompleted; }
    }

    public static int HighestLevelPlayable
    {
        get { return Mathf.Min(HighestLevelCompleted + 1, ConfigSwitcher.MaxLevel); }
    }

    /// <summary>
    /// The level the world map selects on opening: the level last started, or the level just
    /// unlocked (see WorldMapGUI.Start). It is 1 before any level was played.
    /// </summary>
    public static int LastLevelCompleted
    {
        get { return SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.LastLevelPlayed; }
    }

    /// <summary>
    /// Records a completed level: the next level becomes playable, gold and the best time are kept,
    /// and the achievements of the level and of its chapter are handed to the AchievementManager.
    /// Returns true when the level was won with gold for the first time.
    /// </summary>
    public static bool OnLevelCompleted(int level, bool wonWithGold, int levelTime)
    {
        SaveGameProfileEpisode saved = SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode;
        EpisodeInfo episode = mCurrentProgress.episode;

        bool completedFirstTime = !mCurrentProgress.IsLevelCompleted(level);
        bool goldJustUnlocked = wonWithGold && saved.Gold[level] != 1;

        if (completedFirstTime)
        {
            saved.HighestLevelCompleted = level;
        }
        if (goldJustUnlocked)
        {
            saved.Gold[level] = 1;
        }
        if (saved.levelTime[level] == 0 || levelTime < saved.levelTime[level])
        {
            saved.levelTime[level] = levelTime;
        }
        saved.LastLevelGoldJustUnlocked = goldJustUnlocked;
        saved.Save();

        int chapter = episode.GetChapter(level);
        int[] chapterMinMax = episode.GetChapterMinMax(chapter);
        bool completedChapterFirstTime = completedFirstTime && level == chapterMinMax[1];
        bool completedChapterWithGoldFirstTime = goldJustUnlocked;
        for (int i = chapterMinMax[0]; i <= chapterMinMax[1]; i++)
        {
            if (saved.Gold[i] != 1)
            {
                completedChapterWithGoldFirstTime = false;
            }
        }
        AchievementManager.Instance().OnLevelCompleted(completedChapterFirstTime, completedChapterWithGoldFirstTime, chapter);

        return goldJustUnlocked;
    }

    /// <summary>
    /// Share of the profile's current episode done, from 0 to 100: each level counts once when
    /// completed and once when won with gold. A missing profile gives 0.
    /// </summary>
    public static float GetProfileProgressPercent(SaveGameProfile profile)
    {
        if (profile == null)
        {
            return 0f;
        }
        SaveGameProfileEpisode saved = profile.CurrentEpisode;
        return (saved.HighestLevelCompleted + saved.GetGoldCount()) * 100f / (2 * ConfigSwitcher.MaxLevel);
    }

    /// <summary>
    /// Cheat: every level of the current episode completed with gold, and every achievement.
    /// </summary>
    public static void UnlockAll()
    {
        SaveGameProfileEpisode saved = SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode;
        saved.HighestLevelCompleted = ConfigSwitcher.MaxLevel;
        for (int level = 1; level <= ConfigSwitcher.MaxLevel; level++)
        {
            saved.Gold[level] = 1;
        }
        saved.Save();
        AchievementManager.UnlockAll();
    }
}
