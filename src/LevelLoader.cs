using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Scene controller of the game scene, on the same object as BuildingsInfoLoader and
/// ServiceManager. It builds the level chosen in ParamObject from "Configs/Levels/Level-n", puts a
/// saved game back on top of it when continuing, then sends OnConfigLoaded so the HUD and the
/// objectives start.
/// </summary>
public class LevelLoader : MonoBehaviour
{
    public static LevelLoader Instance { get; private set; }

    /// <summary>
    /// False until the level is built and restored; the scenario waits for it.
    /// </summary>
    public static bool IsLoaded { get; private set; }

    private int mCurrentLevel;
    private bool mBuildingsInfoLoaded = false;

    public int GetCurrentLevel()
    {
        return mCurrentLevel;
    }

    void Awake()
    {
        Instance = this;
        IsLoaded = false;
        mCurrentLevel = LoadLevelHelper.GetOrCreateParamObject().mLevelToLoad;
    }

    /// <summary>
    /// Sent by BuildingsInfoLoader from its Awake once the building table is filled.
    /// </summary>
    void BuildingsInfoLoaderCompleted()
    {
        mBuildingsInfoLoaded = true;
    }

    /// <summary>
    /// The level is built in Start, when every object of the scene exists ("BackgroundLevel", the
    /// containers, "ResourceGUI"...), and after all Awakes, so the building table is there.
    /// </summary>
    void Start()
    {
        if (!mBuildingsInfoLoaded)
        {
            Debug.LogError("The building table is not loaded, level " + mCurrentLevel + " is not built");
            return;
        }

        ParamsObject paramsObject = LoadLevelHelper.GetOrCreateParamObject();

        // The resource manager outlives the level: each level starts from zero, its clock stopped.
        ResourceManager.Instance().ResetAllResourcesToZero();
        LevelElementFactory.ResetFactory();
        CreateLevelElements(ConfigManager.getConfig(ReadLevel(paramsObject)));

        // The decors were only queued; the baker draws them into the background now.
        IList<string> decorManagerNames = GetDecorManagerNames();
        foreach (BackgroundBaker baker in FindObjectsOfType(typeof(BackgroundBaker)))
        {
            baker.OnDecorsLoaded(decorManagerNames);
        }

        // When continuing, LevelElementFactory skipped the level's buildings: they come from the
        // save.
        bool continueGame = paramsObject.mContinueGame && !ConfigSwitcher.IsSerializationDisabled;
        if (continueGame)
        {
            RestoreBuildings();
        }

        // Every building and road of the level exists from here on.
        LevelElementFactory.CreateObstacles();
        CharacterManager.Instance().Populate();

        if (continueGame)
        {
            // The saved accessibility is kept, but each building finds its road location again:
            // dispatches and the restored characters walk from it.
            foreach (Building building in BuildingManager.Instance().GetBuildings())
            {
                building.GetLocation();
            }
            RestoreCharacters();
            paramsObject.mContinueGame = false;
        }
        else
        {
            // Buildings cut off from the sanctuary by an obstacle start out inaccessible.
            BuildingManager.Instance().UpdateAccessibleBuildings();
        }

        if (ConfigSwitcher.LevelDesign.IsLevelEditor)
        {
            GameObject.Find("LevelDesigner").GetComponent<LevelDesigner>().Init();
        }

        SendMessage("OnConfigLoaded");
        IsLoaded = true;
    }

    private string ReadLevel(ParamsObject paramsObject)
    {
        // The level editor can load a level file it saved, by its path.
        if (paramsObject.mLoadLevelFromLocalFile)
        {
            return File.ReadAllText(paramsObject.mFilePath);
        }

        TextAsset level = AssetLoader.Load<TextAsset>("Configs/Levels/Level-" + mCurrentLevel);
        if (level == null)
        {
            Debug.LogError("Level not found : " + mCurrentLevel);
            return string.Empty;
        }
        return level.text;
    }

