/*
 * A shared do-nothing payload, plus the static Deserialize, which routes a saved string by its
 * text before the first '|' to the matching payload type and falls back to the empty instance for
 * unknown names.
 */
using UnityEngine;

public class EmptyPayload:IPayload {
	
	private EmptyPayload() {}
	
	//Static type storage
	
	static IPayload instance = null;
	
	public string Serialize() {
		return "EmptyPayload";
	}
	
	public static object Deserialize(string s) {
		string[] lParts = s.Split('|');
		switch(lParts[0]) {
		case "EmptyPayload":
			return EmptyPayload.Instance;
		case "IncomePayload":
			return IncomePayload.Deserialize(s);
		case "ExpensePayload":
			return ExpensePayload.Deserialize(s);
		case "TempleExpensePayload":
			return TempleExpensePayload.Deserialize(s);
		default:
			Debug.LogError("Unknown payload, returning empty payload");
			return EmptyPayload.Instance;
		}
	}
	
	
	public static IPayload Instance {
		get {
			if(instance == null)
				instance = new EmptyPayload();
			return instance;
		}
	}
	
	public bool IsDelivered {
		get { return false; }
	}
	
	public bool IsCharged {
		get { return false; }
	}
	
	/// <summary>
	/// Lifecycle calls do nothing, and both flags always read false.
	/// </summary>
	public void Reserve() {}	
	public void Apply() {}	
	public void Revert() {}	
	public void Destroy() {}
	
}
