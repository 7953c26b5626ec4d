using UnityEngine;

/// <summary>
/// Added by LoadingScreen once a level is in: the game is paused and the camera shows only the
/// loading texts (layer 11). It swaps "LOADING" for "TIP_CLICK", waits for the click, then shows
/// the level, lifts the pause and clears the loading texts.
/// </summary>
public class LevelStarter : MonoBehaviour {
	void Start()
	{
		// Loading is over: the click text takes the place of the loading text and indicator.
		Destroy(GameObject.Find("LOADING"));
		Destroy(GameObject.Find("ActivityIndicator"));

		GameObject tipClick = GameObject.Find("TIP_CLICK");
		tipClick.renderer.enabled = true;
		// The collider makes the text a click target for the camera that sees layer 11.
		tipClick.AddComponent<BoxCollider>();
	}

	void Update()
	{
		// The level starts on the release, so the press, made while paused, reaches neither the
		// buildings nor the dialog.
		if(Input.GetMouseButtonUp(0))
		{
			// Everything again, the default culling mask.
			GameObject.Find("AutoAdjustingCamera").GetComponent<Camera>().cullingMask = -1;
			PauseManager.Instance().DeactivatePause();

			Destroy(GameObject.Find("TIP_TITLE"));
			Destroy(GameObject.Find("TIP_TEXT"));
			Destroy(GameObject.Find("TIP_CLICK"));
			Destroy(GameObject.Find("Loading-Tween"));
			Destroy(gameObject);
		}
	}
}
