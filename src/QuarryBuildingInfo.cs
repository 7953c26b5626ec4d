/*
 * Holds a quarry building's trade settings on top of BuildingInfo: nine trades, tiers 1 to 3 in a
 * plain, a camel and an elephant form, each with the same four fields.
 */
using UnityEngine;

public class QuarryBuildingInfo : BuildingInfo
{
	/// <summary>
	/// Every trade has a float time in seconds plus integer gold cost, stone and required workers;
	/// the Trade_n_ prefix and the Camel or Elephant infix select the trade.
	/// </summary>
	public float Trade_1_TimeInSecond;
	public int Trade_1_GoldCost;
	public int Trade_1_Stone;
	public int Trade_1_Required_Worker;
	
	public float Trade_2_TimeInSecond;
	public int Trade_2_GoldCost;
	public int Trade_2_Stone;
	public int Trade_2_Required_Worker;
	
	public float Trade_3_TimeInSecond;
	public int Trade_3_GoldCost;
	public int Trade_3_Stone;
	public int Trade_3_Required_Worker;
	
	public float Trade_1_Camel_TimeInSecond;
	public int Trade_1_Camel_GoldCost;
	public int Trade_1_Camel_Stone;
	public int Trade_1_Camel_Required_Worker;
	
	public float Trade_2_Camel_TimeInSecond;
	public int Trade_2_Camel_GoldCost;
	public int Trade_2_Camel_Stone;
	public int Trade_2_Camel_Required_Worker;
	
	public float Trade_3_Camel_TimeInSecond;
	public int Trade_3_Camel_GoldCost;
	public int Trade_3_Camel_Stone;
	public int Trade_3_Camel_Required_Worker;
	
	public float Trade_1_Elephant_TimeInSecond;
	public int Trade_1_Elephant_GoldCost;
	public int Trade_1_Elephant_Stone;
	public int Trade_1_Elephant_Required_Worker;
	
	public float Trade_2_Elephant_TimeInSecond;
	public int Trade_2_Elephant_GoldCost;
	public int Trade_2_Elephant_Stone;
	public int Trade_2_Elephant_Required_Worker;
	
	public float Trade_3_Elephant_TimeInSecond;
	public int Trade_3_Elephant_GoldCost;
	public int Trade_3_Elephant_Stone;
	public int Trade_3_Elephant_Required_Worker;
}
