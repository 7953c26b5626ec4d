/// <summary>
/// Resources a character or building carries: reserved when the trip starts, applied on delivery,
/// reverted or destroyed when the trip is cancelled. Saved through Serialize and
/// EmptyPayload.Deserialize.
/// </summary>
public interface IPayload {
	string Serialize();
	
	bool IsDelivered {
		get;
	}
	bool IsCharged {
		get;
	}
	
	void Reserve();
	void Apply();
	void Revert();
	void Destroy();
}
