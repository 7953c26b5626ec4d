using UnityEngine;

/// <summary>
/// Carries the player's choices from one scene to the next on the persistent "ParamObject"; get it
/// through LoadLevelHelper.GetOrCreateParamObject.
/// </summary>
public class ParamsObject : MonoBehaviour
{
    public int mLevelToLoad;
    /// <summary>
    /// Set to resume the saved game; LevelLoader clears it once the save is restored.
    /// </summary>
    public bool mContinueGame;
    /// <summary>
    /// Where MetaGoal goes next: "Menu", "WorldMap" or "LevelLoader".
    /// </summary>
    public string mSceneToLoad = string.Empty;
    /// <summary>
    /// Sub-menu the Menu scene opens ("Credits", "Extra", "Episodes"); MenuManager clears it.
    /// </summary>
    public string mMenuToLoad = string.Empty;
    public bool mCameFromWorldMap;
    public bool mGameFinished;
    // Level editor: load the level from a local file, or from the built-in level mLevelToLoad.
    public bool mLoadLevelFromLocalFile;
    public string mFilePath = string.Empty;
    public bool mLoadedFromBuiltInLevel;

    public ParamsObject()
    {
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
