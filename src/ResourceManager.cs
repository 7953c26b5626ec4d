/*
 * Holds the player's gold, stone, joy, builder and priest counts, together with the level timer,
 * in one lazily created instance. Change methods clamp their amounts (gold, stone and joy to
 * 0..99999, builders and priests to 0..99) and return the new value. The building-keyed overloads
 * also remember each building's last change so that RevertGoldChange and RevertStoneChange can
 * undo it. Builders and priests each keep a total and an available count: Use* reserves from the
 * available count and Free* returns to it. The timer drives GetProgress and the sound threshold,
 * and its running state can be saved and restored.
 */
using System.Collections;
using UnityEngine;

public class ResourceManager
{
    private int mGold;
    private int mStone;
    private int mJoy;
    private int mAvailableBuilders;
    private int mTrainedBuilders;

    private int mAvailablePriests;
    private int mTotalPriests;


    private int mLevelTimeInSecond;
    private int mTimerSoundThreshold;

    /// <summary>
    /// Level clock: ResetAllResourcesToZero resets and stops it, SetCurrentTime forces it, and the
    /// StartLevelTimer overloads start it.
    /// </summary>
    private Timer mLevelTimer = new Timer();

    // used to revert things
    private Hashtable mRevertableGoldChanges = new Hashtable();
    /// <summary>
    /// Both tables are keyed by building ID and hold only that building's most recent variation; a
    /// new change for the same building replaces the entry instead of adding to it.
    /// </summary>
    private Hashtable mRevertableStoneChanges = new Hashtable();

    public ResourceManager()
    {
        mGold = 0;
        mStone = 0;
        mJoy = 0;

        mTrainedBuilders = 0;
        mAvailableBuilders = 0;

        mTotalPriests = 0;
        mAvailablePriests = 0;

        mLevelTimeInSecond = 0;
        mTimerSoundThreshold = 0;
    }

    /// <summary>
    /// Nothing in this class clears the instance, so it lasts for the whole run; levels reset it
    /// through ResetAllResourcesToZero and SetInitialResources.
    /// </summary>
    private static ResourceManager mInstance = null;

    public static ResourceManager Instance()
    {
        if (mInstance == null)
        {
            mInstance = new ResourceManager();
        }
        return mInstance;
    }

    public void ResetAllResourcesToZero()
    {
        mGold = 0;
        mStone = 0;
        mJoy = 0;

        mTrainedBuilders = 0;
        mAvailableBuilders = 0;

        mTotalPriests = 0;
        mAvailablePriests = 0;

        mLevelTimeInSecond = 0;
        mTimerSoundThreshold = 0;

        // Reset and then stopped, so the next level starts from zero and waits for
        // StartLevelTimer.
        mLevelTimer.resetTime();
        mLevelTimer.stopTime();
    }

    public void SetInitialResources(int gold, int stone, int joy, int priests, int builders, int levelTimeInSecond, int timerSoundThreshold)
    {
        mGold = gold;
        mStone = stone;

        mTrainedBuilders = builders;
        // Available starts equal to total because no builders are busy at level start; the same
        // holds for priests below.
        mAvailableBuilders = builders;

        mTotalPriests = priests;
        mAvailablePriests = priests;

        mJoy = joy;

        mLevelTimeInSecond = levelTimeInSecond;

        // A threshold of 0 means "use the global default" from GLOBAL_TIMER_SOUND_THRESHOLD.
        if (timerSoundThreshold == 0)
        {
            mTimerSoundThreshold = GlobalConfig.GetOrCreate().GetIntValue("GLOBAL_TIMER_SOUND_THRESHOLD");
        }
        else
        {
            mTimerSoundThreshold = timerSoundThreshold;
        }
    }

    /// <summary>
    /// Unlike SetInitialResources, this sets available and total counts separately, so busy workers
    /// survive a restore; level time and sound threshold are left as they are.
    /// </summary>
    public void RestoreResources(int gold, int stone, int joy, int availpriests, int totalpriests, int availbuilders, int totalbuilders)
    {
        mGold = gold;
        mStone = stone;

        mTrainedBuilders = totalbuilders;
        mAvailableBuilders = availbuilders;

        mTotalPriests = totalpriests;
        mAvailablePriests = availpriests;

        mJoy = joy;
    }

    public void SetCurrentTime(float time)
    {
        // The timer is stopped before forcing the time and started afterwards, so it is running
        // after this call even if it was stopped before.
        this.mLevelTimer.stopTime();
        this.mLevelTimer.forceTime(time);
        this.mLevelTimer.startTime();
    }

