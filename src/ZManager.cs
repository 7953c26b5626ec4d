using System.Collections.Generic;
using UnityEngine;

public class ZManager
{
    private ZManager()
    {
    }

    // note: can't use Vector3 as a key because == override causes run-time errors when dict initially adds key/val pair
    static Dictionary<Transform, Sprite> mGameObject = new Dictionary<Transform, Sprite>();

    /// <summary>
    /// Must be called on every level load, because the Transforms stored from the previous scene
    /// become invalid.
    /// </summary>
    public static void OnLevelWasLoaded(int level)
    {
        // when switching levels, we're changing scenes and all of the objects that I have
        // references to are going to become invalid!

        // clear the dictionary of all entries, then
        // rebuild it;  it should be empty at level 0 though

        mGameObject.Clear();
    }

    /// <summary>
    /// Adding the same object again only replaces its sprite and creates no duplicate.
    /// </summary>
    public static void AddGameObject(GameObject obj, Sprite sprite)
    {
        mGameObject[obj.transform] = sprite;
    }

    public static void RemoveObject(GameObject obj)
    {
        if(obj != null && obj.transform != null) 
        	mGameObject.Remove(obj.transform);
    }
    
    /// <summary>
    /// Update entry Z-Coords based o Y-Coords.
    /// </summary>
    public static void Update()
    {
        foreach (KeyValuePair<Transform, Sprite> thing in mGameObject)
        {
            Transform transform = thing.Key;

            Sprite sprite = thing.Value;
            
            Vector3 pos = transform.position;
            // An exact float compare is enough, because the only value ever written to z is a copy
            // of y.
            if (pos.y == pos.z)
            {
                // assume we don't need to move it
                continue;
            }

            // Depth follows screen height, so lower objects (smaller y) draw in front of higher
            // ones.
            transform.position = new Vector3(pos.x, pos.y, pos.y);

            if(sprite != null)
                sprite.Transform();
        }

    }
}
