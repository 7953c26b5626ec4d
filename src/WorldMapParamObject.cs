/*
 * Carries a product identifier into the World Map scene on a GameObject named after the type.
 * GetOrCreate finds that object by name or creates it, and Awake keeps it alive across scene
 * loads.
 */
using UnityEngine;

/// <summary>
/// Use this class to pass parameter to World Map
/// </summary>
public class WorldMapParamObject : MonoBehaviour
{
    public string productIdentifier = string.Empty;
	
	private void Awake() 
    {
        DontDestroyOnLoad(gameObject);
	}
	
    /// <summary>
    /// The lookup goes by name only, so it returns the component of whatever object carries this
    /// name.
    /// </summary>
    public static WorldMapParamObject GetOrCreate()
    {
        GameObject go = GameObject.Find(typeof(WorldMapParamObject).ToString());
        if (go == null)
        {
            go = new GameObject(typeof(WorldMapParamObject).ToString());
            return go.AddComponent<WorldMapParamObject>();
        }
        else
        {
            return go.GetComponent<WorldMapParamObject>();
        }
    }
}
