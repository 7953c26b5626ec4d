using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// If a GameObject has this script attached to it, then the GameObject will destroy it self automatically after the audio clip has finished.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AudioSelfDestruct : MonoBehaviour
{
    private float length;

    IEnumerator selfDestruct()
    {
        yield return new WaitForSeconds(length);
        Destroy(gameObject);
    }

    // Use this for initialization
    void Start()
    {
        this.length = audio.clip.length;
        // Kept across scene loads so that the clip is not cut short when the scene changes.
        DontDestroyOnLoad(this);

        StartCoroutine(selfDestruct());
    }
}
