/*
 * A payload that takes gold and stones from ResourceManager when reserved, normally at
 * construction. Apply keeps the cost by only marking it delivered; Revert gives the amounts back.
 * Saved as name|gold|stones|reserved|delivered.
 */
using UnityEngine;

public class ExpensePayload:IPayload {
	
	public ExpensePayload(int gold, int stones) {
		Gold = gold;
		Stones = stones;
		Reserve();
	}
	
	public ExpensePayload(int gold):this(gold, 0) {
	}
	
	/// <summary>
	/// With reserve false nothing is deducted; Deserialize uses this so loading does not charge the
	/// saved amounts again, then restores the flags.
	/// </summary>
	public ExpensePayload(int gold, int stones, bool reserve) {
		Gold = gold;
		Stones = stones;
		if(reserve)
			Reserve();
	}
	
	//Serialization
	public string Serialize() {
		return "ExpensePayload"  + '|' +
				Gold.ToString() + '|' +
				Stones.ToString() + '|' +
				reserved.ToString() + '|' +
				IsDelivered.ToString();
	}
	public static ExpensePayload Deserialize(string s) {
		string[] lParts = s.Split('|');
		ExpensePayload lRetVal = new ExpensePayload(int.Parse(lParts[1]), int.Parse(lParts[2]), false);
		lRetVal.SetReserved(bool.Parse(lParts[3]));
		lRetVal.IsDelivered = bool.Parse(lParts[4]);
		return lRetVal;
	}
	
	public int Gold {
		get; protected set;
	}
	public int Stones {
		get; protected set;
	}
	
	public bool IsDelivered {
		get; protected set;
	}
	public bool IsCharged {
		get {
			// True while an amount is held and neither applied, reverted nor destroyed; a zero
			// expense is never charged.
			return !IsDelivered && (Gold != 0 || Stones != 0);
		}
	}
	
	protected bool reserved = false;
	public void SetReserved(bool b) {
		reserved = b;
	}
	
	public virtual void Reserve() {
		if(reserved)
			Debug.LogWarning("Payload was already reserved!");
		ResourceManager.Instance().ChangeGoldRessource(-Gold);
		ResourceManager.Instance().ChangeStoneRessource(-Stones);
		IsDelivered = false;
		reserved = true;
	}
	
	/// <summary>
	/// Nothing is deducted here, since Reserve already took the cost.
	/// </summary>
	public void Apply() {
		if(IsDelivered)
			Debug.LogWarning("Payload was already delivered!");
		IsDelivered = true;
	}
	
	public void Revert() {
		if(IsDelivered)
			Debug.LogWarning("Payload was already delivered!");
		ResourceManager.Instance().ChangeGoldRessource(Gold);
		ResourceManager.Instance().ChangeStoneRessource(Stones);
		IsDelivered = true;
	}
	
	public void Destroy() {
		if(IsDelivered)
			Debug.LogWarning("Payload was already delivered!");
		IsDelivered = true;
	}
}
