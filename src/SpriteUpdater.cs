/*
 * Keeps a list of registered sprites and calls Transform on each one every frame. Instance finds
 * the component on the GameObject named "SpriteUpdater", and Start keeps it across scene loads.
 */
using UnityEngine;
using System.Collections;

public class SpriteUpdater : MonoBehaviour 
{
    ArrayList mSprites = new ArrayList();

    // Use this for initialization
    public void Start()
    {
        DontDestroyOnLoad(this);
    }

    // Update is called once per frame
    public void Update()
    {
        foreach (Sprite s in mSprites)
        {
            s.Transform();
        }

    }

    public void AddSprite(Sprite s)
    {
        mSprites.Add(s);
    }

    public void RemoveSprite(Sprite s)
    {
        mSprites.Remove(s);
    }

    public static SpriteUpdater Instance()
    {
        return GameObject.Find("SpriteUpdater").GetComponent<SpriteUpdater>() as SpriteUpdater;
    }
}
