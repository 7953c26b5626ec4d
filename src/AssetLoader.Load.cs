using UnityEngine;
using System;

public partial class AssetLoader
{
    /// <summary>
    /// Load an asset by its Resources path, e.g. "Configs/Buildings". A loaded asset bundle that
    /// lists the asset's name is asked first. Returns null when the asset exists nowhere.
    /// </summary>
    public static T Load<T>(string path) where T : UnityEngine.Object
    {
        UnityEngine.Object asset;

        // The cache is keyed by path alone, so a path asked for with two types gives back the
        // object cached first.
        if (CacheEnabled && mResourceCache.TryGetValue(path, out asset))
        {
            return asset as T;
        }

        asset = LoadFromAssetBundles(path, typeof(T));
        if (asset == null)
        {
            asset = Resources.Load(path, typeof(T));
        }

        // Missing assets are not cached, so a later call tries again.
        if (CacheEnabled && asset != null)
        {
            mResourceCache[path] = asset;
        }

        return asset as T;
    }

    /// <summary>
    /// Load an asset straight from Resources, neither reading nor filling the cache.
    /// </summary>
    public static T LoadUncached<T>(string path) where T : UnityEngine.Object
    {
        return Resources.Load(path, typeof(T)) as T;
    }

    /// <summary>
    /// Bundles list their assets by name only, so the folders of the path are ignored here.
    /// </summary>
    private static UnityEngine.Object LoadFromAssetBundles(string path, Type type)
    {
        string assetName = path.Substring(path.LastIndexOf('/') + 1);

        foreach (AssetBundleNode node in mAssetBundleLoaderList)
        {
            // assetList stays null until FillTables has run after the bundle finished loading.
            if (node.assetList == null || !node.assetList.Contains(assetName))
            {
                continue;
            }

            foreach (UnityEngine.Object o in node.loader.Bundle.LoadAll())
            {
                if (o.name == assetName && type.IsInstanceOfType(o))
                {
                    return o;
                }
            }
        }

        return null;
    }
}
