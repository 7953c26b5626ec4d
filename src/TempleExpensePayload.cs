/*
 * An expense whose gold is taken from a temple building's own store rather than from
 * ResourceManager, and whose stones are expected to be zero. It is saved like ExpensePayload, with
 * the temple's unique ID as a sixth field.
 */
using UnityEngine;

public class TempleExpensePayload:ExpensePayload {
	private Building temple;
	
	/// <summary>
	/// The base constructor runs this overridden Reserve while temple is still null, so it returns
	/// early; the gold is taken once, by the call below.
	/// </summary>
	public TempleExpensePayload(Building destination, int gold, int stones):base(gold, stones) {
		temple = destination;
		Reserve();
	}
	
	public TempleExpensePayload(Building destination, int gold):this(destination, gold, 0) {
	}
	
	public new string Serialize() {
		return "TempleExpensePayload"  + '|' +
				Gold.ToString() + '|' +
				Stones.ToString() + '|' +
				reserved.ToString() + '|' +
				IsDelivered.ToString() + '|' +
				temple.GetUniqueID();
	}
	public static new TempleExpensePayload Deserialize(string s) {
		string[] lParts = s.Split('|');
		TempleExpensePayload lRetVal = new TempleExpensePayload(
				BuildingManager.Instance().GetBuildingByID(int.Parse(lParts[5])),
				int.Parse(lParts[1]),
				int.Parse(lParts[2]));
		// The constructor has just taken the gold from the temple again, so it is added back,
		// leaving the temple's balance as loaded.
		if(lRetVal.temple != null)
			lRetVal.temple.AddGoldToTemple(lRetVal.Gold);
		lRetVal.SetReserved((bool)TypeConverter.ConvertType(lParts[3], typeof(bool)));
		lRetVal.IsDelivered = (bool)TypeConverter.ConvertType(lParts[4], typeof(bool));
		return lRetVal;
	}
	
	public override void Reserve() {
		if(temple == null)
			return;
		if(reserved)
			Debug.LogWarning("Payload was already reserved!");
		if(Stones != 0)
			Debug.LogError("Trying to collect stones from temple?!?");
		temple.AddGoldToTemple(-Gold);
		IsDelivered = false;
		reserved = true;
	}
}
