/// <summary>
/// The level in progress of one profile, saved in "&lt;ProfileName&gt;/Gameplay" by SceneSerializer
/// so that the player can continue it (SaveGameProfile.GameSaved, GameStateLevelToLoad).
/// </summary>
public class SaveGameProfileGameplay : SavableData
{
    public const string FileName = "Gameplay";

    /// <summary>
    /// Room for the serialized buildings and characters of one level; SceneSerializer fills the
    /// first GameStateBuildingCount / GameStateCharacterCount entries.
    /// </summary>
    public const int MaxSavedObjects = 1000;

    public float GameStateCurrentTime;
    public int GameStateGold;
    public int GameStateStone;
    public int GameStateAvailableWorkers;
    public int GameStateTotalWorkers;
    public int GameStateAvailablePriests;
    public int GameStateTotalPriests;
    public int GameStateJoy;

    public int GameStateBuildingCount;
    public string[] GameStateBuildings;
    public int GameStateCharacterCount;
    public string[] GameStateCharacters;

    // "<remaining>:::<activated>:::<sectionLength>" (ScenarioManager.Serialize).
    public string GameStateScenarios;
    // CharacterType name of the worker upgrade (CharacterManager.Serialize).
    public string GameStateSpruceUp;
    // "True" or "False" (ResourceManager.SaveTimerRunning).
    public string GameStateTimerStarted;

    // Running-total achievement counts of the level, slots mapped by AchievementManager.
    public int[] GameStateAchievementValues;

    public SaveGameProfileGameplay(SaveGameProfile owner) : base(new WSPlayerPrefs(owner.ProfileName + "/" + FileName))
    {
    }

    protected override void InitValues()
    {
        GameStateCurrentTime = 0f;
        GameStateGold = 0;
        GameStateStone = 0;
        GameStateAvailableWorkers = 0;
        GameStateTotalWorkers = 0;
        GameStateAvailablePriests = 0;
        GameStateTotalPriests = 0;
        GameStateJoy = 0;
        GameStateBuildingCount = 0;
        GameStateBuildings = new string[MaxSavedObjects];
        GameStateCharacterCount = 0;
        GameStateCharacters = new string[MaxSavedObjects];
        GameStateScenarios = string.Empty;
        GameStateSpruceUp = string.Empty;
        GameStateTimerStarted = string.Empty;
        GameStateAchievementValues = new int[12];
    }
}
