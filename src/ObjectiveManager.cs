/*
 * Keeps a level's objectives in static state and decides each frame whether the level is complete.
 * ServiceManager calls OnLevelWasLoaded on each scene load to clear the list and the flags, calls
 * Init once configuration is loaded, and calls Update every frame; objectives join the list
 * through AddObjective, which initializes each one first. Update does nothing until Init has run
 * or after completion is latched. Otherwise it handles cheat keys when they are enabled, updates
 * every objective, stops the level timer once every objective has started or finished, and,
 * outside the level editor, spawns the end-of-level prefab and may post balancing data. Other
 * managers, such as the ray caster and ResourceManager.GetProgress, read LevelCompleted.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectiveManager
{
    /// <summary>
    /// The list keeps the order in which objectives were added, and UnlockNextObjective relies on
    /// that order to pick the "next" one.
    /// </summary>
    private static IList<Objective> mObjectives = new List<Objective>();

    /// <summary>
    /// Init sets this and a level load clears it; Update returns at its guard while it is false.
    /// </summary>
    private static bool mInitialized = false;
    /// <summary>
    /// Once true, Update returns at its guard on later frames, so the end-of-level branch runs in
    /// one frame only. A level load clears it, and so does an active scenario within Update.
    /// </summary>
    public static bool LevelCompleted { get; private set; }

    public static void OnLevelWasLoaded(int level)
    {
        // Resets everything for the new scene, so objectives from the previous scene are dropped
        // and Init has to be called again before Update does any work.
        mObjectives.Clear();
        LevelCompleted = false;
        mInitialized = false;
    }

    public static void Init()
    {
        // Called from ServiceManager.OnConfigLoaded once configuration is ready.
        mInitialized = true;
    }

    public static void AddObjective(Objective o)
    {
        // The objective is initialized before it enters the list, so Update never iterates one
        // added here before its Init.
        o.Init();
        mObjectives.Add(o);
    }

    public static void RemoveObjective(Objective o)
    {
        // List.Remove returns false and changes nothing when the objective is not in the list.
        mObjectives.Remove(o);
    }

    public static IEnumerable<Objective> GetObjectives()
    {
        // Returns the live list rather than a copy, so callers see later additions and removals.
        return mObjectives;
    }

    // Returns the new objective.
    public static Objective UnlockNextObjective()
    {
        // when an objective is completed, let the next objective start.
        bool unlockNext = false;
        // The first objective that follows any completed one is unlocked, whatever its own state.
        // With [A done, B done, C], unlockNext is set at A, so B is unlocked, not C. The method
        // returns null when no completed objective has a successor, for example on an empty list
        // or when only the last objective is done.
        Objective unlockedObjective = null;

        foreach (Objective o in mObjectives)
        {
            if (unlockNext)
            {
                o.UnLock();
                unlockedObjective = o;
                break;
            }

            if (o.IsCompleted())
            {
                unlockNext = true;
            }
        }

        return unlockedObjective;
    }

    public static void Update()
    {
        // Marks a completion forced by the Space cheat, so the balancing data below is not posted
        // for it.
        bool isCheated = false;

        // With no objectives the level can never complete, because completion is only evaluated
        // past this point.
        if (mObjectives.Count == 0)
        {
            return;
        }

        if (mInitialized == false || LevelCompleted == true)
        {
            // Dirty hack...
            // don't want to modify the execution order of the scripts, so i do this
            //  so that the objective intialized has time to get initialized
            return;
        }


        // == CHEATS ==
        if (ConfigSwitcher.IsCheatEnabled == true)
        {
            // Outside the level editor, P toggles the debug mask's GUITexture, copies its enabled
            // state into simulate_iPhoneScreenSpace, and then repositions the buildings.
            if (Input.GetKeyDown(KeyCode.P))
            {
                if (!ConfigSwitcher.LevelDesign.IsLevelEditor)
                {
                    GameObject iphoneMask = GameObject.Find("PC_Debug_IPhoneMask");

                    if (iphoneMask != null)
                    {
                        GUITexture mitexture = iphoneMask.GetComponent<GUITexture>();
                        mitexture.enabled = !mitexture.enabled;

                        ConfigSwitcher.simulate_iPhoneScreenSpace = mitexture.enabled;

                        BuildingManager.Instance().ForceIPhonePosition();
                    }
                }
            }

            // DEBUG CHEAT AUTO COMPLETE LEVEL
            if (Input.GetKey(KeyCode.Space) && (Input.GetKey(KeyCode.LeftControl) || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer))
            {
                // Space with Left Control held, or Space alone on the macOS editor or player,
                // forces completion. The objective check below is then skipped because
                // LevelCompleted is already true.
                isCheated = true;
                LevelCompleted = true;
            }

            // Max out all resources
            if (Input.GetKeyDown(KeyCode.LeftControl) && Input.GetKey(KeyCode.RightControl))
            {
                // Priests and builders are raised by their gap to the sanctuary maxima; for
                // example, MaximumPriest 10 with 4 priests adds 6. Gold and stone clamp at 99999
                // inside ResourceManager.
                SanctuaryBuildingInfo mConfig = BuildingManager.GetSanctuary().GetBuildingInfo() as SanctuaryBuildingInfo;
                Debug.Log("Congrats You're rich!");
                ResourceManager.Instance().ChangeStoneRessource(10000);
                ResourceManager.Instance().ChangeGoldRessource(10000);
                ResourceManager.Instance().ChangeTotalPriest(mConfig.MaximumPriest - ResourceManager.Instance().GetPriests());
                ResourceManager.Instance().ChangeTrainedBuilder(mConfig.MaximumWorker - ResourceManager.Instance().GetBuilders());
                ResourceManager.Instance().ChangeJoyRessource(50);
            }

            // Obtention de Resources Fortes -_- 
            if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1))
            {
                // Keys 1 to 5, on the top row or the keypad, add a fixed amount of one resource,
                // or subtract it while either Shift is held. Because of the else-if chain, at most
                // one of these or the later hotkeys runs per frame.
                if (Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift))
                    ResourceManager.Instance().ChangeGoldRessource(-500);
                else
                    ResourceManager.Instance().ChangeGoldRessource(+500);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2))
            {
                if (Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift))
                    ResourceManager.Instance().ChangeStoneRessource(-500);
                else
                    ResourceManager.Instance().ChangeStoneRessource(+500);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha3) || Input.GetKeyDown(KeyCode.Keypad3))
            {
                if (Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift))
                    ResourceManager.Instance().ChangeTrainedBuilder(-1);
                else
                    ResourceManager.Instance().ChangeTrainedBuilder(1);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha4) || Input.GetKeyDown(KeyCode.Keypad4))
            {
                if (Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift))
                    ResourceManager.Instance().ChangeTotalPriest(-1);
                else
                    ResourceManager.Instance().ChangeTotalPriest(1);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha5) || Input.GetKeyDown(KeyCode.Keypad5))
            {
                if (Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift))
                    ResourceManager.Instance().ChangeJoyRessource(-10);
                else
                    ResourceManager.Instance().ChangeJoyRessource(10);
            }
            else
                // HotKeys
                if (Input.GetKeyDown(KeyCode.Alpha9) || Input.GetKeyDown(KeyCode.Keypad9))
                {
                    // 1 - Disable Scenario
                    // 2 - Enable Scenario passed the current if level had started --> skipped
                    ConfigSwitcher.IsScenarioDisabled = !ConfigSwitcher.IsScenarioDisabled;

                    // Turning the switch on while a scenario is on screen skips that scenario
                    // immediately; turning it off only affects later scenarios.
                    if (ConfigSwitcher.IsScenarioDisabled && ScenarioManager.ScenarioDisplayed)
                        ScenarioManager.SkipScenario();
                }
                else
                    if (Input.GetKeyDown(KeyCode.B) || Input.GetKeyDown(KeyCode.B))
                    {
                        // Keeps the collider-box display in step with the toggled flag.
                        ConfigSwitcher.isDisplayBuildingColliderBox = !ConfigSwitcher.isDisplayBuildingColliderBox;
                        if (ConfigSwitcher.isDisplayBuildingColliderBox)
                            BuildingManager.Instance().DisplayColliderBox();
                        else
                            BuildingManager.RemoveColliderBox();
                    }
                    else if (Input.GetKeyDown(KeyCode.UpArrow) && !ConfigSwitcher.LevelDesign.IsLevelEditor)
                    {
                        //Increase the timescale
                        if (Time.timeScale >= 1f)
                        {
                            // At or above 1, the up arrow adds whole steps capped at 99; below 1
                            // it adds 0.1. For example, 0.5 becomes 0.6 and 3 becomes 4.
                            Time.timeScale = Mathf.Clamp(Time.timeScale + 1f, 1f, 99f);
                        }
                        else
                        {
                            Time.timeScale += 0.1f;
                        }

                        Debug.Log("New Timescale : " + Time.timeScale);
                    }
                    else if (Input.GetKeyDown(KeyCode.DownArrow) && !ConfigSwitcher.LevelDesign.IsLevelEditor)
                    {
                        //Decrease the timescale
                        if (Time.timeScale >= 2f)
                        {
                            Time.timeScale--;
                        }
                        else
                        {
                            // At 2 or above, the down arrow subtracts 1; below 2 it subtracts 0.1
                            // and clamps to 0..1. For example, 1.5 becomes 1 after clamping 1.4,
                            // and 0.05 becomes 0, which freezes scaled time.
                            Time.timeScale = Mathf.Clamp(Time.timeScale - 0.1f, 0f, 1f);
                        }

                        Debug.Log("New Timescale : " + Time.timeScale);
                    }
        }

        // == Check Objectives ==
        if (LevelCompleted == false)
        {
            // Starts true, and any unfinished objective sets it back to false, so the level
            // completes only when every objective reports completion after its Update this frame.
            LevelCompleted = true;
            foreach (Objective o in mObjectives)
            {
                o.Update();
                if (o.IsCompleted() == false)
                {
                    LevelCompleted = false;
                }
            }
        }

        // == Stop Gold Timer when all Objectives are checked ==
        bool allObjectiveChecked = true;
        foreach (Objective o in mObjectives)
        {
            // A single objective that has neither started nor completed keeps the timer running.
            // Once all have, StopLevelTimer is called on every frame that reaches this point.
            allObjectiveChecked &= o.ObjectiveCompletionStartedOrCompleted;
        }

        if (allObjectiveChecked)
        {
            ResourceManager.Instance().StopLevelTimer();
        }

        // in case user finishes objective the frame after hitting play,
        // the scenario will just play infinitely
        if (LevelCompleted && ScenarioManager.ScenarioActivated)
        {
            // While a scenario is active, completion is withdrawn so that it is evaluated again
            // next frame instead of being latched by the guard above.
            LevelCompleted = false;
        }

        // Spawn the Menu
        if (!(ConfigSwitcher.LevelDesign.IsLevelEditor) && LevelCompleted)
        {
            BuildingManager.Instance().UnSelectAllBuildings();

            // The bottom menu's current menu is set to null before the end-of-level prefab is
            // instantiated.
            BottomMenuGUI mBottomMenuGUI = (GameObject.Find("BottomMenuGUI")).GetComponent<BottomMenuGUI>();
            if (mBottomMenuGUI != null)
            {
                mBottomMenuGUI.SetCurrentMenu(null);
            }
            Object.Instantiate(AssetLoader.Load<GameObject>("Prefabs/EndOfLevel"));

            // Balancing data is posted only when the level editor's balancing log flag is set and
            // the completion was not forced by the cheat.
            if (!isCheated &&
                ConfigSwitcher.LevelDesign.IsLevelBalancingLog)
            {
                SaveLevelBalancingData();
            }

        }
    }

    /***
     * Submit score, and game event
     * */
    private static void SaveLevelBalancingData()
    {
        // Builds one form from the loaded level and the current resource and timer values, and
        // posts that same form to two endpoints without waiting on either request. "Win Gold" is
        // true when progress is still below 1, meaning the level ended before its time ran out;
        // "Time played" truncates elapsed seconds to an int.
        ParamsObject mParams = LoadLevelHelper.GetOrCreateParamObject();

        WWWForm mPostForm = new WWWForm();
        mPostForm.AddField("Level", mParams.mLevelToLoad);
        mPostForm.AddField("Win Gold", (ResourceManager.Instance().GetProgress() < 1).ToString());
        mPostForm.AddField("Level max time", ResourceManager.Instance().GetLevelTime().ToString());
        mPostForm.AddField("Time played", (int)(ResourceManager.Instance().GetElapedTime()));
        mPostForm.AddField("Gold", ResourceManager.Instance().GetGold());
        mPostForm.AddField("Stone", ResourceManager.Instance().GetStone());
        mPostForm.AddField("Worker", ResourceManager.Instance().GetBuilders());
        mPostForm.AddField("Priest", ResourceManager.Instance().GetPriests());
        mPostForm.AddField("Joy", ResourceManager.Instance().GetJoy());

        new WWW("http://www.balancing.example/pyramidbeta/upload_level_balancing_data.php", mPostForm);
        new WWW("http://dev.balancing.example/pyramid/upload_level_balancing_data.php", mPostForm);
    }
}
