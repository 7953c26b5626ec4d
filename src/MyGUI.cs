using UnityEngine;

public class MyGUI : MonoBehaviour
{
	public GUISkin thisismynewskin;
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	void OnGUI ()
	{
		
		// A skin applies to controls drawn after it; the null below returns the Level 2 button to
		// the default skin.
		GUI.skin = thisismynewskin;
		
		GUI.Box (new Rect (10, 10, 100, 90), "Loader Menu");
		if (GUI.Button (new Rect (20, 40, 80, 20), new GUIContent ("Level 1"))) {
			// Scene indices as listed in the build settings.
			Application.LoadLevel (1);
		}
		
		GUI.skin = null;
		if (GUI.Button (new Rect (20, 70, 80, 20), "Level 2")) {
			Application.LoadLevel (2);
		}
		
	}
}
