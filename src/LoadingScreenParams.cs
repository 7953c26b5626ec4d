/*
 * Picks the text shown while a level loads. The object survives scene loads. Awake takes the level
 * number from the level-loading param object, or marks a cinematic launch when a
 * CinematicParamObject exists. LoadTipsInfos then reads the tip and fact lines that apply to that
 * level and picks one at random.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class LoadingScreenParams : MonoBehaviour
{
    public string LoadingText = string.Empty;
    public IList<LoadingScreenWaitableObject> WaitableObjectsList = new List<LoadingScreenWaitableObject>();
    public string NextLevel;
    public bool isLevelLoader = true;
    public bool loadDefaultTexture = true;

    private CinematicParamsObject CineParam;
    private static Dictionary<string, int> dm;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);

        // This stays 0 on a cinematic launch, where the chosen text is cleared anyway.
        int level = 0;
        GameObject goBlocOfDestruct = GameObject.Find("CinematicParamObject");

        if (goBlocOfDestruct != null)
        {
            CineParam = goBlocOfDestruct.GetComponent<CinematicParamsObject>();
        }
        else
        {
            var config = LoadLevelHelper.GetOrCreateParamObject();
            level = config.mLevelToLoad;
        }

        LoadTipsInfos(level);
    }

    void LoadTipsInfos(int currentLevel)
    {
        List<string> tipsList = new List<string>();
        List<string> factsList = new List<string>();

        TextAsset txt = AssetLoader.Load<TextAsset>("Configs/LoadingInfos");

        StringReader reader = new StringReader(txt.text);
        string line;

        while ((line = reader.ReadLine()) != null)
        {
            line = line.Trim();
            if (string.IsNullOrEmpty(line)) continue;

            string[] split = line.Split('|');
            // Each line must be Type|first level|last level|text; any other line is logged and
            // skipped.
            if (split.Length != 4)
            {
                Debug.LogError("Unknown loading info : " + line);
                continue;
            }

            // The level range includes both ends, so Tip|2|5|... applies to levels 2 through 5.
            if (currentLevel < int.Parse(split[1]) || currentLevel > int.Parse(split[2])) continue;

            switch (split[0])
            {
                case "Tip": tipsList.Add(split[3]); break;
                case "Fact": factsList.Add(split[3]); break;
            }
        }

        LoadingText = string.Empty;
        bool isFactType = false;
        bool isCineLauch = CineParam != null;

        Debug.Log("currentLevel : " + currentLevel);

        // With ints, Range returns 1 to 100, so this is true 70% of the time and that branch picks
        // a tip; facts come the other 30%.
        isFactType = UnityEngine.Random.Range(1, 101) > 30;

        if (isCineLauch)
        {
            LoadingText = string.Empty;
        }
        else if (isFactType)
        {
            LoadingText = "TIP|" + tipsList[UnityEngine.Random.Range(0, tipsList.Count)];
        }
        else
        {
            LoadingText = "FACT|" + factsList[UnityEngine.Random.Range(0, factsList.Count)];
        }
    }
}
