/*
 * Holds global settings in a string-keyed table filled from the Configs/Global text asset when the
 * component starts, on an object kept across scene loads. GetOrCreate finds or makes that object
 * by the name GlobalConfig; because Unity runs Start later, a freshly created object has no values
 * until then. Typed getters convert the stored values on each call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Collections;

public class GlobalConfig : MonoBehaviour, IDisposable {
    public readonly string DEV_LOADING_PATH = "http://dev.studio.example/pyramid/";
    
    /// <summary>
    /// Keyed by node name; a later value node with the same name replaces an earlier one.
    /// </summary>
    Hashtable mValue = new Hashtable();
    private WWW www;

    public IEnumerator getConfig()
    {
        // Parses the downloaded text the same way as the asset in Start, adding to the same table.
        yield return www;
        string configstring = www.text;
        List<Node> config_array = new List<Node>();
        config_array = ConfigManager.getConfig(configstring);
        ParseConfig(config_array);
    }

    void Start()
    {
        TextAsset textAsset = AssetLoader.Load<TextAsset>("Configs/" + "Global");
        List<Node> config_array = null;
        if (textAsset != null)
        {
            config_array = ConfigManager.getConfig(textAsset.text);
            ParseConfig(config_array);
        }

        DontDestroyOnLoad(gameObject);
    }

    public static GlobalConfig GetOrCreate()
    {
        GameObject globalConfigObject = GameObject.Find("GlobalConfig");
        if (globalConfigObject == null)
        {
            globalConfigObject = new GameObject("GlobalConfig");
            globalConfigObject.AddComponent<GlobalConfig>();
        }

        return globalConfigObject.GetComponent<GlobalConfig>();
    }

    private void ParseConfig(List<Node> config)
    {
        foreach (Node node in config)
        {
            if (node.type == NodeType.Value)
            {
                mValue[node.name] = node.value;
            }
        }
    }

    public string GetStringValue(string key)
    {
        // A missing key yields null.
        return (string)mValue[key];
    }

    public int GetIntValue(string key)
    {
        // Convert.ToInt32 gives 0 for a missing key and parses string values with the current
        // culture.
        return Convert.ToInt32(mValue[key]);
    }

    public float GetFloatValue(string key)
    {
        // Invariant culture, so 1.5 is read as 1.5 whatever the device locale; a missing key gives
        // 0.
        return (float)Convert.ToDouble(mValue[key], CultureInfo.InvariantCulture);
    }



    ~GlobalConfig()
    {
        Dispose(false);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        // Only the explicit Dispose path releases the request; the finalizer path does nothing,
        // and clearing the field turns repeat calls into no-ops.
        if (disposing && www != null)
        {
            www.Dispose();
            www = null;
        }
    }

}
