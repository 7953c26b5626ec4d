/*
 * Fits the camera's viewport to the window state. Awake records the desktop resolution, Start
 * applies a full-screen or windowed layout, and Update applies it again whenever full-screen mode
 * or the window size changes. The three full-screen layouts place a fixed 1024x768 area, either
 * centred or scaled to the largest 4:3 fit; windowed mode uses the whole screen. Nothing is
 * applied in the editor.
 */
using UnityEngine;

public class CameraDisplayMapper : MonoBehaviour {
    /// <summary>
    /// Because this is static, it holds the resolution seen by the most recent Awake of any
    /// instance.
    /// </summary>
    private static Resolution defaultRes;
    private bool lastFullscreen;
    private int lastWidth;
    private int lastHeight;

    void Awake()
	{
		defaultRes = Screen.currentResolution;
	}
	
	// Use this for initialization
	void Start () {
        if (ConfigSwitcher.IsUnityEditor) return;
        // This is seeded from the saved setting rather than Screen.fullScreen, so if the two
        // differ, Update applies the layout again on the first frame.
        lastFullscreen = SaveGameGlobals.Instance.Fullscreen;
        lastWidth = Screen.width;
        lastHeight = Screen.height;
		
        ConfigSwitcher.FullScreenStrategyType type = Screen.fullScreen?
            ConfigSwitcher.FullScreenStrategyType.ChangeResolution: ConfigSwitcher.FullScreenStrategyType.Windowed;
        SetFullscreenStrategy(type);
	}

    public void SetFullscreenStrategy(ConfigSwitcher.FullScreenStrategyType strategy)
    {
        switch (strategy)
        {
            case ConfigSwitcher.FullScreenStrategyType.Windowed: SetWindowed(); break;
            case ConfigSwitcher.FullScreenStrategyType.FullScreenCenter: SetFullScreenCenter(); break;
            case ConfigSwitcher.FullScreenStrategyType.ChangeResolution: SetChangeResolution(); break;
            case ConfigSwitcher.FullScreenStrategyType.Stretch: SetStretch(); break;
        }
    }

    private void SetWindowed()
    {
        camera.rect = new Rect(0, 0, 1, 1);
    }

    private void SetFullScreenCenter()
    {
        Resolution res = defaultRes;
        int width = 1024;
        int height = 768;
        // On a 1920x1080 desktop the area starts at (448, 156); a screen smaller than 1024x768
        // gives negative offsets.
        camera.pixelRect = new Rect((res.width - width) / 2, (res.height - height) / 2, width, height);
    }

    private void SetChangeResolution()
    {
        // Unlike the centred layout, this reads the resolution in use now, so it follows a mode
        // change.
        Resolution res = Screen.currentResolution;
        int width = 1024;
        int height = 768;
        camera.pixelRect = new Rect((res.width - width) / 2, (res.height - height) / 2, width, height);
    }

    private void SetStretch()
    {
        Resolution res = defaultRes;
        int width = 1024;
        int height = 768;
        float resolutionRatio = res.width / (float)res.height;
        float resizeRatio = width / (float)height;
        float resolutionCorrection = resolutionRatio / resizeRatio;
        // A screen wider than 4:3 fills the height: at 1920x1080, 1080*1.333 gives 1440x1080 at
        // x=240. A narrower screen fills the width instead.
        if (resolutionCorrection > 1)
        {
            width = (int)(res.height * resizeRatio);
            height = res.height;
        }
        else
        {
            height = (int)(res.width / resizeRatio);
            width = res.width;
        }
        camera.pixelRect = new Rect((res.width - width) / 2, (res.height - height) / 2, width, height);
    }
	
	// Update is called once per frame
	void Update () {
        if (lastFullscreen != Screen.fullScreen
            || lastWidth != Screen.width
            || lastHeight != Screen.height)
        {
            lastFullscreen = Screen.fullScreen;
            lastWidth = Screen.width;
            lastHeight = Screen.height;
            // The stored values are updated even in the editor, so the check stays quiet until the
            // next change.
            if (ConfigSwitcher.IsUnityEditor) return;
            ConfigSwitcher.FullScreenStrategyType type = Screen.fullScreen ? 
                ConfigSwitcher.FullScreenStrategyType.ChangeResolution : ConfigSwitcher.FullScreenStrategyType.Windowed;
            SetFullscreenStrategy(type);
        }
	}
}
