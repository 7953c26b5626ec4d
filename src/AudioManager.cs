using System.Collections.Generic;
using UnityEngine;

public class AudioManager
{
    // Used to make the game object persistent over multiple scenes
    private static GameObject soundOwner;
    private static GameObject pausableSoundOwner;

    // Use this for initialization
    public static void Init()
    {
        // Whenever a scene is loaded we bring some values back from the disk
        // like the music or sound not quite sure if we want the user to keep
        // the local setting or have a global one
        mMusicVolume = SaveGameGlobals.Instance.MusicVolume;
        mSoundVolume = SaveGameGlobals.Instance.SoundVolume;

        // Two owners exist so sounds can be split into ones that AudioPause stops on focus loss
        // and ones that keep playing.
        soundOwner = new GameObject("Sound Owner", typeof(DontDestroyOnLoadBehavior), typeof(AudioSourceFadeOutAndDestroy));
        pausableSoundOwner = new GameObject("Pausable Sound Owner", typeof(DontDestroyOnLoadBehavior), typeof(AudioSourceFadeOutAndDestroy), typeof(AudioPause));
    }

    #region SFX

    private static float mVolumeMultiplier = 1;
    public static float VolumeMultiplier
    {
        get { return mVolumeMultiplier; }
        // Setting the multiplier also writes the sound volume to the save file, because SoundDirty
        // always saves.
        set { mVolumeMultiplier = value; SoundDirty(); }
    }

    // Another user interaction volume that determine global volume for games
    // sounds now and one for music that can be killed or turned down if they so
    // pleases
    private static int mSoundVolume = 10;

    public static float SoundVolume
    {
        // The stored volume is an integer step from 0 to 10; for example, step 7 gives 0.7.
        get { return mSoundVolume / 10f; }
    }

    public static int GetSoundVolume()
    {
        return mSoundVolume;
    }

    public static void IncreaseSoundVolume()
    {
        // Clamped at 10 so repeated presses cannot leave the 0 to 10 range.
        mSoundVolume = (mSoundVolume == 10) ? 10 : mSoundVolume + 1;
        SoundDirty();
    }

    public static void DecreaseSoundVolume()
    {
        mSoundVolume = (mSoundVolume == 0) ? 0 : mSoundVolume - 1;
        SoundDirty();
    }

    private static void SoundDirty()
    {
        SaveGameGlobals.Instance.SoundVolume = mSoundVolume;
        SaveGameGlobals.Instance.Save();

        // Sources that are fading also get their volume reset here, which restarts their fade from
        // full level.
        foreach (AudioSource source in soundOwner.GetComponents<AudioSource>())
        {
            source.volume = SoundVolume * VolumeMultiplier;
        }

		foreach (AudioSource source in pausableSoundOwner.GetComponents<AudioSource>())
        {
			source.volume = SoundVolume * VolumeMultiplier;
        }
    }

    /// <summary>
    /// Play a sound clip. The clip must be in the Resources/Audio directory.
    /// If it should be affected by AudioPause, must use the other PlaySFX() method.
    /// </summary>

    public static void PlaySFX(string name)
    {
        PlaySFX(name, true);
    }

    /// <summary>
    /// Play a sound clip. The clip must be in the Resources/Audio directory.
    /// </summary>

    public static void PlaySFX(string name, bool affectedByPause)
    {
        if (ConfigSwitcher.IsSoundsDisabled)
        {
            return;
        }

        AudioSource source;
        if (affectedByPause)
        {
            source = pausableSoundOwner.AddComponent<AudioSource>();
        }
        else
        {
            source = soundOwner.AddComponent<AudioSource>();
        }
        // A clip that is missing from the path makes clip null, and clip.length then throws after
        // the source has already been added.
        AudioClip clip = AssetLoader.Load<AudioClip>("Audio/" + name);
        source.PlayOneShot(clip, SoundVolume * VolumeMultiplier);
        // The source component is removed once the clip length has passed, so one-shot sources do
        // not pile up on the owner.
        UnityEngine.Object.Destroy(source, clip.length);
    }

    /// <summary>
    /// Play a looping AudioSource. The clip must be in the Resources/Audio directory.
    /// Return the AudioSouce object so it can be stopped or faded out using the other functions.
    /// If it should be affected by AudioPause, must use the other PlayLoopingSFX() method.
    /// </summary>

    public static AudioSource PlayLoopingSFX(string name)
    {
        return PlayLoopingSFX(name, true);
    }

    /// <summary>
    /// Play a looping AudioSource. The clip must be in the Resources/Audio directory.
    /// Return the AudioSouce object so it can be stopped or faded out using the other functions.
    /// </summary>

