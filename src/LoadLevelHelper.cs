using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every scene change goes through here. Levels and cinematics pass through the "LoadingScreen"
/// scene, which loads them additively once its tips are shown; the world map is entered through
/// the "EpisodeInit" scene, which first plays any unlocked cinematic not yet watched.
/// </summary>
public static class LoadLevelHelper
{
    public static ParamsObject GetOrCreateParamObject()
    {
        GameObject paramsObject = GameObject.Find("ParamObject");
        if (paramsObject == null)
        {
            paramsObject = new GameObject("ParamObject");
            return paramsObject.AddComponent<ParamsObject>();
        }
        return paramsObject.GetComponent<ParamsObject>();
    }

    public static void LoadLevel(string sceneName)
    {
        Application.LoadLevel(sceneName);
    }

    /// <summary>
    /// Starts the game level from its beginning.
    /// </summary>
    public static void LoadLevel(int level)
    {
        ParamsObject paramsObject = GetOrCreateParamObject();
        paramsObject.mLevelToLoad = level;
        paramsObject.mContinueGame = false;
        LoadLevel("LevelLoader", new List<LoadingScreenWaitableObject>(), true);
    }

    /// <summary>
    /// LoadingScreenParams picks its tip in Awake from the level in ParamObject, or shows none for
    /// a cinematic, so ParamObject or CinematicParamObject must be filled before this call.
    /// </summary>
    public static void LoadLevel(string sceneName, IList<LoadingScreenWaitableObject> waitables, bool isLevelLoader)
    {
        LoadingScreenParams loadingScreenParams = new GameObject("LoadingScreenParams").AddComponent<LoadingScreenParams>();
        loadingScreenParams.NextLevel = sceneName;
        loadingScreenParams.WaitableObjectsList = waitables;
        loadingScreenParams.isLevelLoader = isLevelLoader;
        Application.LoadLevel("LoadingScreen");
    }

    public static void LoadWorldMap()
    {
        LoadLevel("EpisodeInit");
    }

    /// <summary>
    /// Enters the world map of the game itself, the episode played when none is chosen.
    /// </summary>
    public static void LoadDefaultWorldMap()
    {
        ProgressManager.SetCurrentEpisode(ProgressManager.DefaultEpisode);
        LoadWorldMap();
    }

    /// <summary>
    /// Cinematic 3, for example, is the prefab "Cinematics/Cinematic3" with the subtitles
    /// "Cinematics/Subtitles3" and the music "Cinematic3"; its two camera points are named
    /// "CinematicCamera" and "CinematicCamera02". When it ends the world map is entered again.
    /// </summary>
    public static void PlayCinematic(int cinematicIndex)
    {
        CinematicParamsObject cinematicParams = CinematicParamsObject.GetOrCreate();
        cinematicParams.cinematicIndex = cinematicIndex;
        cinematicParams.AssetToLoad = "Cinematics/Cinematic" + cinematicIndex;
        cinematicParams.SubtitleAsset = "Cinematics/Subtitles" + cinematicIndex;
        cinematicParams.SoundAsset = "Cinematic" + cinematicIndex;
        cinematicParams.AttachToName = "CinematicCamera";
        cinematicParams.onAnimationFinished = new CinematicLoader.LoadWorldMap();
        LoadLevel("Cinematic", new List<LoadingScreenWaitableObject>(), false);
    }
}
