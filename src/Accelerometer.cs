/*
 * Displays on its GUIText a per-frame value scaled from squared device acceleration, plus its
 * running maximum, which is cleared while mTimer reports more than 5.
 */
using UnityEngine;

public class Accelerometer : MonoBehaviour {
	private float mMaxValue;
	Timer mTimer = new Timer ();

	// Use this for initialization
	void Start () {
		Debug.Log (transform.position);
		transform.position = new Vector3 (0.2f, 0.5f, 0);
		guiText.material.color = new Color (145f / 255f, 16f / 255f, 16f / 255f);
	}
	
	// Update is called once per frame
	void Update () {
		float v = Input.acceleration.sqrMagnitude;
		// Lerp from zero yields v times 1/60, so delta is v minus one sixtieth of it: v = 1.2
		// gives about 1.18.
		float delta = v - Mathf.Lerp(0.0f, v, LowPassFilterFactor);

		if (delta > mMaxValue)
			mMaxValue = delta;

		if (mTimer.getTime () > 5)
			mMaxValue = 0;

		guiText.text = "Delta : " + delta.ToString() + "\nMax : " + mMaxValue;
	}

	private static float LowPassKernelWidthInSeconds = 1.0f;
	private static float AccelerometerUpdateInterval = 1.0f / 60.0f;
	private static float LowPassFilterFactor = AccelerometerUpdateInterval / LowPassKernelWidthInSeconds;
}
