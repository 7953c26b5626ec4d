/*
 * Keeps the attached game object alive across scene loads.
 */
using UnityEngine;

public class DontDestroyOnLoadBehavior : MonoBehaviour 
{  
	  void Awake () 
  	{
	    DontDestroyOnLoad(this.gameObject);
	  }
}