    /*
     * The modified resource is returned
     */
    public int ChangeStoneRessource(int variation)
    {
        this.mStone += variation;
        // For example, 99990 + 20 clamps to 99999, and 100 - 500 gives 0.
        this.mStone = Mathf.Clamp(this.mStone, 0, 99999);

        return this.mStone;
    }

    public int ChangeStoneRessource(int variation, int buildingID)
    {
        if (mRevertableStoneChanges.Contains(buildingID))
        {
            mRevertableStoneChanges.Remove(buildingID);
        }

        mRevertableStoneChanges.Add(buildingID, variation);

        // The table records the requested variation, not the change left after clamping.
        return this.ChangeStoneRessource(variation);
    }

    /*
     * The modified resource is returned
     */
    public int ChangeGoldRessource(int variation)
    {
        this.mGold += variation;
        this.mGold = Mathf.Clamp(this.mGold, 0, 99999);

        // The achievement manager receives the new total after every change, decreases included.
        AchievementManager.Instance().EventOnGoldIncrease(this.mGold);

        return this.mGold;
    }

    public int ChangeGoldRessource(int variation, int buildingID)
    {
        if (mRevertableGoldChanges.Contains(buildingID))
        {
            mRevertableGoldChanges.Remove(buildingID);
        }

        mRevertableGoldChanges.Add(buildingID, variation);

        return this.ChangeGoldRessource(variation);
    }

    /*
     * The modified resource is returned
     */
    public int ChangeJoyRessource(int variation)
    {
        this.mJoy += variation;
        this.mJoy = Mathf.Clamp(this.mJoy, 0, 99999);

        return this.mJoy;
    }

    /*
     * the trained builder return value is returned.
     * If more builders are created, the available ones are created aswell. And vice versa
     */
    public int ChangeTrainedBuilder(int variation)
    {
        // Characters are added for the same variation before the counts change. The two counts
        // clamp independently: with 5 trained and 2 available, a variation of -4 gives 1 trained
        // and 0 available, clamped from -2.
        CharacterManager.Instance().AddCharacters<WorkerCharacter>(variation);

        this.mTrainedBuilders += variation;
        this.mAvailableBuilders += variation;
        this.mTrainedBuilders = Mathf.Clamp(this.mTrainedBuilders, 0, 99);
        this.mAvailableBuilders = Mathf.Clamp(this.mAvailableBuilders, 0, 99);

        return this.mTrainedBuilders;
    }

    public int GetAvailableBuilders()
    {
        return this.mAvailableBuilders;
    }

    /*
     * Returns true if available builders have been used.
     * The given number of builders must not exceed the number of available ones
     */
    public bool UseBuilder(int numberOfBuildersRequired)
    {
        // Subtracts first and undoes the subtraction if the result goes negative, so a false
        // return leaves the count unchanged. For example, 3 available with 5 required gives -2,
        // the count is restored to 3, and the call returns false.
        this.mAvailableBuilders -= numberOfBuildersRequired;

        if (this.mAvailableBuilders < 0)
        {
            this.mAvailableBuilders += numberOfBuildersRequired;
            return false;
        }

        return true;
    }

    public void FreeBuilders(int numberOfBuilders)
    {
        this.mAvailableBuilders += numberOfBuilders;
        this.mAvailableBuilders = Mathf.Clamp(this.mAvailableBuilders, 0, 99);
        // The second clamp keeps available at or below trained; with 4 trained and 3 available,
        // freeing 2 gives 4.
        this.mAvailableBuilders = Mathf.Clamp(this.mAvailableBuilders, 0, mTrainedBuilders);
    }

    /*
     * the total priest return value is returned.
     * If more priests are created, the available ones are created aswell. And vice versa
     */
    public int ChangeTotalPriest(int variation)
    {
        CharacterManager.Instance().AddCharacters<PriestCharacter>(variation);

        this.mTotalPriests += variation;
        this.mAvailablePriests += variation;
        this.mTotalPriests = Mathf.Clamp(this.mTotalPriests, 0, 99);
        this.mAvailablePriests = Mathf.Clamp(this.mAvailablePriests, 0, 99);

        return this.mTotalPriests;
    }

    public int GetAvailablePriests()
    {
        return this.mAvailablePriests;
    }

    /*
     * Returns true if available priests have been used.
     * The given number of priests must not exceed the number of available ones
     */
    public bool UsePriests(int numberOfPriestsRequired)
    {
        this.mAvailablePriests -= numberOfPriestsRequired;

        if (this.mAvailablePriests < 0)
        {
            this.mAvailablePriests += numberOfPriestsRequired;
            return false;
        }

        return true;
    }

