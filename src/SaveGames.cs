using System.IO;
using UnityEngine;

/// <summary>
/// Test class for savegame integrity
/// </summary>
public class SaveGameTest : SavableData
{
    public int[] TestArray = new int[60];

    public SaveGameTest() : base(new WSPlayerPrefs("Test")) { }

    private static SaveGameTest mInstance = null;
    public static SaveGameTest Instance
    {
        get
        {
            if (mInstance == null)
            {
                // Created lazily on first access.
                mInstance = new SaveGameTest();
            }
            return mInstance;
        }
    }

    protected override void InitValues()
    {
        for (int i = 0; i < TestArray.Length; i++)
        {
            TestArray[i] = 0;
        }
    }

    public void TestKeyChange()
    {
        return;
    }

    public void TestReset()
    {
        return;
    }

    /// <summary>
    /// Run all test-cases after each other, output will be in console.
    /// </summary>
    public void RunTestCases()
    {
        Debug.Log("Running savegame test cases, should all be true.");
        TestKeyChange();
        TestReset();
        Debug.Log("End savegame test cases");
    }
}

/// <summary>
/// Main SaveGames access class.
/// </summary>
public static class SaveGames
{
    public const int ProfileCount = 4;

    #region get and set methods

    public static int GetCurrentProfile()
    {
        // Needs a current profile to be set; after SetCurrentProfile with an unknown index
        // CurrentProfile is null.
        return SaveGameGlobals.Instance.CurrentProfile.Index;
    }

    #endregion

    /// <summary>
    /// Set the current save-game profile (0 - 3)
    /// </summary>
    /// <param name="profile"></param>
    public static void SetCurrentProfile(int profile)
    {
        if (!SaveGameGlobals.Instance.Profiles.ContainsKey(profile))
        {
            // An unknown index leaves no current profile and skips Save, so the choice stored on
            // disk keeps its previous value.
            SaveGameGlobals.Instance.CurrentProfile = null;
            return;
        }

        SaveGameGlobals.Instance.CurrentProfile = SaveGameGlobals.Instance.Profiles[profile];
        SaveGameGlobals.Instance.Save();
    }

    /// <summary>
    /// Delete savegames for all save-game profiles.
    /// </summary>
    public static void ClearSaveGames()
    {
        // Covers indices 0 to ProfileCount - 1, that is 0 to 3.
        for (int i = 0; i < ProfileCount; i++)
        {
            DeleteProfile(i);
        }
    }

    /// <summary>
    /// Delete savegame for a specific profile.
    /// </summary>
    /// <param name="profile"></param>
    public static void DeleteProfile(int profile)
    {
        // A profile that is no longer present in Profiles has nothing left to delete.
        if (!SaveGameGlobals.Instance.Profiles.ContainsKey(profile))
        {
            return;
        }
        string dir = SaveGameGlobals.Instance.Profiles[profile].ProfileName;

        if (Directory.Exists(PlatformConfig.GameSavePath + "/" + dir))
        {
            // Recursive delete removes the folder with all files and subfolders inside it.
            Directory.Delete(PlatformConfig.GameSavePath + "/" + dir, true);
        }

        // The entry is removed only after the folder delete returns, so an exception from
        // Directory.Delete leaves the profile listed.
        SaveGameGlobals.Instance.Profiles.Remove(profile);
    }

    public static void Init()
    {
    }
}
