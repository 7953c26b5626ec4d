/*
 * Keeps a static table of DLC content keyed by product identifier, filled from a save-game cache
 * and from a downloaded config file. Start loads the cache, and when the network is up it
 * downloads the config. A coroutine then parses the config's sections into DLCContent entries,
 * writes the whole table back to SaveGameGlobals and raises onDLCConfigUpdated. Saved entries sit
 * in numbered slots, with DLCAmount as their count.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;

public class DLCConfig : MonoBehaviour, IDisposable {
	public delegate void OnDLCConfigUpdated();
	public static event OnDLCConfigUpdated onDLCConfigUpdated;
	
	public static Dictionary<string, DLCContent> DLCHash = new Dictionary<string, DLCContent>();
	
	private WWW www;
	public readonly string DEV_LOADING_PATH = "https://dev.pyramid-content.example/pyramid/";

	/// <summary>
	/// Relies on Start assigning www before this coroutine runs.
	/// </summary>
	public IEnumerator getConfig() {
		
		//wait until loaded
		yield return www;
		
		//load is complete: get hash
		String configstring = www.text;
		Debug.Log("ConfigLoaded");
		List<Node> config_array = new List<Node>();
		config_array = ConfigManager.getConfig(configstring);
		ParseConfig(config_array);
		SaveDLCContents();
		if(onDLCConfigUpdated != null)
			onDLCConfigUpdated();
	}

	// Use this for initialization
	void Start () {
		// Cached entries load first, so downloaded sections with the same product identifier then
		// replace them.
		if(NetworkUtils.isNetworkAvailable()) {
			LoadDLCContents();
			//Download PyramidDLC config
            string url = DEV_LOADING_PATH + "DLC.txt";
			www = new WWW(url);
			StartCoroutine(getConfig());
		}
		else if(SaveGameGlobals.Instance.DLCAmount != -1) {
			LoadDLCContents();
		}
		else {
			//global DLC hasn't been initiated yet and the internet is down. The app cannot function.
		}
		DontDestroyOnLoad(this.gameObject);
	}

    private static void ParseConfig(List<Node> config) {
        Hashtable current = new Hashtable();

        foreach (Node node in config) {
            if (node.type == NodeType.Section_begin) {
                // A fresh table per section keeps keys from one section out of the next.
                current = new Hashtable();
            }
            else if (node.type == NodeType.Section_end) {
				DLCContent DLCParse = DLCContent.Parse(current);
				// Removing first lets a repeated identifier keep the later values instead of
				// making Add throw.
				if(DLCHash.ContainsKey( DLCParse.ProductIdentifier ))
					DLCHash.Remove( DLCParse.ProductIdentifier );
				DLCHash.Add( DLCParse.ProductIdentifier, DLCParse );
            }

            else { // Add node to section
                current[node.name] = node.value;
            }
        }
    }
	
	private static void SaveDLCContents() {
		int index = 0;
		foreach(KeyValuePair<string, DLCContent> kvp in DLCHash) {
			DLCContent content = kvp.Value;
			string serialized = content.ToString();
			SaveGameGlobals.Instance.DLCContentData[index] = serialized;
			SaveGameGlobals.Instance.Save();
			index++;
		}
		// Three entries fill slots 0, 1 and 2 and store 3, which is the bound LoadDLCContents
		// loops to.
		SaveGameGlobals.Instance.DLCAmount = index;
		SaveGameGlobals.Instance.Save();
	}
	
	private static void LoadDLCContents() {
		for(int i = SaveGameGlobals.Instance.DLCAmount, j=0; j < i; j++) {
			DLCContent content = DLCContent.Parse(SaveGameGlobals.Instance.DLCContentData[j]);
			DLCHash.Add(content.ProductIdentifier, content);
		}
	}
	
	~DLCConfig() {
		Dispose(false);
	}
	
	public void Dispose() {
		Dispose(true);
		GC.SuppressFinalize(this);
	}
	
	private void Dispose(bool disposing) {
		if(disposing && (object)www != null) {
			www.Dispose();
			www = null;
		}
	}
}
