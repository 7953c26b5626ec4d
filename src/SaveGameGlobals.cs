using System.Collections.Generic;
using System.IO;

/// <summary>
/// Settings shared by all profiles, saved in "Globals" at the root of the save folder, and the
/// profile slots. Each profile lives in its own folder (see SaveGameProfile), so the slots are found
/// again at start by the folders that hold a profile file; the profile file keeps its slot index.
/// </summary>
public class SaveGameGlobals : SavableData
{
    public string Language;
    public int MusicVolume;
    public int SoundVolume;
    public bool Fullscreen;

    /// <summary>
    /// Slot of the current profile. It keeps its value when the current profile is set to null, so
    /// that the empty slot can be filled by a new profile.
    /// </summary>
    public int CurrentProfileIndex;

    /// <summary>
    /// Number of DLCContentData entries stored, -1 until the DLC list was saved once.
    /// </summary>
    public int DLCAmount;
    public string[] DLCContentData;

    // Indexed like the product map of DLCContent: 0 "FullGame", 1 "DLC0". The value 1 means yes.
    public int[] DLCCached;
    public int[] DLCDownloaded;
    public int[] DLCPurchased;

    /// <summary>
    /// The profiles by slot, 0 to SaveGames.ProfileCount - 1. An empty slot has no entry.
    /// </summary>
    public Dictionary<int, SaveGameProfile> Profiles = new Dictionary<int, SaveGameProfile>();

    private SaveGameProfile mCurrentProfile = null;
    public SaveGameProfile CurrentProfile
    {
        get
        {
            return mCurrentProfile;
        }
        set
        {
            mCurrentProfile = value;
            if (value != null)
            {
                CurrentProfileIndex = value.Index;
            }
        }
    }

    private SaveGameGlobals() : base(new WSPlayerPrefs("Globals"))
    {
        // Every folder of the save root that holds a profile file is a profile, named after the
        // folder. A deleted profile has lost its folder, so it is not found again.
        List<SaveGameProfile> damaged = new List<SaveGameProfile>();
        if (Directory.Exists(PlatformConfig.GameSavePath))
        {
            foreach (string directory in Directory.GetDirectories(PlatformConfig.GameSavePath))
            {
                if (File.Exists(directory + "/" + SaveGameProfile.FileName + ".txt"))
                {
                    SaveGameProfile profile = new SaveGameProfile(Path.GetFileName(directory));
                    if (profile.IsCorrupted)
                    {
                        damaged.Add(profile);
                    }
                    else
                    {
                        Profiles[profile.Index] = profile;
                    }
                }
            }
        }
        // A damaged profile file has lost its slot: it takes the current slot when no profile holds
        // it (the slot it most likely had), else the first free one.
        foreach (SaveGameProfile profile in damaged)
        {
            profile.Index = Profiles.ContainsKey(CurrentProfileIndex) ? 0 : CurrentProfileIndex;
            while (Profiles.ContainsKey(profile.Index))
            {
                profile.Index++;
            }
            Profiles[profile.Index] = profile;
        }

        if (Profiles.ContainsKey(CurrentProfileIndex))
        {
            mCurrentProfile = Profiles[CurrentProfileIndex];
        }
    }

    private static SaveGameGlobals mInstance = null;
    public static SaveGameGlobals Instance
    {
        get
        {
            if (mInstance == null)
            {
                // Created lazily on first access, which loads the globals and every profile.
                mInstance = new SaveGameGlobals();
            }
            return mInstance;
        }
    }

    protected override void InitValues()
    {
        // An empty language is replaced by the system language on first start (LocalizationManager).
        Language = string.Empty;
        MusicVolume = 10;
        SoundVolume = 10;
        Fullscreen = false;
        CurrentProfileIndex = 0;
        DLCAmount = -1;
        DLCContentData = new string[2];
        DLCCached = new int[2];
        DLCDownloaded = new int[2];
        DLCPurchased = new int[2];
    }
}
