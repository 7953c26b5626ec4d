using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioSourceFadeOutAndDestroy : MonoBehaviour
{
    Timer time = new Timer();

    Dictionary<AudioSource, float> fade = new Dictionary<AudioSource, float>();

    /// <summary>
    /// Starts the fading out of an audio source and set it for destroy when the volume reaches 0.
    /// </summary>
    /// <param name="src">The AudioSource that will fade do 0f volume.</param>
    /// <param name="duration">The duration of the fade out effect.</param>
    public void Fade(AudioSource src, float duration)
    {
        if (src.volume <= float.Epsilon || duration <= float.Epsilon)
        {
            Destroy(src);
            return;
        }

        // The rate is volume per second, so the fade takes duration seconds from the present
        // level; for example, 0.8 over 2 seconds gives 0.4 per second.
        fade[src] = src.volume / duration;
    }

    void Start()
    {
        time.resetTime();
        time.startTime();
    }

    void Update()
    {
        time.Update();
        float elapsedTime = time.getElapsed();

        IList<AudioSource> keys = new List<AudioSource>();
        foreach (var pairing in fade)
        {
            // Destroying happens in a second loop because the dictionary cannot be modified while
            // it is being enumerated.
            pairing.Key.volume -= elapsedTime * pairing.Value;

            if (pairing.Key.volume <= float.Epsilon)
            {
                keys.Add(pairing.Key);
            }
        }

        foreach (var key in keys)
        {
            fade.Remove(key);
            Destroy(key);
        }
    }
}//end AudioSourceFadeOutAndDestroy
