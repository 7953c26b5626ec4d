/*
 * Plain data describing one decor animation, with its sprite, sounds, motion, layer, looping and
 * frequency ranges.
 */
using UnityEngine;

public class DecorAnimInfo
{
	public string spriteName;
	public string animName;
	/// <summary>
	/// Sound names start empty, not null.
	/// </summary>
	public string actionSoundName = string.Empty;
	public string loopSoundName = string.Empty;
	public string randomSoundName = string.Empty;
	
	public int randomSoundMinFrequency;
	public int randomSoundMaxFrequency;
	
	public Vector2 position = Vector2.zero;
	public Vector2 destination = Vector2.zero;
	
	public float speedVariation;
	public int layer;
	
	public bool loop;
	
	public int minFrequency;
	public int maxFrequency;
}
