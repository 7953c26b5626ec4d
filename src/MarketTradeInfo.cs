/*
 * Holds three market deals, each a stone cost and a gold amount, plus one flag per deal, and
 * stores them in a '|'-separated string. SetUpdatedFlag sets all three flags at once, and
 * IsUpdateNeeded reads one back by deal number.
 */
using UnityEngine;


public class MarketTradeInfo
{
	public int Trade_1_StoneCost;
	public int Trade_1_Gold;
	
	public int Trade_2_StoneCost;
	public int Trade_2_Gold;
	
	public int Trade_3_StoneCost;
	public int Trade_3_Gold;
	private bool IsTrade1Updated;
	private bool IsTrade2Updated;
	private bool IsTrade3Updated;

	public MarketTradeInfo() { }

	/// <summary>
	/// Writes nine fields in fixed order, e.g. "10|50|20|110|30|170|True|False|False". The bools
	/// use .NET's True/False text.
	/// </summary>
	public string Serialize()
	{
		return	Trade_1_StoneCost.ToString() + '|' + Trade_1_Gold.ToString() + '|' +
				Trade_2_StoneCost.ToString() + '|' + Trade_2_Gold.ToString() + '|' +
				Trade_3_StoneCost.ToString() + '|' + Trade_3_Gold.ToString() + '|' +
				IsTrade1Updated.ToString() + '|' + IsTrade2Updated.ToString() + '|' + IsTrade3Updated.ToString();
	}
	
	/// <summary>
	/// Reads the nine positions back in Serialize's order. Fewer than nine parts throws on
	/// indexing, and int.Parse throws on text that is not a number.
	/// </summary>
	public void Deserialize(string s)
	{
		string[] split = s.Split('|');
		Trade_1_StoneCost = int.Parse(split[0]);
		Trade_1_Gold = int.Parse(split[1]);
		Trade_2_StoneCost = int.Parse(split[2]);
		Trade_2_Gold = int.Parse(split[3]);
		Trade_3_StoneCost = int.Parse(split[4]);
		Trade_3_Gold = int.Parse(split[5]);
		IsTrade1Updated = (bool)TypeConverter.ConvertType(split[6], typeof(bool));
		IsTrade2Updated = (bool)TypeConverter.ConvertType(split[7], typeof(bool));
		IsTrade3Updated = (bool)TypeConverter.ConvertType(split[8], typeof(bool));
	}
	
	public void SetUpdatedFlag(bool updated)
	{
		IsTrade1Updated = updated;
		IsTrade2Updated = updated;
		IsTrade3Updated = updated;
	}
	
	/// <summary>
	/// Returns the stored flag for deal 1, 2 or 3; any other number returns false.
	/// </summary>
	public bool IsUpdateNeeded(int tradeID)
	{
		switch (tradeID)
		{
		case 1: 
			return IsTrade1Updated;
		case 2:
			return IsTrade2Updated;
		case 3:
			return IsTrade3Updated;
		default:
			return false;
		}
	}
}
