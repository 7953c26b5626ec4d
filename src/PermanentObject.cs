using UnityEngine;

/// <summary>
/// Survives scene loads and initialises the audio manager once at start-up.
/// </summary>
public class PermanentObject : MonoBehaviour
{
	// Use this for initialization
	void Awake () 
    {
        DontDestroyOnLoad(gameObject);
        AudioManager.Init();
	}
}
