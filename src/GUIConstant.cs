/*
 * Shared read-only GUI settings held as static fields so any script can read them without an
 * instance: colours, depth values, screen sizes, popup and pause-button layout, and fade
 * durations.
 */
using UnityEngine;

public class GUIConstant
{
    /// <summary>
    /// Unity Color channels run from 0 to 1, so each value here is a fraction of full intensity,
    /// and alpha is left at its default of 1.
    /// </summary>
    static public readonly Color BLACK = new Color(0.0f, 0.0f, 0.0f);
    static public readonly Color RED_CONTINUE = new Color(0.443137255f, 0.0f, 0.0f);
    static public readonly Color RED = new Color(0.7764706f, 0.047058824f, 0.03529412f);
	static public readonly Color GOLD = new Color(0.96862745f, 0.81960785f, 0.33333334f);
    static public readonly Color GOLDER = new Color(1.0f, 0.8392157f, 0.2627451f);
    static public readonly Color BROWN = new Color(0.427450980f, 0.2f, 0.007843138f);
    static public readonly Color RED_WORLDMAP = new Color(0.396078431f, 0.023529412f, 0.007843138f);
    static public readonly Color RED_GOLD_TIME = new Color(0.490196078f, 0.019607844f, 0.0f);
    static public readonly Color MY_CITY_ROCK_TEXT = new Color(0.388235294f, 0.254901980f, 0.172549021f);

    /// <summary>
    /// GUI_SPRITE_Z is used by both feedback classes, in SetZ calls and, in
    /// SpecialBuildingFeedback, as the z of tween targets.
    /// </summary>
    public const int GUI_TEXT_Z = -630;
    public const int GUI_SPRITE_Z = -620;
    public const int GUI_BUTTON_Z = -650;

    /// <summary>
    /// The offsets equal half the difference between the two screen sizes below: (1024 - 960) / 2 =
    /// 32 and (768 - 640) / 2 = 64.
    /// </summary>
    public const int IPOD_OFFSET_X = 32;
    public const int IPOD_OFFSET_Y = 64;
    public const int IPAD_SCREEN_WIDTH = 1024;
    public const int IPAD_SCREEN_HEIGHT = 768;
    public const int IPOD_SCREEN_WIDTH = 960;
    public const int IPOD_SCREEN_HEIDHT = 640;

    public const int JOY_INDICATOR_UNLOCKED_LEVEL = 13;
    public const int POPUP_WIDTH = 288;
    public const int POPUP_BUTTON_OFFSET = -122;

    public const float SPRUCE_CROSSFADE_TIME = 0.5f;
    public const float TRADER_FADE_TIME = 0.5f;

    public const int PAUSE_BUTTON_SPACING = 100;
    public const int PAUSE_BUTTON_WIDTH = 250;
    public const int PAUSE_BUTTON_HEIGHT = 57;
}
