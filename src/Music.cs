using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class Music : MonoBehaviour {
	
	private bool isPlaying = false;
	private float time;
	
	public float volume = 1;
	
	void OnApplicationFocus( bool focus )
    {
        OnApplicationPause( !focus );
	}

    void OnApplicationPause(bool pause)
    {
        // While the game's pause menu is active, focus changes leave the music as it is.
        if (PauseManager.Instance().IsPauseActivated())
        {
            return;
        }

        if (isPlaying)
        {
            if (pause)
            {
                // The position is saved because Stop rewinds the track.
                if (audio.isPlaying) this.time = audio.time;
                audio.Stop();
            }
            else
            {
                audio.time = this.time;
                if (!MediaPlayerBinding.IsMusicPlaying())
                {
                    audio.Play();
                }
			}
		}
	}

    private IEnumerator restoreVolume()
    {
        yield return new WaitForSeconds(0.75f);
        audio.volume = 0f;
        // Starting at 0 avoids a jump in volume; the fade then brings it back up to the stored
        // volume.
        gameObject.AddComponent<AudioSourceFader>().InitFade(0f, this.volume, 0.5f, false);
    }

    /// <summary>
    /// Play the associated audio using an AudioSourceFader component with an initial volume.
    /// </summary>

    public void Play(float musicVolume)
    {
        this.volume = musicVolume;
        isPlaying = true;
        audio.volume = musicVolume;
        if (!MediaPlayerBinding.IsMusicPlaying())
        {
            audio.Play();
        }
    }

    /// <summary>
    /// Stop the music immediately.
    /// </summary>
    public void Stop()
    {
        isPlaying = false;
        audio.Stop();
    }

    /// <summary>
    /// Use the AudioSourceFader component to fade out the associated audio.
    /// </summary>

    public void FadeOut(bool unloadWhenDone, float duration)
    {
        // The fade starts from the stored volume rather than the current level of the source.
        gameObject.AddComponent<AudioSourceFader>().InitFade(this.volume, 0f, duration, unloadWhenDone);
    }

    /// <summary>
    /// Use the AudioSourceFader component to fade in the associated audio.
    /// </summary>
    public void FadeIn(float targetvol, float duration)
    {
        audio.volume = 0f;
        gameObject.AddComponent<AudioSourceFader>().InitFade(0f, targetvol, duration, false);
    }

}//end Music