    public void FreePriests(int numberOfPriests)
    {
        this.mAvailablePriests += numberOfPriests;
        // Unlike FreeBuilders, this is bounded only by 99 and not by the total priest count.
        this.mAvailablePriests = Mathf.Clamp(this.mAvailablePriests, 0, 99);
    }

    public int GetGold()
    { return this.mGold; }

    public void RevertGoldChange(int buildingID)
    {
        if (mRevertableGoldChanges.Contains(buildingID))
        {
            // Subtracts the recorded variation directly, with no clamping and no achievement
            // event; a recorded -30 adds 30 back.
            this.mGold -= (int)mRevertableGoldChanges[buildingID];
            mRevertableGoldChanges.Remove(buildingID);
        }
    }

    public int GetStone()
    { return this.mStone; }

    public void RevertStoneChange(int buildingID)
    {
        if (mRevertableStoneChanges.Contains(buildingID))
        {
            this.mStone -= (int)mRevertableStoneChanges[buildingID];
            mRevertableStoneChanges.Remove(buildingID);
        }
    }

    public int GetJoy()
    { return this.mJoy; }

    public void UpdateJoyAmount()
    {
        // Recomputes joy from scratch as the sum of JoyPerHouse over all embellishments,
        // overwriting any value set through ChangeJoyRessource.
        System.Collections.Generic.List<Building> listOfEmbelishments = BuildingManager.Instance().GetListOfEmbelishments();

        int totalJoy = 0;

        foreach (Building building in listOfEmbelishments)
        {
            totalJoy += building.GetBuildingInfo().JoyPerHouse;
        }

        this.mJoy = totalJoy;

        AchievementManager.Instance().EventOnJoyUpdate(this.mJoy);
    }

    public int GetBuilders()
    { return this.mTrainedBuilders; }

    public int GetPriests()
    { return this.mTotalPriests; }
    #region Level Timer Management
    public void StopLevelTimer()
    {
        mLevelTimer.stopTime();
    }

    public void StartLevelTimer(bool force)
    {
        StartLevelTimer(force, true);
    }

    public void StartLevelTimer(bool force, bool playsound)
    {
        // Returns early if the timer is already running, so a repeat call neither restarts it nor
        // plays the sound again.
        if (mLevelTimer.IsTimerRunning())
        {
            return;
        }

        // While a scenario is active, only a forced start runs the timer.
        if (!ScenarioManager.ScenarioActivated || force)
        {
            mLevelTimer.startTime();
            if (playsound)
                AudioManager.PlaySFX("18_time_start");
        }
    }

    /*
     * Returns the progress through the level as a value from 0 to 1.
     * 
     * 0: The game just started.
     * 1: The level time has run out.
     */
    public float GetProgress()
    {
        // Stopping the timer once the level is completed freezes the progress value at that
        // moment.
        if (ObjectiveManager.LevelCompleted)
        {
            mLevelTimer.stopTime();
        }

        mLevelTimer.Update();

        float progress = 0;

        // For example, a 300 s level with 75 s elapsed gives 0.25. With a level time of 0, any
        // elapsed time of 0 or more yields 1 and no division happens.
        if (mLevelTimer.getTime() < mLevelTimeInSecond)
        {
            progress = mLevelTimer.getTime() / mLevelTimeInSecond;
        }
        else
        {
            progress = 1;
        }

        return progress;
    }

    public float GetLevelTime()
    {
        return this.mLevelTimeInSecond;
    }

    public float GetElapedTime()
    {
        return this.mLevelTimer.getTime();
    }

    public bool IsLevelStarted()
    {
        return this.mLevelTimer.IsTimerRunning();
    }

    public bool IsSoundThresholdReached()
    {
        // For example, a 300 s level with 250 s elapsed and a threshold of 60 leaves 50 seconds,
        // which is within the threshold, so this returns true.
        return ((this.mLevelTimeInSecond - mLevelTimer.getTime()) <= this.mTimerSoundThreshold);
    }

    public bool IsTimeRunning()
    {
        return this.mLevelTimer.IsTimerRunning();
    }

    // Saving and Restoring progress
    public void SaveTimerRunning()
    {
        // The running state is stored as the string form of a bool and parsed back in
        // RestoreTimerRunning.
        SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateTimerStarted = this.IsTimeRunning().ToString();
    }

    public void RestoreTimerRunning()
    {
        string mIsTimerStarted = SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateTimerStarted;

        // A running timer is restarted silently and with force, so an active scenario does not
        // hold it back.
        if ((bool)TypeConverter.ConvertType(mIsTimerStarted, typeof(bool)))
            this.StartLevelTimer(force: true, playsound: false);
        else
            this.StopLevelTimer();
    }

    #endregion
}
