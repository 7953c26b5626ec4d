/*
 * Destroys its game object at the end of the first frame it updates.
 */
using UnityEngine;
using System.Collections;

public class AnimationEnablerHack : MonoBehaviour 
{		
	IEnumerator SelfDestruct()
	{
		yield return new WaitForEndOfFrame();
		Destroy(gameObject);
	}
	
	
	void Update()
	{
		StartCoroutine(SelfDestruct());
	}
}
