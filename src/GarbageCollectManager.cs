/*
 * Forces a garbage collection every frameFreq frames, by default 30.
 */
using UnityEngine;

public class GarbageCollectManager : MonoBehaviour 
{
	public int frameFreq = 30;
	
	void Update()
	{
		if(Time.frameCount % frameFreq == 0)
		{
			System.GC.Collect();
		}
	}
}
