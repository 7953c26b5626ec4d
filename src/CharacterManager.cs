/*
 * Keeps one list of every character in a level and decides which of them walk to which building.
 * Populate fills the list with a fixed pool of workers, priests and thieves and enables only as
 * many as ResourceManager counts. Dispatch reserves the headcount from ResourceManager, picks a
 * free character of the wanted type, sends it, and records it on the destination building; the
 * eater removals undo such records. Update advances every character each frame, then lets
 * invisible characters pull queued priest requests. The manager also tracks the mount workers are
 * spruced up to, and saves it as text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Holds thief tuning values as plain public fields, with the hideout position split into three
/// integers.
/// </summary>
public class ThiefInfo
{
	public float Speed;
	public int MinimumFrequencyInSeconds;
	public int MaximumFrequencyInSeconds;
	public int TimeToStealInSeconds;
	public int GoldPossesed;
	public bool ThiefEnable;
	public string HideOutSpriteName;
	public int HideOutPosX;
	public int HideOutPosY;
	public int HideOutPosZ;
}
	
public class CharacterManager
{	
	/// <summary>
	/// One pending dispatch request, held in mPriestQueue until enough priests are free.
	/// </summary>
	private class QueueInfo
	{
		public CharacterType type;
		public Character.ActionType action;
		public int numberToDispatch;
		public int destinationBuildingID;
	};
	
	// singleton; "mCharacterManager" contains singleton instance of this class; "Instance()" returns it
	private CharacterManager()
	{
		// The speedups are read once, when the singleton is built, so config changes made later in
		// the level are not seen.
		GlobalConfig globalConfig = GlobalConfig.GetOrCreate ();
		mCamelConstructionSpeedup = globalConfig.GetFloatValue("CAMEL_CONSTRUCTION_SPEEDUP");
		mElephantConstructionSpeedup = globalConfig.GetFloatValue("ELEPHANT_CONSTRUCTION_SPEEDUP");
	}

	
	/// <summary>
	/// Returns the live list, not a copy, so a caller that changes it changes the manager's own
	/// pool.
	/// </summary>
	public List<Character> GetCharacters ()
	{
		return mCharacters;
	}

	// active - active characters only or not
	public List<T> GetCharacters<T>(bool active)
		where T: Character
	{
		// With active true, only CharacterStateInactive is skipped; invisible or unavailable
		// characters of type T are still returned.
		List<T> list = new List<T>();
		foreach (Character character in mCharacters)
		{
			// skip inactive characters
			if (active && character.State is Character.CharacterStateInactive)
				continue;
			
			T tmp = character as T;
			if (tmp != null)
				list.Add (tmp);
		}
		return list;
	}

	public CharacterType GetPendingSpruceUpType() { return mPendingSpruceUp; }
	public void SetPendingSpruceUpType(CharacterType type) { mPendingSpruceUp = type; }
	
	// only one "Instance()" can exist
	private static CharacterManager mCharacterManager = null;
	/// <summary>
	/// Built on the first call, and built again after OnLevelWasLoaded clears it, so each level
	/// starts with an empty pool.
	/// </summary>
	public static CharacterManager Instance()
	{
		if (mCharacterManager == null)
			mCharacterManager = new CharacterManager();
		return mCharacterManager;
	}
	
	public void Populate()
	{
		// first level of game how to spruce up the characters, so reinitialize it
		Character.mWalkSoundPlaying = 0;
		Character.CharacterStateInAction.WorkingCharacter = 0;

		// A second call logs this but still adds a whole second pool.
		if (mCharacters.Count > 0)
			Debug.LogError("CharacterManager is already filled!");
		
		SanctuaryBuildingInfo info = BuildingManager.GetSanctuary().GetBuildingInfo() as SanctuaryBuildingInfo;
		// Pool size is MaximumWorker + MaximumPriest + MaxThievesCount; e.g. 5 workers in the pool
		// with 3 builders in ResourceManager means AddCharacters below enables 3 of the 5.
		for (int i=0; i<info.MaximumWorker; ++i)
			mCharacters.Add(Character.CreateCharacter(CharacterType.CharacterType_Worker));
		for (int i=0; i<info.MaximumPriest; ++i)
			mCharacters.Add(Character.CreateCharacter(CharacterType.CharacterType_Priest));
		for (int i=0; i<MaxThievesCount; ++i)
			mCharacters.Add(Character.CreateCharacter(CharacterType.CharacterType_Thief));

		AddCharacters<WorkerCharacter>(ResourceManager.Instance().GetBuilders());
		AddCharacters<PriestCharacter>(ResourceManager.Instance().GetPriests());
		AddCharacters<ThiefCharacter>(MaxThievesCount);
	}
	
	public static void OnLevelWasLoaded(int level)
	{
		mCharacterManager = null;
	}
	
	/// <summary>
	/// Cancels up to nbToRemove eaters bound for buildID, skipping those whose EaterID the building
	/// still lists. Running ones get CancelEaterAction(true), the rest false. The count is checked
	/// only after an increment, so a limit of 0 never matches and every eligible eater is
	/// cancelled.
	/// </summary>
	public void RemoveEaterCharacters(int nbToRemove, int buildID)
	{
		int nbRemoved = 0;
		foreach(Character character in mCharacters)
		{	
			if(character.InEaterMode() && character.GetDestination().GetUniqueID() == buildID)
			{
				if(character.GetDestination().EaterCharactersID.Contains(character.EaterID) == true)
					continue;
				else
				{
					if(character.State is Character.CharacterStateRunning)
						character.CancelEaterAction(true);
					else
						character.CancelEaterAction(false);
					nbRemoved++;
					if(nbRemoved == nbToRemove)
						return;
				}
			}
		}
	}
	
	/// <summary>
	/// Unlike RemoveEaterCharacters, this ignores EaterCharactersID and also takes each character
	/// off the building's dispatched count.
	/// </summary>
	public void RemoveAllEaterCharacter(int buildID)
	{
		foreach(Character character in mCharacters)
		{	
			if(character.InEaterMode() && character.GetDestination().GetUniqueID() == buildID)
			{
				Building building = BuildingManager.Instance().GetBuildingByID(buildID);
				building.SetDispatchedCharacter(character,-1);
				if(character.State is Character.CharacterStateRunning)
					character.CancelEaterAction(true);
				else
					character.CancelEaterAction(false);
			}
		}
	}
	
	/// <summary>
	/// Takes back one eater, preferring one still running to one already in action. Neither loop
	/// breaks, so within a pass the last match in list order is chosen.
	/// </summary>
	public void RemoveEaterCharacter(int buildID)
	{
		Character characterToReturn = null;
		foreach(Character character in mCharacters)
		{	
			if(character.InEaterMode() && character.State is Character.CharacterStateRunning &&
			character.GetDestination().GetUniqueID() == buildID)
			{
				characterToReturn = character;
			}
		}
		if(characterToReturn != null)
		{
			Building building = BuildingManager.Instance().GetBuildingByID(buildID);
			building.SetDispatchedCharacter(characterToReturn,-1);
			characterToReturn.CancelEaterAction(true);
			return;
		}
		
		foreach(Character character in mCharacters)
		{	
			if(character.InEaterMode() && character.State is Character.CharacterStateInAction &&
				character.GetDestination().GetUniqueID() == buildID)
			{
				characterToReturn = character;
				
			}
		}
		if(characterToReturn != null)
		{
			Building building = BuildingManager.Instance().GetBuildingByID(buildID);
			building.SetDispatchedCharacter(characterToReturn,-1);
			characterToReturn.CancelEaterAction(false);
		}
	}
	
	public bool DispatchEaterCharacter(CharacterType type, Character.ActionType action, int destinationBuildingID)
	{
		Character newCharacter = null;
		// Always one character sent from the sanctuary; it is marked as an eater only once the
		// dispatch has succeeded.
		if ( DispatchCharacter(type, action, 1, BuildingManager.GetSanctuary().GetUniqueID(), destinationBuildingID, out newCharacter) == true)
		{
			newCharacter.SetEater();
			return true;
		}
		return false;
	}
	
	public void EnqueueCharacter(CharacterType type, Character.ActionType action, int numberToDispatch, int destinationBuildingID)
	{
		QueueInfo info = new QueueInfo();
		info.type = type;
		info.action = action;
		info.numberToDispatch = numberToDispatch;
		info.destinationBuildingID = destinationBuildingID;
		// At most one queued request per destination building: a later one for the same building
		// is dropped, even if its type or count differ.
		foreach(QueueInfo o in mPriestQueue)
		{
			if(o.destinationBuildingID == destinationBuildingID)
				return;
		}
		mPriestQueue.Enqueue(info);
	}
	
	/// <summary>
	/// A request stays queued while fewer priests than it needs are free. It is dropped without
	/// dispatch if its building no longer waits for a priest.
	/// </summary>
	public void DequeueCharacter(CharacterType type)
	{
		switch(type)
		{
			case CharacterType.CharacterType_Priest:
				// Only the head of the queue is checked, so a large request blocks smaller ones
				// behind it; e.g. head needs 3 priests, 2 are free, so nothing is sent this time.
				if(mPriestQueue.Count == 0 || ResourceManager.Instance().GetAvailablePriests() < (mPriestQueue.Peek() as QueueInfo).numberToDispatch)
					return;
				QueueInfo info = mPriestQueue.Dequeue() as QueueInfo;
				if(info == null)
					break;
				// The request has already left the queue, so if the building has moved past
				// waiting, or the dispatch fails, it is not retried.
				if(BuildingManager.Instance().GetBuildingByID(info.destinationBuildingID).GetCurrentState() is Building.StateWaitingForPriest)
				DispatchCharacter(info.type, info.action, info.numberToDispatch, info.destinationBuildingID);
				break;
			default:
				break;
		}
	}

	public bool DispatchCharacter(CharacterType type, Character.ActionType action, int numberToDispatch, int destinationBuildingID)
	{
		return DispatchCharacter(type, action, numberToDispatch, BuildingManager.GetSanctuary().GetUniqueID(), destinationBuildingID);
	}
	
	public bool DispatchCharacter(CharacterType type, Character.ActionType action, int numberToDispatch, int sourceBuildID, int destinationBuildingID)
	{
		Character newCharacter = null;
		bool success = DispatchCharacter(type, action, numberToDispatch, sourceBuildID, destinationBuildingID, out newCharacter);
		return success;
	}
	
	/// <summary>
	/// The headcount is reserved first; if that fails nobody moves and false is returned, as it is
	/// when no character can be found. Thieves skip the headcount.
	/// </summary>
	bool DispatchCharacter(CharacterType type, Character.ActionType action, int numberToDispatch, int sourceBuildID, int destinationBuildingID, out Character newCharacter)
	{
		newCharacter = null;
		bool success = false;
		// Workers and priests reserve headcount through ResourceManager; any other type, such as
		// camel or elephant, leaves success false and nothing is sent.
		if(type == CharacterType.CharacterType_Worker)
			success = ResourceManager.Instance().UseBuilder(numberToDispatch);
		else if(type == CharacterType.CharacterType_Priest)
			success = ResourceManager.Instance().UsePriests(numberToDispatch);
		else if(type == CharacterType.CharacterType_Thief)
			success = true;
		
		RouteEngine.Location destinationLocation = BuildingManager.Instance().GetBuildingByID(destinationBuildingID).Location;
		if(success == true) {
			for(int i = 0; i < numberToDispatch; i++) {
				newCharacter = null;
				int shortestDistance = int.MaxValue;
				int nbCharFound = 0;
				int distTemp = -1;
				// First pass: the first invisible character of the type in list order. Its
				// distance becomes shortestDistance, and the break stops the search at that first
				// match.
				foreach(Character character in mCharacters) {
					if(character.State is Character.CharacterStateInvisible && character.GetCharacterType() == type) {
						if(distTemp == -1)
							distTemp = RouteEngine.Distance(character.PrevLocation, destinationLocation);
						if(distTemp <= shortestDistance) {
							shortestDistance = distTemp;
							newCharacter = character;	
						}
						nbCharFound++;
					}
					if(newCharacter != null)
						break;
				}
				// Second pass: a worker or priest that is heading home or in a delayed action and
				// carries nothing replaces the pick if it is at least as close, so ties go to the
				// later one. Sprucing-up workers count too when they were heading home or
				// invisible before. E.g. invisible worker at 12 and a homebound one at 8: the
				// homebound one goes.
				foreach(Character character in mCharacters)	{
					if(character.GetCharacterType() == CharacterType.CharacterType_Worker && type == CharacterType.CharacterType_Worker) {
						if(character.State is Character.CharacterStateRunning_Backhome || character.State is Character.CharacterDelayAction) {
							if(character.CarriesStuff == false) {
								int dist = RouteEngine.Distance(character.PrevLocation, destinationLocation);
								if(dist <= shortestDistance) {
									shortestDistance = dist;
									newCharacter = character;	
								}
								nbCharFound++;
							}
						} else if(character.State is WorkerCharacter.CharacterStateSprucing_Up) {
							if(character.PreviousState is Character.CharacterStateRunning_Backhome || character.PreviousState is Character.CharacterStateInvisible) {
								if(character.CarriesStuff == false) {
									int dist = RouteEngine.Distance(character.PrevLocation, destinationLocation);
									if(dist <= shortestDistance) {
										shortestDistance = dist;
										newCharacter = character;	
									}
									nbCharFound++;
								}
							}
						}
					} else if(character.GetCharacterType() == CharacterType.CharacterType_Priest && type == CharacterType.CharacterType_Priest) {
						if(character.State is Character.CharacterStateRunning_Backhome || character.State is Character.CharacterDelayAction) {
							if(character.CarriesStuff == false) {
								int dist = RouteEngine.Distance(character.PrevLocation, destinationLocation);
								if(dist <= shortestDistance) {
									shortestDistance = dist;
									newCharacter = character;	
								}
								nbCharFound++;
							}
						}
					}
				}
				// Each member gets its index i and the group size; the level timer is started on
				// every successful send.
				if(newCharacter != null) {
					newCharacter.Dispatch(action, sourceBuildID, destinationBuildingID, i, numberToDispatch);
                    ResourceManager.Instance().StartLevelTimer(true);
				}
				else
				{
					// Nobody to send: the slots of this member and the ones after it go back.
					Debug.LogError("No character found for dispatch.");
					// E.g. 3 reserved and none found at i=1: 2 slots are freed, the member sent at
					// i=0 keeps going, and false is returned.
					if(type == CharacterType.CharacterType_Worker)
						ResourceManager.Instance().FreeBuilders(numberToDispatch - i);
					else if(type == CharacterType.CharacterType_Priest)
						ResourceManager.Instance().FreePriests(numberToDispatch - i);
					return false;
				}
				// Each sent character adds one to the building's dispatched count; the eater
				// removals pass -1 to undo it.
				Building buildTmp = BuildingManager.Instance().GetBuildingByID(destinationBuildingID);
				buildTmp.SetDispatchedCharacter(newCharacter, 1);
			}
			return true;
		}
		return false;
	}
		
	public void CancelAnyAction(int uniqueID)
	{
		// Thieves are never cancelled here, and characters already in action at the building carry
		// on; only running or waiting ones are cancelled.
		foreach(Character character in mCharacters) {
			if(character is ThiefCharacter)
				continue;

			if(character.GetDestination() != null) {
				if(character.GetDestination().GetUniqueID() == uniqueID &&
					(
						character.State is Character.CharacterStateRunning ||
						character.State is Character.CharacterStateWaitingWorker
					)
				) {
					character.CancelAction();
				}
			}
		}
	}
	
	// Update is called once per frame
	public void Update()
	{
		// States are advanced first, so a character that turns invisible this frame can already
		// take a queued request below.
		foreach(Character character in mCharacters)
		{
			character.UpdateState();
		}
		
		// Loops over a copy, so changes to mCharacters made while dispatching cannot disturb the
		// loop. Each invisible priest triggers at most one dequeue, and other types do nothing.
		foreach(Character c in new List<Character>(mCharacters))
		{
			if(c.State is Character.CharacterStateInvisible)
			{
				DequeueCharacter(c.GetCharacterType());
			}
		}
	}
	
	public void CancelSpruceUp()
	{
		// Only the stored type is reset; workers are not told to change, and the pending type is
		// left as it is.
		mCurrentSpruceType = CharacterType.CharacterType_Worker;	
	}
	
	public void SpruceUpAllWorkers(CharacterType spruceToType)
	{
		// The pending type is cleared even when the request is then ignored: a camel request never
		// replaces elephants.
		mPendingSpruceUp = CharacterType.CharacterType_NotDefined;		
		if(spruceToType == CharacterType.CharacterType_Camel && mCurrentSpruceType == CharacterType.CharacterType_Elephant)
			return;

		mCurrentSpruceType = spruceToType;
		// Every WorkerCharacter is changed, whatever its state.
		foreach(Character character in mCharacters) {
			WorkerCharacter workerCharacter = character as WorkerCharacter;
			if(workerCharacter == null)
				continue;
			workerCharacter.SpruceUpCharacter(spruceToType);
		}
		int selectedBuildingIndex = BuildingManager.Instance().GetSelectedBuilding();
		// Needs a scene object named BottomMenuGUI; GameObject.Find returns null when there is
		// none, and the next call then throws.
		BottomMenuGUI bottomMenu = GameObject.Find ("BottomMenuGUI").GetComponent<BottomMenuGUI>();
		bottomMenu.SetCurrentMenu(BuildingManager.Instance().GetBuildingByID( selectedBuildingIndex ));
	}
	
	public CharacterType GetCurrentSpruceType()
	{
		return mCurrentSpruceType;	
	}
	
	public bool IsPositionNearAnyCharacter(Vector3 position, float sqrRadius)
	{
		// Thieves are not checked. sqrRadius is squared: for a radius of 2, pass 4.
		if( IsPositionNearSpecificCharacter(position, CharacterType.CharacterType_Worker, sqrRadius)
			|| IsPositionNearSpecificCharacter(position, CharacterType.CharacterType_Priest, sqrRadius)
			|| IsPositionNearSpecificCharacter(position, CharacterType.CharacterType_Camel, sqrRadius)
			|| IsPositionNearSpecificCharacter(position, CharacterType.CharacterType_Elephant, sqrRadius))
			return true;
		return false;
	}
	
	public bool IsPositionNearSpecificCharacter(Vector3 position, CharacterType type, float sqrRadius)
	{
		foreach(Character c in mCharacters)
		{
			if(c.GetCharacterType() == type && c.State is Character.CharacterStateRunningGeneric)
			{
				// z is dropped, so distance is measured in the x-y plane, strictly less than the
				// radius, and only for characters in a running state.
				Vector2 position2 = new Vector2(position.x, position.y);
				Vector2 characterPosition = c.CenterPosition;
				Vector2 delta = position2-characterPosition;
				if(delta.sqrMagnitude < sqrRadius)
					return true;
			}	
		}
		return false;
	}
	
	/// <summary>
	/// Construction multiplier for the current mount: plain workers and any other type give 1.
	/// </summary>
	public float GetCharacterTypeSpeedup()
	{
		if(GetCurrentSpruceType() == CharacterType.CharacterType_Worker)
			return 1f;
		if(GetCurrentSpruceType() == CharacterType.CharacterType_Camel)
			return mCamelConstructionSpeedup;
		if(GetCurrentSpruceType() == CharacterType.CharacterType_Elephant)
			return mElephantConstructionSpeedup;
		
		return 1f;
	}

	public int CountActive<T>()
		where T: Character
	{
		int cnt = 0;
		foreach (Character c in mCharacters)
		{
			// Counts T characters that are neither invisible nor unavailable, so inactive ones are
			// counted, unlike GetCharacters(true).
			if (!(c is T) || c.State is Character.CharacterStateInvisible || c.State is Character.CharacterStateUnavailable)
				continue;
			cnt++;
		}
		return cnt;
	}

	/// <summary>
	/// Enables up to variation characters of type T that are unavailable, in list order; any
	/// shortfall is logged after the loop.
	/// </summary>
	public void AddCharacters<T>(int variation)
		where T: Character
	{
		if (variation < 0)
			Debug.LogError("Removing characters is not supported");
		
		foreach (Character c in mCharacters)
		{
			if (variation == 0)
				return;
			if (!(c is T))
				continue;
			if (!(c.State is Character.CharacterStateUnavailable))
				continue;
			c.Enable();
			variation--;
		}

		if (variation > 0)
			Debug.LogError (variation.ToString () + " " + typeof(T) + " could not be instantiated!");
	}

	public static void Serialize()
	{
		string s = string.Empty;
		// Appending an enum to a string gives its name, e.g. "CharacterType_Camel".
		s += Instance().mCurrentSpruceType;
		Debug.Log(s);
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateSpruceUp = s;
	}

	public static void Deserialize()
	{
		string serializedState = SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateSpruceUp;
		// Only the text before the first ":::" is used, the whole string if there is none.
		string[] values = serializedState.Split(new string[] { ":::" }, System.StringSplitOptions.None);
		
		int sprucdUpType = (int)TypeConverter.ConvertType(values[0], typeof(CharacterType));
		// Going through SpruceUpAllWorkers re-dresses every worker and clears the pending type,
		// just as a live spruce-up does.
		Instance().SpruceUpAllWorkers((CharacterType)sprucdUpType);
	}
	
	private List<Character> mCharacters = new List<Character>();
	/// <summary>
	/// Non-generic queue of QueueInfo, hence the casts on Peek and Dequeue; only priest requests
	/// are ever taken out.
	/// </summary>
	private Queue mPriestQueue = new Queue();
	private CharacterType mCurrentSpruceType = CharacterType.CharacterType_Worker;
	private CharacterType mPendingSpruceUp;
	private float mCamelConstructionSpeedup = 1.0f;
	private float mElephantConstructionSpeedup = 1.0f;

	/// <summary>
	/// All of these thieves are created and enabled in Populate.
	/// </summary>
	private const int MaxThievesCount = 20;
}
