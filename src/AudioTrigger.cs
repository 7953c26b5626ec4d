/*
 * Component whose PlaySound passes a sound name on to AudioManager's sound-effect playback.
 */
using UnityEngine;

public class AudioTrigger : MonoBehaviour
{
	public AudioTrigger() {}
	
	public void PlaySound(string soundName)
	{
        AudioManager.PlaySFX(soundName);
	}
}
