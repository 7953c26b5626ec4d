/*
 * Holds the numeric settings of a port building on top of the shared BuildingInfo fields: an
 * activation cost, three timings, then price tables whose entries are numbered from 1. Nothing
 * here computes anything; each member is a plain public value.
 */
using UnityEngine;

public class PortBuildingInfo : BuildingInfo
{
	/// <summary>
	/// Gold amounts are integer counts, while the three timings below are floats in seconds, so
	/// durations may be fractional.
	/// </summary>
	public int ActivationCostInGold;
	public float TimeToActivateInSeconds;
	public float TimeToExchangeInSeconds;
	public float TimeBetweenOffersInSeconds;
	
	/// <summary>
	/// Priest, worker, camel and elephant each get tiers 1 to 3, split into a gold list and a stone
	/// list; the same numeric suffix ties the two amounts of one tier together.
	/// </summary>
	public int GoldForPriest_1;
	public int GoldForPriest_2;
	public int GoldForPriest_3;
	
	public int StoneForPriest_1;
	public int StoneForPriest_2;
	public int StoneForPriest_3;
	
	public int GoldForWorker_1;
	public int GoldForWorker_2;
	public int GoldForWorker_3;
	
	public int StoneForWorker_1;
	public int StoneForWorker_2;
	public int StoneForWorker_3;
	
	/// <summary>
	/// Twelve numbered entries, each a gold field and a stone field side by side; here the gold
	/// field comes first, while in the GoldForStone table below the stone field does.
	/// </summary>
	public int StoneForGold_Gold_1;
	public int StoneForGold_Stone_1;
	public int StoneForGold_Gold_2;
	public int StoneForGold_Stone_2;
	public int StoneForGold_Gold_3;
	public int StoneForGold_Stone_3;
	public int StoneForGold_Gold_4;
	public int StoneForGold_Stone_4;
	public int StoneForGold_Gold_5;
	public int StoneForGold_Stone_5;
	public int StoneForGold_Gold_6;
	public int StoneForGold_Stone_6;
	public int StoneForGold_Gold_7;
	public int StoneForGold_Stone_7;
	public int StoneForGold_Gold_8;
	public int StoneForGold_Stone_8;
	public int StoneForGold_Gold_9;
	public int StoneForGold_Stone_9;
	public int StoneForGold_Gold_10;
	public int StoneForGold_Stone_10;
	public int StoneForGold_Gold_11;
	public int StoneForGold_Stone_11;
	public int StoneForGold_Gold_12;
	public int StoneForGold_Stone_12;
	
	public int GoldForStone_Stone_1;
	public int GoldForStone_Gold_1;
	public int GoldForStone_Stone_2;
	public int GoldForStone_Gold_2;
	public int GoldForStone_Stone_3;
	public int GoldForStone_Gold_3;
	public int GoldForStone_Stone_4;
	public int GoldForStone_Gold_4;
	public int GoldForStone_Stone_5;
	public int GoldForStone_Gold_5;
	public int GoldForStone_Stone_6;
	public int GoldForStone_Gold_6;
	public int GoldForStone_Stone_7;
	public int GoldForStone_Gold_7;
	public int GoldForStone_Stone_8;
	public int GoldForStone_Gold_8;
	public int GoldForStone_Stone_9;
	public int GoldForStone_Gold_9;
	public int GoldForStone_Stone_10;
	public int GoldForStone_Gold_10;
	public int GoldForStone_Stone_11;
	public int GoldForStone_Gold_11;
	public int GoldForStone_Stone_12;
	public int GoldForStone_Gold_12;
	
	public int GoldForCamel_1;
	public int GoldForCamel_2;
	public int GoldForCamel_3;
	
	public int StoneForCamel_1;
	public int StoneForCamel_2;
	public int StoneForCamel_3;
	
	public int GoldForElephant_1;
	public int GoldForElephant_2;
	public int GoldForElephant_3;
	
	public int StoneForElephant_1;
	public int StoneForElephant_2;
	public int StoneForElephant_3;
}
