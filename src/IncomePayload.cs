/*
 * Income that credits gold and stones to ResourceManager once, when Apply runs. Reserve only
 * clears the delivered flag, and Revert or Destroy drop the income by marking it delivered without
 * crediting. Saved as name|gold|stones|delivered.
 */
using UnityEngine;

public class IncomePayload:IPayload {
	public IncomePayload(int gold, int stones) {
		Gold = gold;
		Stones = stones;
		Reserve();
	}
	
	public IncomePayload(int gold):this(gold, 0) {
	}
	
	//Serialization
	public string Serialize() {
		return "IncomePayload" + "|" +
				Gold.ToString() + '|' +
				Stones.ToString() + '|' +
				IsDelivered.ToString();
	}
	public static IncomePayload Deserialize(string s) {
		string[] lParts = s.Split('|');
		IncomePayload lRetVal = new IncomePayload(int.Parse(lParts[1]), int.Parse(lParts[2]));
		lRetVal.IsDelivered = bool.Parse(lParts[3]);
		return lRetVal;
	}
	
	public int Gold {
		get; protected set;
	}
	public int Stones {
		get; protected set;
	}
	
	public bool IsDelivered {
		get; set;
	}
	public bool IsCharged {
		get {
			return !IsDelivered && (Gold != 0 || Stones != 0);
		}
	}
	
	public void Reserve() {
		IsDelivered = false;
	}
	
	public void Apply() {
		// The early return stops a second credit: applying 50 gold twice adds 50.
		if(IsDelivered) {
			Debug.LogWarning("Payload was already delivered!");
			return;
		}
		ResourceManager.Instance().ChangeGoldRessource(Gold);
		ResourceManager.Instance().ChangeStoneRessource(Stones);
		IsDelivered = true;
	}
	
	public void Revert() {
		if(IsDelivered)
			Debug.LogWarning("Payload was already delivered!");
		IsDelivered = true;
	}
	
	public void Destroy() {
		if(IsDelivered)
			Debug.LogWarning("Payload was already delivered!");
		IsDelivered = true;
	}
}
