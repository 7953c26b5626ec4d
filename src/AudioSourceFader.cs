using UnityEngine;

/// <summary>
/// This component allows an <see cref="AudioSource"/> to fade smoothly out.
/// try using <see cref="AudioManager"/> to gain easy access to this cpmponent.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AudioSourceFader : MonoBehaviour
{
    void Start()
    {
        time.resetTime();
        time.startTime();
    }

    float targetVolume = 1.0f;
    float volumeVariationPerSecond = 0f;
    bool isDestroyedWhenDone = false;
    Timer time = new Timer();

    /// <summary>
    /// Set the volume of the actual audio source to the desired volume over the desired number of seconds.
    /// </summary>
    /// <param name="fromVolume">The volume this AudioSource start the FadeOut.</param>
    /// <param name="targetVolume">The target volume for the FadeOut.</param>
    /// <param name="duration">The duration of the FadeOut effect.</param>
    /// <param name="destroyWhenDone">Destroy this gameObject when done. This assumes that this is the only script on it. Otherwise just the script destructs.</param>
    public void InitFade(float fromVolume, float targetVolume, float duration, bool destroyWhenDone)
    {
        isDestroyedWhenDone = destroyWhenDone;

        // Destroy is deferred, so the code below still runs; with zero duration the division gives
        // infinity or NaN for the rest of this frame.
        if (duration <= float.Epsilon || fromVolume == targetVolume)
        {
            if (destroyWhenDone)
            {
                Destroy(this.gameObject);
            }
            else
            {
                Destroy(this);
            }
        }

        this.targetVolume = targetVolume;
        audio.volume = fromVolume;
        this.volumeVariationPerSecond = (targetVolume - fromVolume) / duration;
    }

    /// <summary>
    /// Set the volume of the actual AudioSource that is attached this object to the desired volume over the desired number of seconds.
    /// </summary>
    /// <param name="targetVolume">The target volume for the FadeIn.</param>
    /// <param name="duration">The duration of the FadeIn effect.</param>
    /// <param name="destroyWhenDone">Destroy this gameObject when done. This assumes that this is the only script on it. Otherwise just the script destructs.</param>
    public void InitFade(float targetVolume, float duration, bool destroyWhenDone)
    {
        InitFade(audio.volume, targetVolume, duration, destroyWhenDone);
    }

    void Update()
    {
        // seems that UnityEngine.Time.deltaTime isn't reliable/corrent
        time.Update();
        audio.volume += time.getElapsed() * this.volumeVariationPerSecond;

        // Whether the fade is finished depends on the sign of the rate, so one check covers both
        // fade in and fade out.
        if (audio.volume >= this.targetVolume && this.volumeVariationPerSecond > 0.0f)
        {
            audio.volume = this.targetVolume;
            if (isDestroyedWhenDone)
            {
                Debug.Log("Destroying game object");
                Destroy(this.gameObject);
            }
            else
            {
                Destroy(this);
            }

        }//end if

        else if (audio.volume <= this.targetVolume && this.volumeVariationPerSecond < 0f)
        {
            audio.volume = this.targetVolume;
            if (isDestroyedWhenDone)
            {
                Destroy(this.gameObject);
            }
            else
            {
                Destroy(this);
            }

        }//end else if
    }
}
