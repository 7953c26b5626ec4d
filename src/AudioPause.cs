using UnityEngine;

/// <summary>
/// This component makes it easy to just pause any AudioSource's automatically as they are in the scene.
/// Just attach it to the audio GameObject or hook into the Input Manager in one of the scripts.
/// </summary>
public class AudioPause : MonoBehaviour
{
    private bool menuPaused = false;
    private bool appPaused = false;

    /// <summary>
    /// Lose or regain focus.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        // Losing focus counts the same as the app being paused.
        OnApplicationPause(!focus);
    }

    /// <summary>
    /// Game quits, app hidden behind notification, etc..
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        appPaused = pause;
        DoPause();
    }

    /// <summary>
    /// Forces a pause.
    /// </summary>
    /// <param name="pause">If set to <c>true</c> pause.</param>
    public void OnMenuPause(bool pause)
    {
        menuPaused = pause;
        DoPause();
    }

    private void DoPause()
    {
        AudioSource[] sources = this.GetComponents<AudioSource>();

        // Audio resumes only once both the app and the menu are unpaused.
        if (appPaused || menuPaused)
        {
            foreach (AudioSource source in sources)
            {
                source.Pause();
            }
        }
        else
        {
            foreach (AudioSource source in sources)
            {
                // Play resumes a paused source; one that is still playing is left alone, as Play
                // would restart it.
                if (!source.isPlaying)
                    source.Play();
            }
        }
    }
}//end AudioPause
