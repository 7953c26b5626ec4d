/*
 * Stores tunable market settings: a deal timer, a stone cap, three tiers of bad, best and max
 * stone percentages and gold multipliers, and three fixed stone-for-gold trades. It also keeps a
 * random order for those trades, which is set at construction and can be reshuffled later.
 */
using UnityEngine;

public class MarketBuildingInfo : BuildingInfo
{
	public float TimeBeforeDeal;
	public int StoneCap;
	
	public float TradeBadStonePercentage1;
	public float TradeBadStonePercentage2;
	public float TradeBadStonePercentage3;
	
	public float TradeBadGoldMultiplier1;
	public float TradeBadGoldMultiplier2;
	public float TradeBadGoldMultiplier3;
	
	public float TradeBestStonePercentage1;
	public float TradeBestStonePercentage2;
	public float TradeBestStonePercentage3;
	
	public float TradeBestGoldMultiplier1;
	public float TradeBestGoldMultiplier2;
	public float TradeBestGoldMultiplier3;
	
	public float TradeMaxStonePercentage1;
	public float TradeMaxStonePercentage2;
	public float TradeMaxStonePercentage3;
	
	public float TradeMaxGoldMultiplier1;
	public float TradeMaxGoldMultiplier2;
	public float TradeMaxGoldMultiplier3;
	
	public int Trade_1_StoneCost;
	public int Trade_1_Gold;
	
	public int Trade_2_StoneCost;
	public int Trade_2_Gold;
	
	public int Trade_3_StoneCost;
	public int Trade_3_Gold;
	
	public int[] DealsOrder;

	public MarketBuildingInfo ()
	{
		ShuffleDeals ();
	}

	public void ShuffleDeals ()
	{
		// The array is rebuilt on each call, so every shuffle starts from 0, 1, 2.
		DealsOrder = new int[]{ 0, 1, 2 };
		
		for (int i = 0; i < DealsOrder.Length; i++) {
			// Each slot is swapped with a random slot from 0 to 2, which may be the slot itself,
			// so the array always stays a permutation of 0, 1, 2.
			int random = Random.Range(0, DealsOrder.Length);
			
			int deal = DealsOrder[i];
			DealsOrder[i] = DealsOrder[random];
			DealsOrder[random] = deal;
		}
	}
}
