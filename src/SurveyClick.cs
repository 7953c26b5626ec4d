/*
 * Quits the application whenever OnHitByRayCast is called on this object.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class SurveyClick : MonoBehaviour
{
	private void OnHitByRayCast(int hits)
	{
		Application.Quit();
	}
}
