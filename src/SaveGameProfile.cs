using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// One player slot. Everything of the profile is stored in a folder named after it:
/// "&lt;ProfileName&gt;/Profile" (this file), "&lt;ProfileName&gt;/Gameplay" (the level to continue)
/// and "&lt;ProfileName&gt;/Episodes/&lt;episode&gt;" (progress per episode).
/// </summary>
public class SaveGameProfile : SavableData
{
    public const string FileName = "Profile";

    /// <summary>
    /// Slot of the profile, 0 to SaveGames.ProfileCount - 1.
    /// </summary>
    public int Index;

    // Indexed by Achievement; the value 1 means unlocked.
    public int[] AchievementUnlocks;
    // Progress of the running-total achievements, indexed by Achievement.
    public int[] AchievementUnlocksData;

    public string FacebookID;
    public string FacebookName;

    /// <summary>
    /// State of the level save: "None", "Started" while SceneSerializer writes it, "Completed" once
    /// it can be continued.
    /// </summary>
    public string GameSaved;
    public string GameSavedEpisode;
    public int GameStateLevelToLoad;

    /// <summary>
    /// Progress per episode, by episode name. The episode files found in the profile folder are
    /// loaded with the profile; the others are created when first used.
    /// </summary>
    public Dictionary<string, SaveGameProfileEpisode> Episodes = new Dictionary<string, SaveGameProfileEpisode>();

    private SaveGameProfileGameplay mGameplay;
    public SaveGameProfileGameplay Gameplay
    {
        get
        {
            return mGameplay;
        }
    }

    private string mProfileName;
    /// <summary>
    /// Renaming moves the profile's files to the folder of the new name.
    /// </summary>
    public string ProfileName
    {
        get
        {
            return mProfileName;
        }
        set
        {
            mProfileName = value;
            Move(mProfileName + "/" + FileName);
            mGameplay.Move(mProfileName + "/" + SaveGameProfileGameplay.FileName);
            foreach (KeyValuePair<string, SaveGameProfileEpisode> episode in Episodes)
            {
                episode.Value.Move(mProfileName + "/" + SaveGameProfileEpisode.FolderName + "/" + episode.Key);
            }
        }
    }

    public SaveGameProfile(string profileName) : base(new WSPlayerPrefs(profileName + "/" + FileName))
    {
        // A damaged profile file comes back as one consistent whole: every value, the slot index
        // too, is reset (SaveGameGlobals gives it a free slot).
        if (IsCorrupted)
        {
            InitValues();
        }
        mProfileName = profileName;
        mGameplay = new SaveGameProfileGameplay(this);

        string episodeFolder = PlatformConfig.GameSavePath + "/" + profileName + "/" + SaveGameProfileEpisode.FolderName;
        if (Directory.Exists(episodeFolder))
        {
            foreach (string file in Directory.GetFiles(episodeFolder, "*.txt"))
            {
                string episodeName = Path.GetFileNameWithoutExtension(file);
                Episodes[episodeName] = new SaveGameProfileEpisode(this, episodeName);
            }
        }
    }

    /// <summary>
    /// Progress in the episode being played (ProgressManager.SetCurrentEpisode).
    /// </summary>
    public SaveGameProfileEpisode CurrentEpisode
    {
        get
        {
            string episodeName = ProgressManager.CurrentProgress.episode.Name;
            if (!Episodes.ContainsKey(episodeName))
            {
                Episodes[episodeName] = new SaveGameProfileEpisode(this, episodeName);
            }
            return Episodes[episodeName];
        }
    }

    /// <summary>
    /// True when a level save was completely written in the episode being played.
    /// </summary>
    public bool IsValidResume
    {
        get
        {
            return GameSaved == "Completed" && GameSavedEpisode == ProgressManager.CurrentProgress.episode.Name;
        }
    }

    /// <summary>
    /// Saving the current profile also saves the globals, so that a profile just created stays
    /// the current one at the next start.
    /// </summary>
    public override void Save()
    {
        base.Save();
        if (SaveGameGlobals.Instance.CurrentProfile == this)
        {
            SaveGameGlobals.Instance.Save();
        }
    }

    protected override void InitValues()
    {
        Index = 0;
        int achievementCount = Enum.GetValues(typeof(Achievement)).Length;
        AchievementUnlocks = new int[achievementCount];
        AchievementUnlocksData = new int[achievementCount];
        FacebookID = string.Empty;
        FacebookName = string.Empty;
        GameSaved = "None";
        GameSavedEpisode = string.Empty;
        GameStateLevelToLoad = 0;
    }
}
