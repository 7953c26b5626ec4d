using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// The one-stop object for anything related to the Unity system for storing, loading, and manipulating asset bundles.
/// </summary>

public partial class AssetLoader
{
    /// <summary>
    ///  Simple class for recording whether an asset has been loaded already.
    /// </summary>
    public class AssetBundleNode
    {
        public AssetBundleLoader loader;
        public IList<string> assetList;

        public AssetBundleNode(AssetBundleLoader load, IList<string> list)
        {
            loader = load;
            assetList = list;
        }
    };

    private static List<AssetBundleNode> mAssetBundleLoaderList = new List<AssetBundleNode>();

    private delegate void ForceReadDelegate(UnityEngine.Object obj, string assetpath);

    /// <summary>
    /// Used to force the read of data in an asset that would otherwise by deferred by Unity.
    /// Since the delayed read cannot be triggered from Resources.LoadAll(), we use this
    /// hook to force the read. The read still happens on the main thread this way, but all
    /// similar objects in the bundle will be ready when an object from that bundle gets
    /// instantiated and all necessary data would have already been read.
    /// </summary>
    private static readonly Dictionary<Type, ForceReadDelegate> mObjectTypesToConsider = new Dictionary<Type, ForceReadDelegate> {
			{ typeof(GameObject), ForceReadNone },
			{ typeof(Texture2D), ForceReadNone },
			{ typeof(Texture), ForceReadNone },
			{ typeof(Material), ForceReadNone },
			{ typeof(AudioClip), ForceReadAudioClip },
            { typeof(TextAsset), ForceReadNone },
            { typeof(Font), ForceReadNone },
            { typeof(RenderTexture), ForceReadNone},
        };

    static AssetLoader()
    {
    }

