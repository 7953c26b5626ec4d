/*
 * Describes one sprite manager read from string settings and collects the SpriteInfos it draws. It
 * creates the SpriteManager itself on the first read of ManagerInstance. That creation copies the
 * configured material, initialises the manager, applies filtering and eclipse registration, then
 * scales and converts every sprite collected so far. The Spriteoids read Scale during that step,
 * so Scale (which starts at 1) must be set before the first access for it to take effect there.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class SpriteManagerInfo
{
    private IDictionary<string, SpriteInfo> spriteInfos = new Dictionary<string, SpriteInfo>();

    public SpriteManagerInfo(IDictionary<string, string> settings)
    {
        manager = null;
        Scale = 1;
        name = settings["NAME"];
        materialName = settings["MATERIAL"];
        renderQueue = int.Parse(settings["RENDER_QUEUE"], CultureInfo.InvariantCulture);
        blockSize = int.Parse(settings["BLOCKSIZE"], CultureInfo.InvariantCulture);
        // These flags are stored as integers, and any nonzero value means true.
        NoBatching = 0 != int.Parse(settings["NO_BATCHING"], CultureInfo.InvariantCulture);
        UseDrawLayerAsZOrder = 0 != int.Parse(settings["USE_DRAWLAYER_AS_ZORDER"], CultureInfo.InvariantCulture);
        AffectedByEclipse = 0 != int.Parse(settings["AFFECTED_BY_ECLIPSE"], CultureInfo.InvariantCulture);

        // Only the exact text BILINEAR selects bilinear filtering; anything else, including lower
        // case, gives point filtering.
        if (settings["WINDOWED_FILTERING"] == "BILINEAR")
        {
            WindowedFiltering = FilterMode.Bilinear;
        }
        else
        {
            WindowedFiltering = FilterMode.Point;
        }

        if (settings["FULLSCREEN_FILTERING"] == "BILINEAR")
        {
            FullScreenFiltering = FilterMode.Bilinear;
        }
        else
        {
            FullScreenFiltering = FilterMode.Point;
        }

        if (settings.ContainsKey("PRELOAD_IN_GAME"))
        {
            // The key is optional; when it is nonzero, the info registers itself with SpriteSet
            // from inside the constructor.
            bool preload = 0 != int.Parse(settings["PRELOAD_IN_GAME"], CultureInfo.InvariantCulture);
            if (preload)
            {
                SpriteSet.AddPreloadInGame(this);
            }
        }
    }

    private SpriteManagerInfo() {}

    public int Scale { get; set; }
    public string name { get; private set; }
    public string materialName { get; private set; }
    public int renderQueue { get; private set; }
    public int blockSize { get; private set; }
    public bool NoBatching { get; private set; }
    public bool UseDrawLayerAsZOrder { get; private set; }
    public bool AffectedByEclipse { get; private set; }
    public FilterMode WindowedFiltering { get; private set; }
    public FilterMode FullScreenFiltering { get; private set; }

    public SpriteManager manager { get; set; }
    public IEnumerable<SpriteInfo> SpriteInfos { get { return this.spriteInfos.Values; } }

    public void Add(SpriteInfo spriteInfo)
    {
        // Keyed by sprite name, so adding a second sprite with the same name replaces the first.
        spriteInfos[spriteInfo.name] = spriteInfo;
    }

    public SpriteManager ManagerInstance
    {
        get
        {
            if (manager != null) return manager;

            GameObject go = new GameObject();
            go.name = name;
            manager = go.AddComponent<SpriteManager>();
            // Infos must be set before the AdjustForManager loop, which reads manager.Infos.Scale
            // for each frame.
            manager.Infos = this;
            Material material = CreateMaterial();

            // A render queue of -1 skips SetRenderQueue; any other value is applied before Init.
            if (renderQueue != -1)
            {
                manager.SetRenderQueue(renderQueue);
            }

            manager.Init(material, blockSize, true, NoBatching);
            UpdateFilterMode();

            if (AffectedByEclipse)
            {
                EclipseHandler.Instance().RegisterMaterial(material);
            }

            // Only sprites added before this first access are adjusted; later reads return the
            // cached manager without adjusting anything.
            foreach (SpriteInfo spriteInfo in spriteInfos.Values)
            {
                spriteInfo.AdjustForManager(manager);
            }
            return manager;
        }
    }

    public void UpdateFilterMode()
    {
        if (manager == null)
            return;

        manager.UpdateFilterMode();
    }

    public Material CreateMaterial()
    {
        // Instantiate makes a separate material, so changes to it leave the loaded asset
        // untouched.
        Material material = UnityEngine.Object.Instantiate(AssetLoader.Load<Material>(materialName)) as Material;
        return material;
    }

    public static SpriteManagerInfo __CreateDummy(string name)
    {
        // Only the name is set: Scale is 0, every other setting is at its default, and no manager
        // exists.
        SpriteManagerInfo spriteInfo = new SpriteManagerInfo();
        spriteInfo.name = name;
        return spriteInfo;
    }

    public class Comparer : IEqualityComparer<SpriteManagerInfo>
    {
        public bool Equals(SpriteManagerInfo smi1, SpriteManagerInfo smi2)
        {
            // Two infos count as equal when their names match, whatever their other settings are.
            return smi1.name == smi2.name;
        }

        public int GetHashCode(SpriteManagerInfo smi)
        {
            return smi.name.GetHashCode();
        }
    }
}
