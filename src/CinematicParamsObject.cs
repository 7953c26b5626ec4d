/*
 * Holds cinematic settings (loader callback, index, asset names, orthographic flag) on one
 * persistent object, which GetOrCreate finds by name or creates, and Awake keeps alive across
 * scene loads.
 */
using UnityEngine;

public class CinematicParamsObject : MonoBehaviour
{
    public CinematicLoader.ICinematicOnAnimationFinished onAnimationFinished;
    public int cinematicIndex;
    public string AttachToName = string.Empty;
    public string AssetToLoad = string.Empty;
    public string SubtitleAsset = string.Empty;
    public string SoundAsset = string.Empty;
    public bool ortho = true;

    public CinematicParamsObject()
    {	
    }

    void Awake()
    {
        // Without this, fields set before a scene load would be lost along with the object.
        DontDestroyOnLoad(gameObject);
    }

    public static CinematicParamsObject GetOrCreate()
    {
        GameObject paramsObject = GameObject.Find("CinematicParamObject");
        if (paramsObject == null)
        {
            paramsObject = new GameObject("CinematicParamObject");
            return paramsObject.AddComponent<CinematicParamsObject>();
        }
        return paramsObject.GetComponent<CinematicParamsObject>();
    }
}
