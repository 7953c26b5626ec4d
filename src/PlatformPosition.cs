using UnityEngine;

/// <summary>
/// Holds a per-platform offset for other code to read; Start does nothing.
/// </summary>
public class PlatformPosition : MonoBehaviour
{
	public Vector3 iPhoneOffset = Vector3.zero;
	// Use this for initialization
	void Start () {
	
	}
}
