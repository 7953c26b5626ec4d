/*
 * Steps through an animation's frame list one call at a time, returning false when the run ends.
 * It plays forward by default, or backward after PlayInReverse. Flip, pause frame, pause delays
 * and frame duration are all read from the first frame when the object is built, so the list needs
 * at least one frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UVAnimation 
{
	protected IList<Spriteoid> frames;
	protected int stepDir = 1;
	
	protected int curFrame;
	
	public string name;
	public bool loopReverse;	
	
	public float framerate;	
	public bool flipAnimation;

	public bool autoPause;
	public int pauseDelay = 0;
	public int pauseFrame = 0;
	public int minPauseDelay = 0;
	public int maxPauseDelay = 0;
	
	public UVAnimation(Sprite sprite, AnimationInfo animInfo)
	{
		name = animInfo.Name;
		frames = animInfo.Spriteoids;
		
		flipAnimation = frames[0].flip;
		pauseFrame = frames[0].pause;
		minPauseDelay = frames[0].MinPauseDelay;
		maxPauseDelay = frames[0].MaxPauseDelay;
		framerate = frames[0].duration;
	}
	
	public void Reset()
	{
		curFrame = 0;		
		stepDir = 1;
	}
	
	public void ResetRandom()
	{
		Reset ();
		curFrame = Random.Range (0,frames.Count-1);		
	}
	
	public void PlayInReverse()
	{
		stepDir = -1;
		curFrame = frames.Count - 1;
	}
		
	public bool GetNextFrame(out Spriteoid spriteoid)
	{		
		// Returns false once every frame in the range has been returned. With loopReverse, a forward run
		// turns around once instead of ending.
		if((curFrame >= frames.Count) || (curFrame < 0))
		{			
			// With three frames and loopReverse, the calls return 0, 1, 2, then 2 on the turn,
			// then 2, 1, 0, and the next call returns false holding frame 0.
			if(stepDir > 0 && loopReverse)
			{
				stepDir = -1;
				curFrame += stepDir;
				spriteoid = frames[curFrame];
			}
			else
			{
				spriteoid = frames[stepDir > 0 ? frames.Count - 1 : 0];
				return false;
			}
		}
		else
		{
			spriteoid = frames[curFrame];
			curFrame += stepDir;
		}
		return true;
	}
	
	public int GetCurrentFrameID()
	{
		return curFrame;
	}
	
	public int GetFrameCount()
	{
		return frames.Count;
	}
}
