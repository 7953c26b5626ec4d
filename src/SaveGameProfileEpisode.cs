/// <summary>
/// Progress of one profile in one episode, saved in "&lt;ProfileName&gt;/Episodes/&lt;episode&gt;".
/// The arrays are indexed by level number (or cinematic number), starting at 1; the value 1 means
/// yes.
/// </summary>
public class SaveGameProfileEpisode : SavableData
{
    public const string FolderName = "Episodes";

    /// <summary>
    /// Levels 1 to HighestLevelCompleted are completed, since each level unlocks the next one.
    /// </summary>
    public int HighestLevelCompleted;

    // Won with gold (finished before the level's gold time).
    public int[] Gold;
    // Best time in whole seconds, 0 while the level was never completed.
    public int[] levelTime;
    public int[] LevelSeenOnWorldMap;
    public int[] CinematicPlayed;

    /// <summary>
    /// The level the world map selects when it opens: the level last started, or a level just
    /// unlocked.
    /// </summary>
    public int LastLevelPlayed;

    /// <summary>
    /// Set when the last completed level was won with gold for the first time, until the meta-goal
    /// screen has shown the new piece of the city.
    /// </summary>
    public bool LastLevelGoldJustUnlocked;
    public bool PyramidAlreadyUnlocked;
    public bool WorldmapTutorialPlayed;

    public SaveGameProfileEpisode(SaveGameProfile owner, string episodeName) : base(new WSPlayerPrefs(owner.ProfileName + "/" + FolderName + "/" + episodeName))
    {
        // Damaged progress comes back as one consistent whole: the values read are reset too, since
        // they depend on each other (LastLevelPlayed must be playable).
        if (IsCorrupted)
        {
            InitValues();
        }
    }

    /// <summary>
    /// Number of levels won with gold.
    /// </summary>
    public int GetGoldCount()
    {
        int count = 0;
        for (int i = 0; i < Gold.Length; i++)
        {
            if (Gold[i] == 1)
            {
                count++;
            }
        }
        return count;
    }

    protected override void InitValues()
    {
        HighestLevelCompleted = 0;
        Gold = new int[ConfigSwitcher.MaxLevel + 1];
        levelTime = new int[ConfigSwitcher.MaxLevel + 1];
        LevelSeenOnWorldMap = new int[ConfigSwitcher.MaxLevel + 1];
        // The world map shows 5 cinematics, numbered from 1.
        CinematicPlayed = new int[6];
        // Level 1 has a button on the world map from the start.
        LastLevelPlayed = 1;
        LastLevelGoldJustUnlocked = false;
        PyramidAlreadyUnlocked = false;
        WorldmapTutorialPlayed = false;
    }
}