    public static AudioSource PlayLoopingSFX(string name, bool affectedByPause)
    {
        if (ConfigSwitcher.IsSoundsDisabled)
        {
            return null;
        }

        AudioSource source;

        if (affectedByPause)
        {
            source = pausableSoundOwner.AddComponent<AudioSource>();
        }
        else
        {
            source = soundOwner.AddComponent<AudioSource>();
        }
        source.clip = AssetLoader.Load<AudioClip>("Audio/" + name);
        source.playOnAwake = false;
        source.loop = true;
        source.volume = SoundVolume * VolumeMultiplier;
        source.Play();
        return source;
    }

    /// <summary>
    /// Cleanly stops or fades out (depending on the effective AudioSource-component) an audio-source and
    /// destroys the gameobject that holds it.
    /// </summary>
    public static void StopLoopingSFX(AudioSource audiosource)
    {
        if (ConfigSwitcher.IsSoundsDisabled)
        {
            return;
        }

        if (audiosource != null)
        {
            UnityEngine.Object.Destroy(audiosource);
        }
    }

    /// <summary>
    /// Fades out (depending on the effective AudioSource-component) an audio-source and
    /// destroys the gameobject that holds it.
    /// </summary>
    public static void FadeOutAndDestroyLoopingSFX(AudioSource audiosource, float duration)
    {
        if (ConfigSwitcher.IsSoundsDisabled)
        {
            return;
        }

        if (audiosource != null)
        {
            // Every owner object carries AudioSourceFadeOutAndDestroy, so this lookup succeeds for
            // sources made by PlayLoopingSFX.
            audiosource.gameObject.GetComponent<AudioSourceFadeOutAndDestroy>().Fade(audiosource, duration);
        }
    }

    #endregion

    #region BGM

    public static string current_BGM { get; private set; }

    // Another user interaction volume that determine global volume for games
    // sounds now and one for music that can be killed or turned down if they so
    // pleases
    private static int mMusicVolume = 10;

    public static float MusicVolume
    {
        get { return mMusicVolume / 10f; }
    }

    public static int GetMusicVolume()
    {
        return mMusicVolume;
    }

    public static void IncreaseMusicVolume()
    {
        mMusicVolume = (mMusicVolume == 10) ? 10 : mMusicVolume + 1;
        MusicDirty();
    }

    public static void DecreaseMusicVolume()
    {
        mMusicVolume = (mMusicVolume == 0) ? 0 : mMusicVolume - 1;
        MusicDirty();
    }

    private static void MusicDirty()
    {
        SaveGameGlobals.Instance.MusicVolume = mMusicVolume;
        SaveGameGlobals.Instance.Save();

        if (current_BGM != null)
        {
            jukebox[current_BGM].GetComponent<Music>().volume = MusicVolume;
            jukebox[current_BGM].audio.volume = MusicVolume;
            // Turning the music back up restarts a stopped track, unless the device's own music
            // player is playing.
            if (!jukebox[current_BGM].audio.isPlaying && !MediaPlayerBinding.IsMusicPlaying())
            {
                jukebox[current_BGM].audio.Play();
            }
        }
    }

    private static float mBGMPauseTime = 0f;

    /// <summary>
    /// Pause current BGM.
    /// </summary>
    public static void PauseBGM()
    {
        if (ConfigSwitcher.IsSoundsDisabled)
        {
            return;
        }

        if (current_BGM == null)
        {
            return;
        }
        // Stop resets the playback position, so it is stored first and restored by ResumeBGM.
        mBGMPauseTime = jukebox[current_BGM].audio.time;
        jukebox[current_BGM].audio.Stop();
    }

    /// <summary>
    /// Resume current BGM.
    /// </summary>
    public static void ResumeBGM()
    {
        if (ConfigSwitcher.IsSoundsDisabled)
        {
            return;
        }

        if (current_BGM == null)
        {
            return;
        }
        jukebox[current_BGM].audio.time = mBGMPauseTime;
        if (!MediaPlayerBinding.IsMusicPlaying())
        {
            jukebox[current_BGM].audio.Play();
        }
    }

    private static Dictionary<string, GameObject> jukebox = new Dictionary<string, GameObject>();

    /// <summary>
    /// Start playing a BGM track. Can only play one BGM track at the same time. This method will automatically
    /// track if you are trying to play the currently playing BGM.
    /// </summary>

    public static bool PlayBGM(string name)
    {
        if (ConfigSwitcher.IsSoundsDisabled)
        {
            return false;
        }

        if(name == current_BGM)
        {
            // done playing
            return true;
        }

        if (current_BGM != null)
        {
            // do not play multiple things at once
            StopBGM();
        }

        // if the jukebox doesn't have a GameObject with the Music script attached to it
        // then make one and give it the script.
        if (!jukebox.ContainsKey(name))
        {
            // Music tracks are created on first use as looping and kept across scenes.
            Preload(name, true, true, true);
        }

        jukebox[name].audio.volume = MusicVolume;
        jukebox[name].GetComponent<Music>().volume = MusicVolume;
        // At volume 0 the track is made current without playing, and MusicDirty starts it once the
        // volume is raised again.
        if (mMusicVolume > 0)
            jukebox[name].GetComponent<Music>().Play(MusicVolume);
        current_BGM = name;

        return true;
    }

