/*
 * Spins its object each frame at per-axis rates in degrees per second, scaled by frame time.
 */
using UnityEngine;

public class ObjectRotator : MonoBehaviour
{
	public float xAxis;
	public float yAxis;
	public float zAxis;
	
	void Update ()
	{
		gameObject.transform.Rotate(xAxis * Time.deltaTime, yAxis * Time.deltaTime, zAxis * Time.deltaTime);
	}
}
