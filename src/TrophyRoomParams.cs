using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This object lets pass parameters from one scene to another one
/// </summary>
public class TrophyRoomParams : MonoBehaviour {

    public HashSet<Achievement> achievementsUnlocked = new HashSet<Achievement>();

    void Awake()
    {
        // Keeps the object, and its set, alive across the scene load into the trophy room.
        DontDestroyOnLoad(this.gameObject);
    }
    
    /// <summary>
    /// If there is no params a new object will be created ...
    /// </summary>
    public static TrophyRoomParams GetOrCreate()
    {
        // Looked up by the type name, which is also the name given to objects created here.
        GameObject trop = GameObject.Find(typeof(TrophyRoomParams).ToString());
        if (trop == null)
        {
            trop = new GameObject(typeof(TrophyRoomParams).ToString());
            return trop.AddComponent<TrophyRoomParams>();
        }
        else
        {
            return trop.GetComponent<TrophyRoomParams>();
        }
    }

}