    /// <summary>
    /// Each section of the level (STARTINGRESOURCES, OBJECTIVE, BACKGROUND, BUILDING, DECORS,
    /// WAYPOINT, CONNECTION, DECORS_ANIM) becomes one record of its values with TYPE set to the
    /// section name, handed over in file order when the section ends. The enclosing LEVEL section
    /// is not a record.
    /// </summary>
    private static void CreateLevelElements(List<Node> config)
    {
        Hashtable element = new Hashtable();
        foreach (Node node in config)
        {
            if (node.type == NodeType.Section_begin)
            {
                element = new Hashtable();
            }
            else if (node.type == NodeType.Section_end)
            {
                if (node.name != "LEVEL")
                {
                    element["TYPE"] = node.name;
                    LevelElementFactory.CreateLevelElement(element);
                }
            }
            else
            {
                element[node.name] = node.value;
            }
        }
    }

    /// <summary>
    /// Names of the sprite sheets the level's decors are drawn from.
    /// </summary>
    private static IList<string> GetDecorManagerNames()
    {
        List<string> names = new List<string>();
        foreach (LevelElementFactory.DecorElement decor in LevelElementFactory.DecorElements)
        {
            if (!names.Contains(decor.spriteInfo.ManagerInfo.name))
            {
                names.Add(decor.spriteInfo.ManagerInfo.name);
            }
        }
        return names;
    }

    /// <summary>
    /// Puts the saved game back in the order its parts depend on each other. First the resources
    /// and the buildings, which the characters point at by ID...
    /// </summary>
    private static void RestoreBuildings()
    {
        SaveGameProfileGameplay gameplay = SaveGameGlobals.Instance.CurrentProfile.Gameplay;

        ResourceManager.Instance().RestoreResources(gameplay.GameStateGold, gameplay.GameStateStone, gameplay.GameStateJoy,
                                                    gameplay.GameStateAvailablePriests, gameplay.GameStateTotalPriests,
                                                    gameplay.GameStateAvailableWorkers, gameplay.GameStateTotalWorkers);

        List<Building> buildings = new List<Building>();
        for (int i = 0; i < gameplay.GameStateBuildingCount; i++)
        {
            Building building = Building.CreateBuildingFromSerial();
            SceneSerializer.Deserialize(SplitFields(gameplay.GameStateBuildings[i]), building);
            // The sprite is drawn from the original info, and the saved state and timers are kept.
            building.SetBuildingInfo(building.GetBuildingInfo(), building.gridPosX, building.gridPosY, true, true);
            BuildingManager.Instance().AddEnforcedIDBuilding(building);
            buildings.Add(building);
        }
        foreach (Building building in buildings)
        {
            // A building saved in the middle of its work gets back the sprite it is turning into,
            // which the saved position is then applied to.
            if (building.CurrentState is Building.StateStructuralWork)
            {
                building.InstantiateConstructingSprite(!building.GetBuildingInfo().IsTreasureUncovered &&
                    !(building.CurrentState is Building.StatePayingNomad) && !(building.CurrentState is Building.StateRemovingCrocodile));
            }
            building.RestoreSerializedValues();
            // The progress bars are created before the saved accessibility updates them.
            building.RestoreProgressBar();
            building.RestoreAccessibility();
        }
    }

    /// <summary>
    /// ...then the characters Populate created, the scenario, the worker upgrade, the level time
    /// and the achievement counts.
    /// </summary>
    private static void RestoreCharacters()
    {
        SaveGameProfileGameplay gameplay = SaveGameGlobals.Instance.CurrentProfile.Gameplay;

        CharacterRestorer.Init();
        CharacterRestorer.FillCharacterLists();
        for (int i = 0; i < gameplay.GameStateCharacterCount; i++)
        {
            string[] fields = SplitFields(gameplay.GameStateCharacters[i]);
            // The first field is "ClassType=<type>".
            CharacterRestorer.RestoreCharacter(fields[0].Split('=')[1], fields);
        }

        ScenarioManager.Deserialize();
        CharacterManager.Deserialize();

        ResourceManager.Instance().SetCurrentTime(gameplay.GameStateCurrentTime);
        ResourceManager.Instance().RestoreTimerRunning();

        AchievementManager.Instance().RestoreAchievementInfo();
    }

    private static string[] SplitFields(string serialized)
    {
        return serialized.Split(new string[] { ":::" }, System.StringSplitOptions.None);
    }
}
