/*
 * Tracks progress toward trophy-room achievements and keeps it in the current save profile.
 * Session counters in gameplayValues are loaded from and written back to the profile's Gameplay
 * slots by RestoreAchievementInfo and DumpAchievementInfo. On level completion, OnLevelCompleted
 * adds each counter to the stored progress and checks it against a target from GlobalConfig. It
 * marks newly reached achievements and chapter achievements as unlocked and hands the set to
 * TrophyRoomParams. AchievementProgress returns [current, target] pairs for display, working out
 * chapter entries from level ranges.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Manager of achievements and trophies used in TrophyRoom
/// </summary>
public class AchievementManager : MonoBehaviour { //singleton
	/// <summary>
	/// Achievements reached during this component's lifetime. It is never cleared here, and the
	/// same set object is handed to TrophyRoomParams.
	/// </summary>
	private HashSet<Achievement> achievementsUnlocked = new HashSet<Achievement>();
	
	/// <summary>
	/// Config keys whose integer values are the targets for the twelve counter achievements.
	/// Chapter achievements and NonSpecified have no entry, so indexing this dictionary with them
	/// throws KeyNotFoundException.
	/// </summary>
	private static readonly Dictionary<Achievement, String> keysInConfig = new Dictionary<Achievement, string>(){
	{Achievement.ThievesBeaten, "ACHIEVEMENT_THIEVES_BEATEN"},
	{Achievement.RocksDestroyed, "ACHIEVEMENT_ROCKS_DESTROYED"},
	{Achievement.NomadsPayed, "ACHIEVEMENT_NOMADS_PAYED"},
	{Achievement.WorkerOrPriestAccumulated, "ACHIEVEMENT_WORKER_OR_PRIEST_HIRED"},
	{Achievement.CamelOrElephantUpgrades, "ACHIEVEMENT_CAMEL_OR_ELEPHANT_UPGRADES"},
	{Achievement.DealsWithPort, "ACHIEVEMENT_PORT_DEALS"},
	{Achievement.CrocodileScared, "ACHIEVEMENT_CROCODILES_SCARED"},
	{Achievement.BankWithdrawal, "ACHIEVEMENT_BANK_WITHDRAWAL"},
	{Achievement.BuildingsBuilt, "ACHIEVEMENT_BUILDINGS_BUILT"},
	{Achievement.TreasuresOpened, "ACHIEVEMENT_TREASURES_OPENED"},
	{Achievement.GoldAccumulated, "ACHIEVEMENT_TOTAL_GOLD"},
	{Achievement.JoyAccumulated, "ACHIEVEMENT_TOTAL_JOY"}
	};
	
	/// <summary>
	/// Counts from the current session, added on top of stored profile progress by
	/// ProcessSumAchievement.
	/// </summary>
	private Dictionary<Achievement, int> gameplayValues = new Dictionary<Achievement, int>(){
		{Achievement.ThievesBeaten, 0},
		{Achievement.RocksDestroyed, 0},
		{Achievement.NomadsPayed, 0},
		{Achievement.WorkerOrPriestAccumulated, 0},
		{Achievement.CamelOrElephantUpgrades, 0},
		{Achievement.DealsWithPort, 0},
		{Achievement.CrocodileScared, 0},
		{Achievement.BankWithdrawal, 0},
		{Achievement.BuildingsBuilt, 0},
		{Achievement.TreasuresOpened, 0},
		{Achievement.GoldAccumulated, 0},
		{Achievement.JoyAccumulated, 0}
	};
	
	/// <summary>
	/// Finds the scene object by name on every call instead of caching it, and returns null when no
	/// object named AchievementManager exists.
	/// </summary>
	public static AchievementManager Instance(){
		GameObject gObj = GameObject.Find("AchievementManager");
		if(gObj == null){ return null; }
		return gObj.GetComponent<AchievementManager>();
	}
	
	/// <summary>
	/// Provides achievement progress values, for example achievement "ThievesBeaten" requires
	/// 120 beaten thieves, then this function may return int array [15,120] which means 15 thieves
	/// have already beaten out of 120.
	/// <returns>int array length = 2. x=current progress value, y = target progress value</returns>
	/// </summary>
	public static int[] AchievementProgress(Achievement achievement){
		//chapter completion achievements need special handling
		if(achievement == Achievement.Chapter1
			|| achievement == Achievement.Chapter2
			|| achievement == Achievement.Chapter3
			|| achievement == Achievement.Chapter4){
			string achievementName = achievement.ToString();
			// The chapter number comes from the enum name: "Chapter3" minus the 7-character prefix
			// leaves "3".
			int chapter = int.Parse(achievementName.Substring("Chapter".Length));
			// Both bounds are inclusive level indices, so the chapter has max - min + 1 levels.
			int[] result = ProgressManager.CurrentProgress.episode.GetChapterMinMax(chapter);
			int chapterMin = result[0];
			int chapterMax = result[1];
			
			if(IsAchievementUnlocked(achievement)){
				return new int[]{chapterMax - chapterMin + 1, chapterMax - chapterMin + 1};
			}
			int playableMax = ProgressManager.HighestLevelPlayable;
			// Levels below the highest playable one count as done, clamped to 0..count. With min
			// 10, max 19 and highest playable 14 this gives [4, 10]; with highest playable 5 the
			// value is -5, clamped to 0.
			int currentProgress = Mathf.Max(Mathf.Min(playableMax - chapterMin, chapterMax - chapterMin + 1), 0);
			return new int[]{currentProgress, chapterMax - chapterMin + 1};
		}else if(achievement == Achievement.ChapterGold1
			|| achievement == Achievement.ChapterGold2
			|| achievement == Achievement.ChapterGold3
			|| achievement == Achievement.ChapterGold4){
			string achievementName = achievement.ToString();
			int chapter = int.Parse(achievementName.Substring("ChapterGold".Length));
			int[] result = ProgressManager.CurrentProgress.episode.GetChapterMinMax(chapter);
			int chapterMin = result[0];
			int chapterMax = result[1];
			int collected = 0;
			// Counts only the unbroken run of gold levels from the chapter's first level, so flags
			// 1,1,0,1 give 2.
			for(int i=chapterMin; i<=chapterMax; i++){
				if(SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.Gold[i]==1){
					collected++;
				}else{
					break;
				}
			}
			return new int[]{collected, chapterMax - chapterMin + 1};
		} 
		
		int currentProgressState = SaveGameGlobals.Instance.CurrentProfile.AchievementUnlocksData[(int)achievement];
		// Only the twelve keyed achievements get past this lookup. ProcessSumAchievement stores at
		// most the target, and UnlockAchievement stores exactly the target.
		int targetProgressState = GlobalConfig.GetOrCreate().GetIntValue(keysInConfig[achievement]);
		return new int[]{currentProgressState, targetProgressState};
	}
	
	/// <summary>
	/// Adds the session count to the stored progress and records the achievement once the sum
	/// reaches the target. Achievements that are already unlocked are skipped. For example, target
	/// 120, stored 100 and session 30 give 130, which unlocks it and stores 120. Stored 50 plus
	/// session 30 stores 80 and unlocks nothing.
	/// </summary>
	private void ProcessSumAchievement(Achievement achievement){
		int targetValue = GlobalConfig.GetOrCreate().GetIntValue( keysInConfig[achievement] );
		int additionalValue = gameplayValues[achievement];
		if(!IsAchievementUnlocked(achievement)){
			int currentPrediction = SaveGameGlobals.Instance.CurrentProfile.AchievementUnlocksData[(int)achievement];
			
			// Stored progress already at or above the target counts as reached, and the stored
			// value is pulled back to the target.
			if(currentPrediction >= targetValue){ //quick hack, should not happend normally
				achievementsUnlocked.Add( achievement );
				SaveGameGlobals.Instance.CurrentProfile.AchievementUnlocksData[(int)achievement] = targetValue;
			}else if(currentPrediction < targetValue){
				int newValue = currentPrediction + additionalValue;
				if(newValue >= targetValue){
					achievementsUnlocked.Add( achievement );
				}
				SaveGameGlobals.Instance.CurrentProfile.AchievementUnlocksData[(int)achievement] = Mathf.Min(targetValue, newValue);
			}
		}
	}
	
	private void ProcessAchievements(){
		ProcessSumAchievement(Achievement.ThievesBeaten);
		ProcessSumAchievement(Achievement.RocksDestroyed);
		ProcessSumAchievement(Achievement.NomadsPayed);
		ProcessSumAchievement(Achievement.WorkerOrPriestAccumulated);
		ProcessSumAchievement(Achievement.CamelOrElephantUpgrades);
		ProcessSumAchievement(Achievement.DealsWithPort);
		ProcessSumAchievement(Achievement.CrocodileScared);
		ProcessSumAchievement(Achievement.BuildingsBuilt);
		ProcessSumAchievement(Achievement.BankWithdrawal);
		ProcessSumAchievement(Achievement.TreasuresOpened);
		ProcessSumAchievement(Achievement.JoyAccumulated);
		ProcessSumAchievement(Achievement.GoldAccumulated);
	}
	
	/// <summary>
	/// Called from game flow when player completes chapter level.
	/// Checks if chapter completion achievements were unlocked or simple achievements
	/// providing trophies in TrophyRoom.
	/// <returns>true if at least 1 reward for TrophyRoom was unlocked</returns>
	/// </summary>
	public bool OnLevelCompleted(bool completedChapterFirstTime, bool completedChapterWithGoldFirstTime, int chapter){
		// Counters must be processed first so that achievementsUnlocked.Count reflects this level.
		ProcessAchievements();
			
		bool detectedAchievements = completedChapterFirstTime 
			|| completedChapterWithGoldFirstTime
			|| achievementsUnlocked.Count>0;
		if( detectedAchievements ){
			if(completedChapterFirstTime){
				// Chapter 2 gives "Chapter2". Enum.Parse throws ArgumentException if no such
				// member exists.
				achievementsUnlocked.Add( (Achievement)Enum.Parse(typeof(Achievement), "Chapter"+chapter) );
			}
			if(completedChapterWithGoldFirstTime){
				achievementsUnlocked.Add( (Achievement)Enum.Parse(typeof(Achievement), "ChapterGold"+chapter) );
			}
			// Saves the profile once for each entry in the set, including entries added by earlier
			// calls.
			UnlockAchievements();
			TrophyRoomParams cfg = TrophyRoomParams.GetOrCreate();
			// Gives TrophyRoomParams a reference to the same set, not a copy.
			cfg.achievementsUnlocked = achievementsUnlocked;
		}
		return detectedAchievements;
	}
	
	private void UnlockAchievements(){	
		foreach(Achievement achievement in achievementsUnlocked){
			UnlockAchievement(achievement);
		}
	}
	
	/// <summary>
	/// Unlocks all rewards for TrophyRoom
	/// </summary>
	public static void UnlockAll(){
		foreach(Achievement achievement in System.Enum.GetValues(typeof(Achievement))){
			if(achievement != Achievement.NonSpecified){
				UnlockAchievement(achievement);
			}
		}
	}


	public void EventOnThiefBeaten(){
	}
	
	public void EventOnRockDestroyed(){
		
	}
	
	public void EventOnNomadPayed(){
		
	}
	
	public void EventOnDealWithPort(){
		
	}
	
	public void EventOnCrocodileScared(){
		
	}
	
	public void EventOnWorkerOrPriestIncrease(){
		
	}
	
	public void EventOnBankWithdrawal(){
		
	}

	public void EventUpgradeToCamelOrElephant(){
		
	}

	public void EventOnBuildingsBuilt(){
		
	}

	public void EventOnTreasureOpened(){
		
	}

	public void EventOnGoldIncrease(int gold){
		
	}

	public void EventOnJoyUpdate(int joy){
		
	}


	
	/// <summary>
	/// Sets the profile flag to 1. For counter achievements it also sets stored progress to the
	/// target, so AchievementProgress reports full progress. Saves the profile on every call.
	/// </summary>
	public static void UnlockAchievement(Achievement achievement){
		if(achievement == Achievement.NonSpecified){ return; }
		SaveGameGlobals.Instance.CurrentProfile.AchievementUnlocks[(int)achievement] = 1;
		if(keysInConfig.ContainsKey(achievement)){
			SaveGameGlobals.Instance.CurrentProfile.AchievementUnlocksData[(int)achievement] = GlobalConfig.GetOrCreate().GetIntValue( keysInConfig[achievement] );
		}
		SaveGameGlobals.Instance.CurrentProfile.Save();
	}
	
	public static bool IsAchievementUnlocked(Achievement achievement){
		if(achievement == Achievement.NonSpecified){ return false; }
		return SaveGameGlobals.Instance.CurrentProfile.AchievementUnlocks[(int)achievement] == 1;
	}
	
	/// <summary>
	/// The slot index for each achievement does not follow declaration order (NomadsPayed uses 4,
	/// WorkerOrPriestAccumulated uses 2). DumpAchievementInfo must use the same mapping, or
	/// counters get swapped between save and load.
	/// </summary>
	public void RestoreAchievementInfo(){
		this.gameplayValues = new Dictionary<Achievement, int>(){
			{Achievement.ThievesBeaten, SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateAchievementValues[0]},
			{Achievement.RocksDestroyed, SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateAchievementValues[1]},
			{Achievement.NomadsPayed, SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateAchievementValues[4]},
			{Achievement.WorkerOrPriestAccumulated, SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateAchievementValues[2]},
			{Achievement.CamelOrElephantUpgrades, SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateAchievementValues[3]},
			{Achievement.DealsWithPort, SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateAchievementValues[5]},
			{Achievement.CrocodileScared, SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateAchievementValues[10]},
			{Achievement.BankWithdrawal, SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateAchievementValues[8]},
			{Achievement.BuildingsBuilt, SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateAchievementValues[6]},
			{Achievement.TreasuresOpened, SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateAchievementValues[7]},
			{Achievement.GoldAccumulated, SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateAchievementValues[9]},
			{Achievement.JoyAccumulated, SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateAchievementValues[11]}
		};
	}
	
	/// <summary>
	/// Writes slots 0 through 11 once each, mirroring RestoreAchievementInfo.
	/// </summary>
	public void DumpAchievementInfo(){
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateAchievementValues[0] = gameplayValues[Achievement.ThievesBeaten];
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateAchievementValues[1] = gameplayValues[Achievement.RocksDestroyed];
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateAchievementValues[4] = gameplayValues[Achievement.NomadsPayed];
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateAchievementValues[2] = gameplayValues[Achievement.WorkerOrPriestAccumulated];
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateAchievementValues[3] = gameplayValues[Achievement.CamelOrElephantUpgrades];
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateAchievementValues[5] = gameplayValues[Achievement.DealsWithPort];
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateAchievementValues[10] = gameplayValues[Achievement.CrocodileScared];
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateAchievementValues[8] = gameplayValues[Achievement.BankWithdrawal];
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateAchievementValues[6] = gameplayValues[Achievement.BuildingsBuilt];
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateAchievementValues[7] = gameplayValues[Achievement.TreasuresOpened];
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateAchievementValues[9] = gameplayValues[Achievement.GoldAccumulated];
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateAchievementValues[11] = gameplayValues[Achievement.JoyAccumulated];
	}
}