    /// <summary>
    /// Stop the currently playing BGM.
    /// </summary>

    public static void StopBGM()
    {
        if (ConfigSwitcher.IsSoundsDisabled)
        {
            return;
        }

        if (current_BGM != null)
        {
            jukebox[current_BGM].GetComponent<Music>().Stop();
        }
        current_BGM = null;
    }

    /// <summary>
    /// Fade out the current BGM track.
    /// </summary>

    public static void FadeOutAndDestroyBGM(float duration)
    {
        if (ConfigSwitcher.IsSoundsDisabled)
        {
            return;
        }

        if (current_BGM != null && jukebox[current_BGM] != null)
        {
            jukebox[current_BGM].GetComponent<Music>().volume = MusicVolume;
            jukebox[current_BGM].GetComponent<Music>().FadeOut(true, duration);
            // The entry is removed right away while the fader is still running, so a PlayBGM of
            // the same name during the fade builds a new object.
            jukebox.Remove(current_BGM);
        }
        current_BGM = null;
    }

    /// <summary>
    /// Fade out the current BGM track.
    /// </summary>
    public static void FadeOutBGM(float duration)
    {
        if (ConfigSwitcher.IsSoundsDisabled)
        {
            return;
        }

        if (current_BGM != null)
        {
            jukebox[current_BGM].GetComponent<Music>().volume = MusicVolume;
            jukebox[current_BGM].GetComponent<Music>().FadeOut(false, duration);
        }
        // The track keeps its jukebox entry after this fade, so a later PlayBGM reuses it.
        current_BGM = null;
    }

    /// <summary>
    /// Fade in the current BGM track.
    /// </summary>

    public static void FadeInBGM(float targetvol, float duration)
    {
        if (ConfigSwitcher.IsSoundsDisabled)
        {
            return;
        }

        if (current_BGM != null)
        {
            jukebox[current_BGM].GetComponent<Music>().FadeIn(targetvol, duration);
        }
    }

    #endregion

    #region Preloading AudioClips

    /// <summary>
    /// Helper to add the clip to a parent game object and set the correct position for it.
    /// </summary>

    private static void AddClipToParent(GameObject obj, bool nonDisposable)
    {
        var holderName = (nonDisposable) ? "Audio" : "AudioDisposable";

        var holder = GameObject.Find(holderName);

        if (holder == null)
        {
            holder = new GameObject();

            // Only the music holder outlives scene loads; the disposable holder goes away with the
            // scene.
            if (nonDisposable)
                Object.DontDestroyOnLoad(holder);

            holder.name = holderName;
        }

        obj.transform.parent = holder.transform;
        // Camera.allCameras[0] throws when no camera is active.
        obj.transform.position = Camera.allCameras[0].transform.position;
    }

    /// <summary>
    /// Preload an audio file from Resources/Audio.
    /// </summary>

    public static void Preload(string name, bool loop, bool nonDisposable, bool music)
    {
        AudioClip clip = AssetLoader.Load<AudioClip>("Audio/" + name);

        Preload(clip, name, loop, nonDisposable, music);
    }

    /// <summary>
    /// Preload an AudioClip object.
    /// </summary>

    public static void Preload(AudioClip clip, string name, bool loop, bool nonDisposable, bool music)
    {
        GameObject obj = new GameObject();
        obj.AddComponent<AudioSource>();

        if (clip)
            obj.audio.clip = clip;
        else
            Debug.LogError("Sound: " + name + " Does not exist in Resources/Audio");

        if (music)
            obj.AddComponent<Music>();

        obj.name = name;
        obj.audio.playOnAwake = false;
        obj.audio.loop = loop;

        AddClipToParent(obj, nonDisposable);

        if (music)
            jukebox.Add(name, obj);
    }

    #endregion

    /// <summary>
    /// Must call to make initialize the sounds back to default.
    /// </summary>
    public static void OnLevelWasLoaded(int level)
    {
        // Since we are no longer persistent in all scenes we need this here
        UnityEngine.Object.Destroy(soundOwner);
        // Destroy is deferred, so the old owners still exist for the rest of this frame next to
        // the new ones.
        UnityEngine.Object.Destroy(pausableSoundOwner);

        soundOwner = new GameObject("Sound Owner", typeof(DontDestroyOnLoadBehavior), typeof(AudioSourceFadeOutAndDestroy));
        pausableSoundOwner = new GameObject("Pausable Sound Owner", typeof(DontDestroyOnLoadBehavior), typeof(AudioSourceFadeOutAndDestroy), typeof(AudioPause));

        if (ConfigSwitcher.IsSoundsDisabled)
        {
            return;
        }
    }

    public static void OnAudioClipPreloaded(AudioClip clip, string assetpath)
    {
    }
}
