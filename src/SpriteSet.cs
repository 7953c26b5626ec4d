/*
 * Builds a global registry of sprite definitions from text configs and creates sprites from it.
 * Init reads a list of sprite sets, loads each set's own config by name, parses its SPRITE and
 * SETTINGS sections into SpriteInfo records, and stores them by name both globally and in their
 * SpriteManagerInfo. The Instanciate methods then look up a name and create the sprite through the
 * set's manager, or through a fresh copy of it when that manager asks for one. In level-editor
 * mode each created sprite is also handed to a SpriteUpdater found in the scene.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
public class SpriteSet
{
    /// <summary>
    /// Stays null outside the level editor or when no object named SpriteUpdater exists, and
    /// LevelEditorAddSprite then does nothing.
    /// </summary>
    private static SpriteUpdater mSpriteUpdater = null;
    public static List<string> mBakedElement = new List<string>();
    /// <summary>
    /// Not reset by Init, so names of copied managers keep counting up across level loads while
    /// mBakedElement is cleared.
    /// </summary>
    static int mBakedElementID = 0;
    static Dictionary<string, SpriteInfo> mSprites = new Dictionary<string, SpriteInfo>();
    static Dictionary<string, SpriteManagerInfo> mSpriteManagers = new Dictionary<string, SpriteManagerInfo>();
    /// <summary>
    /// Uses SpriteManagerInfo.Comparer, so infos that comparer treats as equal are stored only
    /// once.
    /// </summary>
    static HashSet<SpriteManagerInfo> mPreloadInGame = new HashSet<SpriteManagerInfo>(new SpriteManagerInfo.Comparer());

    static void InitLevelEditor()
    {
        GameObject spriteUpdaterObj = GameObject.Find("SpriteUpdater");
        if (spriteUpdaterObj == null)
        {
            return;
        }

        mSpriteUpdater = spriteUpdaterObj.GetComponent<SpriteUpdater>();
    }

    static void LevelEditorAddSprite(Sprite sprite)
    {
        if (mSpriteUpdater == null)
        {
            return;
        }

        mSpriteUpdater.AddSprite(sprite);
    }
    
    public static SpriteManagerInfo GetManagerInfo(string name)
    {
        // Returns null for an unknown name, whereas GetSpriteInfo throws KeyNotFoundException.
        if (!mSpriteManagers.ContainsKey(name))
        {
            return null;
        }

        return mSpriteManagers[name];
    }

    static bool mInitialized = false;

    public static IEnumerable<string> SpriteNames
    {
        // Live view of the dictionary; enumerating it while Init adds sets throws
        // InvalidOperationException.
        get { return mSprites.Keys; }
    }

    public static IEnumerable<SpriteInfo> SpriteInfos
    {
        get { return mSprites.Values; }
    }

    public static void OnLevelWasLoaded(int level)
    {
        // Only clears the flag; the next Init clears mBakedElement and rereads the list, but sets
        // already registered are skipped and keep their sprites.
        mInitialized = false;
    }

    public static void Init()
    {
        if (mInitialized)
        {
            return;
        }

        mInitialized = true;

        mBakedElement.Clear();
        if (ConfigSwitcher.LevelDesign.IsLevelEditor)
        {
            InitLevelEditor();
        }

        TextAsset configText = AssetLoader.Load<TextAsset>("Configs/SpriteSets/SpriteSetList");
        if (configText == null)
        {
            return;
        }

        AddSpriteSheetList(configText.text);
    }

    static void AddSpriteSheetList(string configData)
    {
        // Each Section_end closes one set description: every other node, section headers included,
        // is stored as a name/value pair, and entries after the last Section_end are dropped.
        List<Node> config_array = ConfigManager.getConfig(configData);
        Dictionary<string, string> settings = new Dictionary<string, string>();
        foreach (Node node in config_array)
        {
            if (node.type == NodeType.Section_end)
            {
                AddSpriteSet(settings);
                settings.Clear();
            }
            else
            {
                settings[node.name] = node.value;
            }
        }
    }

    static void AddSpriteSet(IDictionary<string, string> settings)
    {
        SpriteManagerInfo managerInfo = new SpriteManagerInfo(settings);
        // The first set with a given name wins; later duplicates in the list or on reload are
        // ignored.
        if (mSpriteManagers.ContainsKey(managerInfo.name))
        {
            return;
        }

        AddSpriteSet(managerInfo);
    }

    static void AddSpriteSet(SpriteManagerInfo managerInfo)
    {
        // The set's name is also the asset path of its config; a missing asset yields a set with
        // no sprites.
        TextAsset managerConfigAsset = AssetLoader.Load<TextAsset>(managerInfo.name);
        List<Node> config_array = new List<Node>();
        if (managerConfigAsset != null)
        {
            config_array = ConfigManager.getConfig(managerConfigAsset.text);
        }

        List<SpriteInfo> spriteInfos = new List<SpriteInfo>();
        int nodeIndex = 0;
        while (nodeIndex < config_array.Count)
        {
            Node node = config_array[nodeIndex++];
            // CreateSpriteInfo and SetSpriteSetSettings stop on their Section_end without
            // consuming it, so the next pass of this loop reads that end node and ignores it.
            if (node.type == NodeType.Section && node.name == "SPRITE")
            {
                spriteInfos.Add(CreateSpriteInfo(ref nodeIndex, config_array, managerInfo));
            }
            else if (node.type == NodeType.Section && node.name == "SETTINGS")
            {
                SetSpriteSetSettings(ref nodeIndex, config_array, managerInfo);
            }
        }

        foreach (SpriteInfo spriteInfo in spriteInfos)
        {
            // Sprite names are global across sets: a later sprite with the same name replaces the
            // earlier entry in mSprites, though both stay in their own managers.
            AddSpriteInfo(spriteInfo);
            managerInfo.Add(spriteInfo);
        }

        mSpriteManagers[managerInfo.name] = managerInfo;
    }

    static void SetSpriteSetSettings(ref int nodeIndex, List<Node> config_array, SpriteManagerInfo managerInfo)
    {
        // Each section must be closed by a Section_end node, since the loop indexes the list with
        // no end check.
        while (config_array[nodeIndex].type != NodeType.Section_end)
        {
            Node node = config_array[nodeIndex++];
            switch (node.name)
            {
                case "SCALE":
                    // Any key other than SCALE is ignored; a non-integer value makes int.Parse
                    // throw.
                    managerInfo.Scale = int.Parse(node.value, CultureInfo.InvariantCulture);
                    break;
                default:
                    break;
            }
        }
    }

    static SpriteInfo CreateSpriteInfo(ref int nodeIndex, List<Node> config_array, SpriteManagerInfo managerInfo)
    {
        Dictionary<string, string> settings = new Dictionary<string, string>();
        List<AnimationInfo> animInfos = new List<AnimationInfo>();
        while (config_array[nodeIndex].type != NodeType.Section_end)
        {
            Node node = config_array[nodeIndex++];
            // A nested section is an animation; node types other than Section and Value are
            // skipped.
            if (node.type == NodeType.Section)
            {
                animInfos.Add(CreateAnimationInfo(ref nodeIndex, config_array));
            }
            else if (node.type == NodeType.Value)
            {
                settings[node.name] = node.value;
            }
        }

        return new SpriteInfo(settings, animInfos, managerInfo);
    }

    private static void AddSpriteInfo(SpriteInfo spriteInfo)
    {
        mSprites[spriteInfo.name] = spriteInfo;
    }

    public static SpriteInfo GetSpriteInfo(string name)
    {
        // Throws KeyNotFoundException for an unknown name and does not call Init first.
        return mSprites[name];
    }

    static AnimationInfo CreateAnimationInfo(ref int nodeIndex, List<Node> config_array)
    {
        Dictionary<string, string> settings = new Dictionary<string, string>();
        List<Spriteoid> sprites = new List<Spriteoid>();
        while (config_array[nodeIndex].type != NodeType.Section_end)
        {
            Node node = config_array[nodeIndex++];
            if (node.type == NodeType.Section)
            {
                sprites.Add(CreateSpriteoidInfo(ref nodeIndex, config_array));
            }
            else if (node.type == NodeType.Value)
            {
                settings[node.name] = node.value;
            }
        }
        
        // Unlike the sprite level, nested readers step past their own Section_end so the parent
        // loop continues with its next entry.
        ++nodeIndex;
        return new AnimationInfo(settings, sprites);
    }

    static Spriteoid CreateSpriteoidInfo(ref int nodeIndex, List<Node> config_array)
    {
        Dictionary<string, string> settings = new Dictionary<string, string>();
        while (config_array[nodeIndex].type != NodeType.Section_end)
        {
            Node node = config_array[nodeIndex++];
            // Every node up to the end is stored by name regardless of its type; a repeated name
            // keeps the last value.
            settings[node.name] = node.value;
        }

        ++nodeIndex;
        return new Spriteoid(settings);
    }

    public static Sprite InstanciateSprite(string spriteName)
    {
        // Lazy init lets callers create sprites without calling Init first; after a level load
        // this reruns it.
        if (!mInitialized)
        {
            Init();
        }

        if (!mSprites.ContainsKey(spriteName))
        {
            Debug.Log("(Error) Sprite Not Found : " + spriteName);
            return null;
        }

        return InstantiateSprite(mSprites[spriteName]);
    }

    static Sprite InstantiateSprite(SpriteInfo spriteInfo)
    {
        SpriteManagerInfo managerInfo = spriteInfo.ManagerInfo;
        SpriteManager manager = managerInfo.ManagerInstance;
        if (manager.DuplicateOnCreateSprite())
        {
            // The copy lives on its own GameObject named Baked_ plus a counter, and that name is
            // recorded in mBakedElement.
            manager = CreateNoBatchingManager(manager);
        }

        Sprite sprite = manager.InstantiateSprite(spriteInfo);
        if (ConfigSwitcher.LevelDesign.IsLevelEditor)
        {
            LevelEditorAddSprite(sprite);
        }

        return sprite;
    }

    static SpriteManager CreateNoBatchingManager(SpriteManager manager)
    {
        GameObject go = new GameObject();
        go.name = "Baked_" + (mBakedElementID++);
        mBakedElement.Add(go.name);
        SpriteManager newManager = go.AddComponent<SpriteManager>();
        // The copy shares the original's Infos object and material, and takes its render queue.
        newManager.Infos = manager.Infos;
        newManager.SetRenderQueue(manager.Infos.renderQueue);
        newManager.Init(manager.material, 1, true, false);

        return newManager;
    }

    public static void UpdateFilterMode()
    {
        foreach (SpriteManagerInfo info in mSpriteManagers.Values)
        {
            info.UpdateFilterMode();
        }
    }

    public static Sprite InstanciateAnimatedSprite(string spriteName)
    {
        if (!mInitialized)
        {
            Init();
        }

        if (!mSprites.ContainsKey(spriteName))
        {
            Debug.Log("(Error) Sprite Not Found : " + spriteName);
            return null;
        }

        return InstantiateAnimatedSprite(mSprites[spriteName]);
    }

    static Sprite InstantiateAnimatedSprite(SpriteInfo spriteInfo)
    {
        // Animations come from the sprite's own Infos, and one UVAnimation is added for each
        // AnimationInfo.
        Sprite sprite = InstantiateSprite(spriteInfo);
        
        foreach (AnimationInfo animInfo in sprite.Infos.Animations.Values)
        {
            UVAnimation anim = new UVAnimation(sprite, animInfo);
            sprite.AddAnimation(anim);
        }

        return sprite;
    }

    public static void AddPreloadInGame(SpriteManagerInfo smi)
    {
        mPreloadInGame.Add(smi);
    }

    public static void DoPreloadInGame()
    {
        // Only runs when PlatformConfig.KeepUnusedTextures is set; it reads ManagerInstance for
        // each set registered through AddPreloadInGame.
        if (!PlatformConfig.KeepUnusedTextures)
        {
            return;
        }
        
        SpriteManager sageManager;
        foreach (SpriteManagerInfo smi in mPreloadInGame)
        {
            sageManager = smi.ManagerInstance;
        }
    }
}
