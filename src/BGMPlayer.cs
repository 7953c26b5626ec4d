/*
 * Picks a background track when this component starts, based on the level number held by the
 * level-load parameter object, then asks AudioManager to play it and fade it in over one second.
 * When the component is disabled, the track is faded out over half a second, dropped from the
 * jukebox and destroyed once silent.
 */
using UnityEngine;

/// <summary>
/// This script plays Session music
/// </summary>
public class BGMPlayer : MonoBehaviour
{
    private string SoundName;

    //The correct session background music will start to play when a session starts
    void Start()
    {
        int level = LoadLevelHelper.GetOrCreateParamObject().mLevelToLoad;

        // Levels 1–12 give "chap1", 13–22 "chap2", 23–32 "chap3", and 40 "chap4"; 33–39 and any
        // other value fall to "chap4_instru". Level 17, for example, plays "chap2".
        switch (level)
        {
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
            case 8:
            case 9:
            case 10:
            case 11:
            case 12:
                SoundName = "chap1";
                break;
            case 13:
            case 14:
            case 15:
            case 16:
            case 17:
            case 18:
            case 19:
            case 20:
            case 21:
            case 22:
                SoundName = "chap2";
                break;
            case 23:
            case 24:
            case 25:
            case 26:
            case 27:
            case 28:
            case 29:
            case 30:
            case 31:
            case 32:
                SoundName = "chap3";
                break;
            case 33:
            case 34:
            case 35:
            case 36:
            case 37:
            case 38:
            case 39:
                SoundName = "chap4_instru";
                break;
            case 40:
                SoundName = "chap4";
                break;
            default:
                SoundName = "chap4_instru";
                break;
        }

        if (!string.IsNullOrEmpty(SoundName))
        {
            AudioManager.PlayBGM(SoundName);
            // This must follow PlayBGM so it targets the new current track; it zeroes that
            // source's volume and ramps it up to the music volume.
            AudioManager.FadeInBGM(AudioManager.MusicVolume, 1.0f);
        }
        else
        {
            AudioManager.StopBGM();
        }

    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
	public void OnDisable()
    {
        // Removing the track from the jukebox means the next PlayBGM with this name preloads a
        // fresh object.
        AudioManager.FadeOutAndDestroyBGM(0.5f);
    }//end OnDisable
}//end BGMPlayer