    /// <summary>
    /// Checks to see if all asset bundles are loaded
    /// </summary>
    public static bool IsAssetBundleDoneLoading
    {
        get
        {
            // An empty list reports true, so this is also true before any bundle has been
            // requested.
            foreach (AssetBundleNode node in mAssetBundleLoaderList)
            {
                if (!node.loader.DoneLoading)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Gets the percentage of all the loaded asset bundles
    /// </summary>
    public static float AssetBundlesPercentDoneLoaded
    {
        get
        {
            // Each bundle counts equally no matter its size, since progress values are summed and
            // averaged.
            float totalcnt = mAssetBundleLoaderList.Count;
            float totalprogress = 0f;
            foreach (AssetBundleNode node in mAssetBundleLoaderList)
            {
                totalprogress += node.loader.LoadingProgress;
            }

            // With no bundles registered totalcnt is 0, so the result is NaN rather than 0 or 100.
            // Example: two bundles at 0.5 and 1.0 progress give 1.5 / 2 * 100 = 75.
            var percent = totalprogress / totalcnt * 100;
            Debug.Log(percent + " % Loaded");
            return percent;
        }
    }

    static Dictionary<string, UnityEngine.Object> mResourceCache = new Dictionary<string, UnityEngine.Object>();

    /// <summary>
    /// Get an instance of all the items currently cached.
    /// </summary>
    public static IEnumerable<string> CachedList  { get { return mResourceCache.Keys; } }

    /// <summary>
    /// Caching and pre-loading is the same thing.
    /// </summary>

    public static bool CacheEnabled { get; set; }

    /// <summary>
    /// Pre-cache common data.
    /// </summary>

    public static void PreLoadCommon()
    {
        var file = LoadUncached<TextAsset>("Configs/PreLoad/Common");

        if (file == null)
            return;

        // Splitting on both '\n' and '\r' turns a "\r\n" line ending into an empty entry; PreLoad
        // skips those after trimming.
        var assets = file.text.Split(new[] { '\n', '\r' });

        PreLoad(assets);
    }

    /// <summary>
    /// Load a level-specific pre-cache profile.
    /// </summary>

    public static void PreLoad(int level)
    {
        var file = LoadUncached<TextAsset>("Configs/PreLoad/" + level);

        if (file == null)
            return;

        var assets = file.text.Split(new[] { '\n', '\r' });

        PreLoad(assets);
    }

    /// <summary>
    /// Load and cache every known asset.
    /// </summary>

    public static void PreLoad(IEnumerable<string> assets)
    {
        // Preloading still goes ahead when caching is off; only the warning is emitted.
        if (!CacheEnabled)
            Debug.LogWarning("Trying to preload assets but caching is disabled!");

        foreach (var filename in assets)
        {
            var asset = filename.Trim();

            if (asset.Length == 0)
                continue;

            // ForceRead indexes the type table directly, so an asset whose exact runtime type is
            // not a key there throws KeyNotFoundException, and a null load fails on GetType.
            ForceRead(Load<UnityEngine.Object>(asset), asset);
        }
    }

    /// <summary>
    /// Empty the cache from memory. Only assets with no references will be freed up.
    /// </summary>

    public static void ClearCache()
    {
        // Only the cache's references are dropped here; objects still referenced elsewhere stay in
        // memory.
        mResourceCache.Clear();
    }

    /// <summary>
    /// Load the specified asset bundle.
    /// </summary>
    public static LoadingScreenWaitableObject LoadAssetBundle(string bundleName)
    {
        Debug.Log("Loading Asset bundle : " + bundleName);
        var objName = "AssetBundle." + bundleName;
        // A loader object already in the scene under the same name is reused, so asking twice for
        // one bundle does not register it twice in the list.
        var obj = GameObject.Find(objName);
        if (obj != null)
        {
            return obj.GetComponent<LoadingScreenWaitableObject>();
        }

        obj = Resources.Load("Prefabs/AssetBundleLoader") as GameObject;
        obj = UnityEngine.Object.Instantiate(obj) as GameObject;
        obj.name = objName;

        var node = obj.GetComponent<AssetBundleLoader>();
        // The waitable is added before loading starts so callers get it back while the load is
        // still running.
        var waitable = node.gameObject.GetComponent<LoadingScreenWaitableObject>();
        node.BundleName = bundleName;
        node.LoadAssetBundle();

        // The asset list stays null until FillTables runs after the load completes.
        var n = new AssetBundleNode(node, null);
        mAssetBundleLoaderList.Add(n);
        return waitable;
    }

    public static IList<LoadingScreenWaitableObject> LoadAssetBundle(string[] bundleNames)
    {
        List<LoadingScreenWaitableObject> list = new List<LoadingScreenWaitableObject>();
        foreach (string bundle in bundleNames)
        {
            list.Add(LoadAssetBundle(bundle));
        }

        return list;
    }

    /// <summary>
    /// Remove the specified asset bundle from memory.
    /// </summary>
    public static void UnloadAssetBundle(string bundleName)
    {
        AssetBundleNode foundNode = null;

        // The loop does not stop at a match, so if names repeat the last matching node is the one
        // removed.
        foreach (AssetBundleNode node in mAssetBundleLoaderList)
        {
            AssetBundleLoader loader = node.loader;
            if (loader.BundleName == bundleName)
            {
                foundNode = node;
            }
        }

        if (foundNode != null)
        {
            mAssetBundleLoaderList.Remove(foundNode);
            // Destroying the loader's GameObject also removes its name, so a later LoadAssetBundle
            // with the same name creates a fresh loader.
            UnityEngine.Object.Destroy(foundNode.loader.gameObject);
        }
        else
        {
            Debug.Log("Could not find asset bundle to unload");
        }
    }

    public static void UnloadAssetBundle(string[] bundleNames)
    {
        foreach (string bundle in bundleNames)
        {
            UnloadAssetBundle(bundle);
        }
    }

    /// <summary>
    /// Unload all asset bundles
    /// </summary>
    public static void UnloadAllAssetBundles()
    {
        foreach (AssetBundleNode node in mAssetBundleLoaderList)
        {
            UnityEngine.Object.Destroy(node.loader.gameObject);
        }
        // Destroy is deferred until the end of the frame, so clearing the list after the loop is
        // what stops stale nodes being seen in the meantime.
        mAssetBundleLoaderList.Clear();
    }

    /// <summary>
    /// Fill out the maps of files by type.
    /// </summary>
    public static void FillTables()
    {
        Debug.Log("Filling Map Table");
        foreach (AssetBundleNode n in mAssetBundleLoaderList)
        {
            AssetBundle assetBundle = n.loader.Bundle;
            if (assetBundle == null)
            {
                Debug.LogWarning("Asset bundle " + n.loader.BundleName + " has no data to fill tables from");
                continue;
            }
            // Every bundle must be done loading first; the Bundle of a loader that is still
            // loading is not guaranteed to be usable.
            UnityEngine.Object[] objectList = assetBundle.LoadAll();

            IList<string> list = new List<string>();

            foreach (UnityEngine.Object o in objectList)
            {
                // The type is matched exactly, so subclasses of the listed types are left out of
                // the name list.
                if (!mObjectTypesToConsider.ContainsKey(o.GetType()))
                {
                    continue;
                }

                list.Add(o.name);
                Debug.Log(o.name + " " + o.GetType().ToString());
            }

            n.assetList = list;
        }
    }

    /// <summary>
    /// Only types present in mObjectTypesToConsider may reach this call.
    /// </summary>
    static void ForceRead(UnityEngine.Object asset, string assetpath)
    {
        mObjectTypesToConsider[asset.GetType()](asset, assetpath);
    }

    static void ForceReadNone(UnityEngine.Object asset, string assetpath) { }
    static void ForceReadAudioClip(UnityEngine.Object asset, string assetpath)
    {
        AudioManager.OnAudioClipPreloaded(asset as AudioClip, assetpath);
    }
}
