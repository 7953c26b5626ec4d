/*
 * Keeps a GUITexture overlay and the screen mode in step with the saved fullscreen setting,
 * scaling layouts designed for 1024x768. Start applies the saved flag and picks a strategy. Update
 * watches Screen.fullScreen and, when it flips, saves the new value and reapplies the strategy.
 * Only the first instance whose Start runs calls Screen.SetResolution; the others only toggle or
 * resize their own texture. In the Unity editor or the level editor, the texture is disabled and
 * nothing else runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class FullScreenHandler : MonoBehaviour
{
    public const int PreferredWidth = 1024;
    public const int PreferredHeight = 768;
    private bool lastFullscreen;
    private Rect defaultContourRect;
    /// <summary>
    /// Static and overwritten by every Awake, so it holds the resolution that was current when the
    /// latest instance woke.
    /// </summary>
    private static Resolution defaultRes;
    private bool isDebugMask;

    /// <summary>
    /// Claimed by the first Start to run; SetResolution is called only when this matches the
    /// current instance.
    /// </summary>
    private static FullScreenHandler firstInstance = null;

    /// <summary>
    /// Scales by screen height over 768 and shifts right to center the 1024-wide layout. At
    /// 1920x1080 the scale is 1.40625, the layout spans 1440 pixels, and the x shift is (1920 -
    /// 1440) / 2 = 240.
    /// </summary>
    public static Matrix4x4 GuiMatrix {
        get {
            float gameScaleFactor = Screen.height / (float)PreferredHeight;

            Vector3 scale = new Vector3(gameScaleFactor, gameScaleFactor, 1.0f);
            Vector3 translate = new Vector3((Screen.width - gameScaleFactor * (float)PreferredWidth) / 2, 0, 0);

            return Matrix4x4.TRS(translate, Quaternion.identity, scale);
        }
    }

    public void Awake()
    {
        // The debug mask is recognized by its object name and is destroyed when cheats are off.
        isDebugMask = gameObject.name == "PC_Debug_IPhoneMask";

        if((!ConfigSwitcher.IsCheatEnabled) && isDebugMask)
        {
            Destroy(gameObject);
        }
        defaultRes = Screen.currentResolution;
    }
	public void Start ()
	{
        if (firstInstance == null)
        {
            firstInstance = this;
        }

        if(ConfigSwitcher.IsUnityEditor || (ConfigSwitcher.LevelDesign.IsLevelEditor))
	    {
	        GetComponent<GUITexture>().enabled = false;
            return;
	    }
	    // Stored as the unscaled inset, which SetWindowed and SetStretch scale from each time they
	    // run.
	    defaultContourRect = GetComponent<GUITexture>().pixelInset;

        lastFullscreen = SaveGameGlobals.Instance.Fullscreen;
        Screen.fullScreen = SaveGameGlobals.Instance.Fullscreen;
	    SetFullscreenStrategy(Screen.fullScreen ? ConfigSwitcher.FullScreenStrategyType.FullScreenCenter : ConfigSwitcher.FullScreenStrategyType.Windowed);

	}

    private void SetFullscreenStrategy(ConfigSwitcher.FullScreenStrategyType strategy)
    {
        switch (strategy)
        {
            case ConfigSwitcher.FullScreenStrategyType.Windowed:
                SetWindowed();
                break;
            case ConfigSwitcher.FullScreenStrategyType.FullScreenCenter:
                SetFullScreenCenter();
                break;
            case ConfigSwitcher.FullScreenStrategyType.ChangeResolution:
                SetChangeResolution();
                break;
            case ConfigSwitcher.FullScreenStrategyType.Stretch:
                SetStretch();
                break;
            default:
                break;
        }
    }

    private void SetWindowed()
    {
        if (firstInstance == this)
        {
            Screen.SetResolution(PreferredWidth, PreferredHeight, false);
        }
        // Only the debug mask stays hidden; every other instance shows its texture in windowed
        // mode.
        GetComponent<GUITexture>().enabled = !isDebugMask && (true);

        float gameScaleFactorWidth = Screen.width / (float)PreferredWidth;
        float gameScaleFactorHeight = Screen.height / (float)PreferredHeight;
        // The smaller ratio keeps the inset inside the window. At 1280x768 the factors are 1.25
        // and 1, so 1 is used.
        float gameScaleFactor = Mathf.Min(gameScaleFactorWidth, gameScaleFactorHeight);
        GUITexture gt = (GUITexture)GetComponent<GUITexture>();
        
        Rect pInset = defaultContourRect;
        pInset.width *= gameScaleFactor;
        pInset.height *= gameScaleFactor;
        // Negative half-size offsets center the inset on the texture's position.
        pInset.x = pInset.width / (float)(-2);
        pInset.y = pInset.height / (float)(-2);
        
        gt.pixelInset = pInset;
    }

    private void SetFullScreenCenter()
    {
        if (firstInstance == this)
        {
            Screen.SetResolution(defaultRes.width, defaultRes.height, true);
            GetComponent<GUITexture>().enabled = !isDebugMask && (true);
        }
        else
        {
            // In fullscreen, instances other than the first hide their texture.
            GetComponent<GUITexture>().enabled = false;
        }
    }
    
    private void SetChangeResolution()
    {
        Resolution res = CalculateBestResolution();
        if (firstInstance == this)
        {
            Screen.SetResolution(res.width, res.height, true);
            GetComponent<GUITexture>().enabled = !isDebugMask && (true);
        }
        else
        {
            GetComponent<GUITexture>().enabled = false;
        }
    }
    
    private void SetStretch()
    {
        if(firstInstance == this)
        {
            Screen.SetResolution(defaultRes.width, defaultRes.height, true);
            GetComponent<GUITexture>().enabled = !isDebugMask && (true);
        }
        else
        {
            GetComponent<GUITexture>().enabled = false;
        }
        
        // Unlike SetWindowed, the scale comes from the recorded default resolution instead of the
        // current screen size.
        float gameScaleFactorWidth = defaultRes.width / (float)PreferredWidth;
        float gameScaleFactorHeight = defaultRes.height / (float)PreferredHeight;
        float gameScaleFactor = Mathf.Min(gameScaleFactorWidth, gameScaleFactorHeight);
        GUITexture gt = (GUITexture)GetComponent<GUITexture>();
        
        Rect pInset = defaultContourRect;
        pInset.width *= gameScaleFactor;
        pInset.height *= gameScaleFactor;
        pInset.x = pInset.width / (float)(-2);
        pInset.y = pInset.height / (float)(-2);
        
        gt.pixelInset = pInset;
    }

    static private Resolution CalculateBestResolution()
    {
        // Resolutions narrower than 1024 or shorter than 768 are skipped. The rest are split by
        // whether their aspect ratio exactly equals the default's; any other ratio, however far
        // off, goes into closeRatio.
        float defaultRatio = (float)defaultRes.width / (float)defaultRes.height;
        Resolution[] availableResolutions = Screen.resolutions;
        
        List<Resolution> sameRatio = new List<Resolution>();
        List<Resolution> closeRatio = new List<Resolution>();
        
        foreach(Resolution res in availableResolutions)
        {
            if(res.width < PreferredWidth)
                continue;
            if(res.height < PreferredHeight)
                continue;
            
            float testRatio = (float)res.width / (float)res.height;
            if(testRatio == defaultRatio)
            {
                sameRatio.Add(res);
            }
            else
            {
                closeRatio.Add(res);
            }
        }
        
        // Exact-ratio matches win. With no candidates in either list, the current resolution is
        // returned.
        if (sameRatio.Count > 0)
        {
            return BestResolutionIn(sameRatio);
        }
        if (closeRatio.Count > 0)
        {
            return BestResolutionIn(closeRatio);
        }

        return Screen.currentResolution;
    }
    
    static private Resolution BestResolutionIn(List<Resolution> resolutions)
    {
        // Starts from the first entry and replaces it whenever a later one is no larger in both
        // width and height. For 1920x1080, 1280x720 and 1600x900 the result is 1280x720, because
        // 1600x900 is not below 1280x720 in both dimensions.
        Resolution res = resolutions[0];
        
        foreach(Resolution resi in resolutions)
        {
            if(resi.height <= res.height && resi.width <= res.width)
            {
                res = resi;
            }
        }
        
        return res;
    }

	void Update()
	{
        // Matches Start's early return, so defaultContourRect and lastFullscreen are never used in
        // the editors.
        if (ConfigSwitcher.IsUnityEditor || ConfigSwitcher.LevelDesign.IsLevelEditor)
	    {
	        return;
        }
        // A change to Screen.fullScreen from any source is saved, then the matching strategy is
        // reapplied and sprite filter modes are refreshed.
        if(lastFullscreen != Screen.fullScreen)
        {
            lastFullscreen = Screen.fullScreen;
            SaveGameGlobals.Instance.Fullscreen = lastFullscreen;
            SaveGameGlobals.Instance.Save();
            ConfigSwitcher.FullScreenStrategyType newFullscreenStrategy = Screen.fullScreen ? ConfigSwitcher.FullScreenStrategyType.FullScreenCenter : ConfigSwitcher.FullScreenStrategyType.Windowed;
            SetFullscreenStrategy(newFullscreenStrategy);
            SpriteSet.UpdateFilterMode();
        }
	}
}
