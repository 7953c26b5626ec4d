using UnityEngine;

/// <summary>
/// Spins the loading screen's activity indicator like the building hourglass; LoadingScreen pushes
/// the turned transform to the sprite every frame.
/// </summary>
public class LoadingRotator : ObjectRotator
{
	void Awake()
	{
		// -250 degrees per second about the z axis, clockwise on screen.
		zAxis = -250;
	}
}
