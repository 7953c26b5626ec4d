/*
 * Unity component exposing one public raycasting flag, true by default.
 */
using UnityEngine;

public class Raycaster : MonoBehaviour
{
	public bool mRaycasting = true;
}
