/*
 * Keeps the scene's buildings in one registry keyed by unique integer id, reached through a
 * singleton that is created on first use and dropped when a level loads. Buildings enter through
 * AddBuilding or AddEnforcedIDBuilding. Update first destroys and removes dirty buildings and then
 * rebuilds a per-type count table, which GetBuildingCount reads. The other queries scan the
 * dictionary on every call, filtering by type id, type name, accessibility or selection.
 * Accessibility itself is recomputed by UpdateAccessibleBuildings from route distances to the
 * sanctuary.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class BuildingManager
{
    public BuildingManager()
    {
        ResetBuildingCount();
    }

    /// <summary>
    /// Owns every registered building, keyed by its unique id; queries that return the first match
    /// depend on this dictionary's enumeration order.
    /// </summary>
    private Dictionary<int, Building> mBuildings = new Dictionary<int, Building>();
    /// <summary>
    /// Written only through SetLastBuildingByType; CleanDirtyBuildings and RemoveBuildingByID do
    /// not touch it, so an entry stays until it is replaced.
    /// </summary>
    private Dictionary<BuildingTypeID, Building> mLastBuildingByType = new Dictionary<BuildingTypeID, Building>();
    /// <summary>
    /// Counts per BuildingTypeID, indexed by the enum's integer value, so every id that reaches
    /// UpdateBuildingsCount or GetBuildingCount must be below the array length. It is rebuilt from
    /// scratch on each recount and can lag behind the dictionary between recounts.
    /// </summary>
    private int[] mBuildingsCount = new int[8007];

    private static BuildingManager mInstance = null;
    /// <summary>
    /// Static, so it outlives the instance: OnLevelWasLoaded clears mInstance but not this counter,
    /// so ids start at 100 and keep rising across levels.
    /// </summary>
    private static int mIDCount = 100;

    public static BuildingManager Instance()
    {
        // Any call after OnLevelWasLoaded has cleared the field gets a new, empty manager.
        if (mInstance == null)
        {
            mInstance = new BuildingManager();
        }

        return mInstance;
    }

    public static void OnLevelWasLoaded( int level )
    {
        // Dropping the instance discards all registered buildings and counts; the level argument
        // is not read.
        mInstance = null;
    }

    public void DisplayColliderBox()
    {
        // Each call adds a new root object named ColliderGroup and lets every building draw its
        // box under it; RemoveColliderBox finds the group by this same name, so the two names must
        // match.
        GameObject colliderGroup = new GameObject("ColliderGroup");

        foreach (Building building in mBuildings.Values)
        {
            building.DrawColliderBox(colliderGroup);
        }
    }

    public static void RemoveColliderBox()
    {
        // GameObject.Find returns a single matching active object, so one group is destroyed per
        // call.
        GameObject colliderGroup = GameObject.Find("ColliderGroup");
        if (colliderGroup != null)
        {
            UnityEngine.Object.Destroy(colliderGroup);
        }
    }

    //////////////////////////////////
    public void AddBuilding(Building building)
    {
        // Takes the next id from the shared counter and overwrites any building already stored
        // under it. The recount afterwards makes GetBuildingCount reflect the addition
        // immediately.
        mBuildings[mIDCount] = building;
        building.SetUniqueID(mIDCount);
        mIDCount++;

        UpdateBuildingsCount();
    }

    //////////////////////////////////
    public void AddEnforcedIDBuilding(Building building)
    {
        // Keeps the building's own id and replaces any building already stored under it. Raising
        // the counter past that id keeps later AddBuilding calls from reusing it: with the counter
        // at 100, an enforced id of 250 moves it to 251, while an enforced id of 50 leaves it at
        // 100.
        mBuildings[building.GetUniqueID()] = building;
        building.SetUniqueID(building.GetUniqueID());
        if (building.GetUniqueID() >= mIDCount)
        {
            mIDCount = building.GetUniqueID() + 1;
        }

        UpdateBuildingsCount();
    }

    //////////////////////////////////
    public void RemoveBuildingByID(int ID)
    {
        // Only drops the dictionary entry: the building is not destroyed, and the counts are not
        // recomputed until the next Update or addition.
        mBuildings.Remove(ID);
    }

    //////////////////////////////////
    public Building GetBuildingByID(int ID)
    {
        // Returns null for an unknown id rather than throwing.
        if (mBuildings.ContainsKey(ID))
        {
            return mBuildings[ID];
        }

        return null;
    }

    public void SetLastBuildingByType(BuildingTypeID type, Building building)
    {
        mLastBuildingByType[type] = building;
    }

    public Building GetLastBuildingByType(BuildingTypeID type)
    {
        // Null when no building of this type has been recorded.
        if (mLastBuildingByType.ContainsKey(type))
        {
            return mLastBuildingByType[type];
        }

        return null;
    }

    //////////////////////////////////
    public Dictionary<int, Building>.ValueCollection GetBuildings()
    {
        // A live view of the dictionary, not a copy; adding or removing buildings while a caller
        // enumerates it throws InvalidOperationException.
        return mBuildings.Values;
    }

    //////////////////////////////////
    public int GetNumberOfHouses()
    {
        int count = 0;

        foreach (Building building in mBuildings.Values)
        {
            // Any type id lying numerically between House_1_0 and House_3_3 inclusive counts as a
            // house. Unlike GetBuildingCount, this ignores construction and upgrade state.
            if (building.GetBuildingInfo().buildingTypeID >= BuildingTypeID.House_1_0 &&
                building.GetBuildingInfo().buildingTypeID <= BuildingTypeID.House_3_3)
            {
                ++count;
            }
        }

        return count;
    }

    //////////////////////////////////
    public List<Building> GetListOfEmbelishments()
    {
        List<Building> buildings = new List<Building>();

        foreach (Building building in mBuildings.Values)
        {
            // Only buildings with a positive JoyPerHouse that are currently in the Waiting state
            // qualify.
            if ( building.GetBuildingInfo().JoyPerHouse > 0 && building.GetCurrentState().Type == Building.BuildingState.Waiting )
            {
                buildings.Add(building);
            }
        }

        return buildings;
    }
    
    //////////////////////////////////
    public List<Building> GetBuildingsOfType(string type, bool mustBeAccessible)
    {
        List<Building> buildings = new List<Building>();

        foreach (Building building in mBuildings.Values)
        {
            // Matches on the string buildingType. With mustBeAccessible set, the building's
            // IsAccessible flag, which UpdateAccessibleBuildings sets, must also be true.
            if (building.GetBuildingInfo().buildingType == type)
            {
                if (mustBeAccessible)
                {
                    if (building.IsAccessible())
                    {
                        buildings.Add(building);
                    }
                }
                else
                {
                    buildings.Add(building);
                }
            }
        }

        return buildings;
    }
	
	//////////////////////////////////
    public List<Building> GetBuildingsOfType(BuildingTypeID type, bool mustBeAccessible)
    {
        List<Building> buildings = new List<Building>();

        foreach (Building building in mBuildings.Values)
        {
            // Same filter as the string overload, but keyed on the numeric buildingTypeID.
            if (building.GetBuildingInfo().buildingTypeID == type)
            {
                if (mustBeAccessible)
                {
                    if (building.IsAccessible())
                    {
                        buildings.Add(building);
                    }
                }
                else
                {
                    buildings.Add(building);
                }
            }
        }

        return buildings;
    }

    //////////////////////////////////
    public Building GetRandomBuildingOfType(string type, bool mustBeAccessible)
    {
        List<Building> buildings = GetBuildingsOfType(type, mustBeAccessible);

        // Random.Range with int bounds excludes the upper bound, so the index lies in 0..Count-1.
        // At least one building must match: with an empty list the index is 0 and the lookup
        // throws ArgumentOutOfRangeException.
        int rand = UnityEngine.Random.Range(0, buildings.Count);
        return buildings[rand];
    }

    //////////////////////////////////
    public static RouteEngine.Location GetBuildingLocation(Building building)
    {
        return building.GetLocation();
    }

    //////////////////////////////////
    public static Building GetSanctuary()
    {
        // Goes through the singleton so static callers can use it; with several matches it returns
        // the first in dictionary order.
        List<Building> sanctuaries = Instance().GetBuildingsOfType("Sanctuary", false);
        if ( sanctuaries.Count == 0 )
        {
            return null;
        }

        return sanctuaries[0];
    }

    //////////////////////////////////
    public static RouteEngine.Location GetSanctuaryLocation()
    {
        Building sanctuary = GetSanctuary();
        if (sanctuary == null)
        {
            // Null is passed on when there is no sanctuary, so callers must check before routing.
            return null;
        }

        return GetBuildingLocation(sanctuary);
    }

    //////////////////////////////////
    public void UnSelectAllBuildings()
    {
        foreach (Building building in mBuildings.Values)
        {
            building.UnSelect();
        }
    }

    //////////////////////////////////
    public void UnSelectBuildings(int exceptionID)
    {
        foreach (Building building in mBuildings.Values)
        {
            // Lets one building keep its selection while all others are cleared; an id that
            // matches no building clears every selection.
            if (building.GetUniqueID() != exceptionID)
            {
                building.UnSelect();
            }
        }
    }

    //////////////////////////////////
    public int GetSelectedBuilding()
    {
        // Returns the id of the first selected building found, or -1 when none is selected; ids
        // handed out by AddBuilding start at 100, so -1 does not clash with them.
        foreach (Building building in mBuildings.Values)
        {
            if (building.IsSelected())
            {
                return building.GetUniqueID();
            }
        }

        return -1;
    }

    //////////////////////////////////
    public void Update()
    {
        // Dirty buildings are removed before the recount so they are not included.
        CleanDirtyBuildings();

        UpdateBuildingsCount();
    }

    //////////////////////////////////
    void UpdateBuildingsCount()
    {
        // A full recount: the counts are zeroed first, so no building is counted twice.
        ResetBuildingCount();
        foreach (Building building in mBuildings.Values)
        {
            Building.BuildingStateType stateType = building.GetCurrentState();
            BuildingTypeID typeID = building.GetBuildingInfo().buildingTypeID;

            // An upgrading building, or one in the eater transition, still counts as its previous
            // level: its type id is lowered by one, so a building whose id value is n is counted
            // in slot n-1. Bridge_Repaired and uncovered-treasure ids keep their own slot.
            if ( stateType is Building.StateUpgrading || building.IsInEaterTransition() )
            {
                if (typeID != BuildingTypeID.Bridge_Repaired && !BuildingInfo.CheckTreasureUncovered(typeID))
                {
                    typeID = (BuildingTypeID)((int)typeID - 1);
                }
            }

            // Buildings in construction are not counted yet, and uncovered treasures are not
            // counted at all; this treasure test sees the id after any lowering above.
            if (!(stateType is Building.StateInConstruction) && !BuildingInfo.CheckTreasureUncovered(typeID))
            {
                mBuildingsCount[(int)typeID] += 1;
            }
        }
    }

    //////////////////////////////////
    void CleanDirtyBuildings()
    {
        // Ids are gathered first and removed after the loop, because removing from a Dictionary
        // while enumerating it throws InvalidOperationException.
        List<int> toRemove = new List<int>();

        foreach (KeyValuePair<int, Building> pair in mBuildings)
        {
            if (pair.Value.BuildingIsDirty())
            {
                // Destroy runs while the building is still registered, before its entry is
                // dropped.
                pair.Value.Destroy();
                toRemove.Add(pair.Key);
            }

            // Sprite cleanup for destroyed obstacles runs on every pass where
            // mObstacleSpritesCleaned is still false, whether or not the building is dirty.
            if (pair.Value.mIsObstacleDestroyed && !pair.Value.mObstacleSpritesCleaned)
            {
                pair.Value.CleanSprites();
            }
        }

        foreach (int ID in toRemove)
        {
            mBuildings.Remove(ID);
        }
    }

    //////////////////////////////////
    void ResetBuildingCount()
    {
        for (int i = 0; i < mBuildingsCount.Length; i++)
        {
            mBuildingsCount[i] = 0;
        }
    }

    //////////////////////////////////
    public int GetAccessibleBuildingCount(BuildingTypeID type)
    {
        // Scans live buildings instead of the count table, so it sees additions and removals at
        // once, counts in-construction buildings and applies no upgrade adjustment.
        int count = 0;

        foreach (Building building in mBuildings.Values)
        {
            if (building.GetBuildingInfo().buildingTypeID == type && building.IsAccessible())
            {
                ++count;
            }
        }

        return count;
    }

    //////////////////////////////////
    public int GetBuildingCount(BuildingTypeID type)
    {
        // For house ids, asking for a level also counts the higher sub-levels of the same tier, so
        // any later stage meets the requirement. Example: with one House_1_1 and two House_1_3,
        // asking for House_1_1 returns 3 while asking for House_1_3 returns 2. The _3 levels and
        // all other types fall through to their single slot.
        if (type == BuildingTypeID.House_1_0)
            return mBuildingsCount[(int)BuildingTypeID.House_1_0] +
                mBuildingsCount[(int)BuildingTypeID.House_1_1] +
                mBuildingsCount[(int)BuildingTypeID.House_1_2] +
                mBuildingsCount[(int)BuildingTypeID.House_1_3];

        if (type == BuildingTypeID.House_1_1)
            return mBuildingsCount[(int)BuildingTypeID.House_1_1] +
                mBuildingsCount[(int)BuildingTypeID.House_1_2] +
                mBuildingsCount[(int)BuildingTypeID.House_1_3];

        if (type == BuildingTypeID.House_1_2)
            return mBuildingsCount[(int)BuildingTypeID.House_1_2] +
                mBuildingsCount[(int)BuildingTypeID.House_1_3];

        if (type == BuildingTypeID.House_2_0)
            return mBuildingsCount[(int)BuildingTypeID.House_2_0] +
                mBuildingsCount[(int)BuildingTypeID.House_2_1] +
                mBuildingsCount[(int)BuildingTypeID.House_2_2] +
                mBuildingsCount[(int)BuildingTypeID.House_2_3];

        if (type == BuildingTypeID.House_2_1)
            return mBuildingsCount[(int)BuildingTypeID.House_2_1] +
                mBuildingsCount[(int)BuildingTypeID.House_2_2] +
                mBuildingsCount[(int)BuildingTypeID.House_2_3];

        if (type == BuildingTypeID.House_2_2)
            return mBuildingsCount[(int)BuildingTypeID.House_2_2] +
                mBuildingsCount[(int)BuildingTypeID.House_2_3];

        if (type == BuildingTypeID.House_3_0)
            return mBuildingsCount[(int)BuildingTypeID.House_3_0] +
                mBuildingsCount[(int)BuildingTypeID.House_3_1] +
                mBuildingsCount[(int)BuildingTypeID.House_3_2] +
                mBuildingsCount[(int)BuildingTypeID.House_3_3];

        if (type == BuildingTypeID.House_3_1)
            return mBuildingsCount[(int)BuildingTypeID.House_3_1] +
                mBuildingsCount[(int)BuildingTypeID.House_3_2] +
                mBuildingsCount[(int)BuildingTypeID.House_3_3];

        if (type == BuildingTypeID.House_3_2)
            return mBuildingsCount[(int)BuildingTypeID.House_3_2] +
                mBuildingsCount[(int)BuildingTypeID.House_3_3];

        return mBuildingsCount[(int)type];
    }

    //////////////////////////////////
    public void AddGoldToTemples(int goldToAdd)
    {
        // The sound plays once per call, and only if at least one temple received gold; with no
        // temples nothing happens.
        bool didSomething = false;
        foreach (Building building in mBuildings.Values)
        {
            if (building.GetBuildingInfo().buildingTypeID == BuildingTypeID.Temple)
            {
                didSomething = true;
                building.AddGoldToTemple(goldToAdd);
            }
        }

        if (didSomething)
        {
            AudioManager.PlaySFX("32_Gold_coin_flying");
        }
    }

    //////////////////////////////////
    // Go through all buildings and figure out which ones are accessible,
    // which is determined by whether or not it can find a path to the sanctuary
    public void UpdateAccessibleBuildings()
    {
        Building sanctuary = null;
        foreach (Building building in mBuildings.Values)
        {
            // If several buildings carry the Sanctuary id, the last one enumerated becomes the
            // start.
            if (building.GetBuildingInfo().buildingTypeID == BuildingTypeID.Sanctuary)
            {
                sanctuary = building;
            }
        }

        // Without a sanctuary no flag is touched, so every building keeps its previous
        // accessibility.
        if (sanctuary != null)
        {
            RouteEngine.Location start = sanctuary.Location;

            foreach (Building building in mBuildings.Values)
            {
                if (building.GetLocation() == null)
                {
                    // A building with no location cannot be routed to, so it is marked
                    // inaccessible.
                    building.SetAccessible(false);
                }
                else
                {
                    int distance = RouteEngine.Distance(start, building.GetLocation());
                    // Any distance below int.MaxValue counts as reachable, so int.MaxValue is the
                    // value treated as no path.
                    building.SetAccessible(distance < int.MaxValue);
                }
            }
        }
    }

    //////////////////////////////////
    public bool IsThereMoneyInTemples()
    {
        // False when there are no temples; stops at the first temple holding gold.
        List<Building> temples = GetBuildingsOfType("Temple", false);

        foreach (Building temple in temples)
        {
            if (temple.GetTempleGoldTotal() > 0)
            {
                return true;
            }
        }

        return false;
    }

    //////////////////////////////////
    public bool TemplesAreAccessibles()
    {
        // Returns true when there are no temples at all, since no temple fails the check.
        List<Building> temples = GetBuildingsOfType("Temple", false);

        foreach (Building temple in temples)
        {
            if (!temple.IsAccessible())
            {
                return false;
            }
        }

        return true;
    }

    //////////////////////////////////
    public void UpdateThiefWaitingTime(string type)
    {
        // Only the first accessible building of the type, in dictionary order, has its initial
        // thief waiting time updated; with none, nothing happens.
        List<Building> markets = GetBuildingsOfType(type, true);
        if (markets.Count > 0)
        {
            markets[0].UpdateInitialThiefWaitingTime();
        }
    }

	//////////////////////////////////
	public void UpdateThiefWaitingTime(BuildingTypeID typeID)
	{
		// Same as the string overload, matched by type id instead.
		List<Building> markets = GetBuildingsOfType(typeID, true);
		if ( markets.Count > 0)
		{
			markets[0].UpdateInitialThiefWaitingTime();
		}
	}
	
    //////////////////////////////////
    public void StopAllMarketAndPortSounds()
    {
        foreach (Building building in mBuildings.Values)
        {
            // Every id numerically from Port_Mercury to Port_Pluto inclusive is treated as a port.
            if (building.GetBuildingInfo().buildingTypeID >= BuildingTypeID.Port_Mercury &&
                building.GetBuildingInfo().buildingTypeID <= BuildingTypeID.Port_Pluto)
            {
                building.StopPortSound();
            }
            else if (building.GetBuildingInfo().buildingTypeID == BuildingTypeID.Market)
            {
                building.StopMarketSound();
            }
        }
    }
	
	//////////////////////////////////
	public void ForceIPhonePosition()
	{
		foreach ( Building building in mBuildings.Values )
		{
			// Forwards to each building; the manager adds no logic of its own.
			building.ForceIPhonePosition();
		}
	}
}
