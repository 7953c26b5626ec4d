/*
 * Holds sprite definitions parsed from string settings: a SpriteInfo owns named AnimationInfos,
 * and each of those is a list of Spriteoid frames. A Spriteoid parses its pixel rectangle, offset,
 * logical size, timing and flip from its settings. Once a SpriteManager exists, AdjustForManager
 * walks down from sprite to animation to frame. At each frame it scales the logical size and
 * offset by the manager's Scale and converts the pixel position and size to UV space.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class SpriteInfo
{
    public SpriteInfo(IDictionary<string, string> settings, IEnumerable<AnimationInfo> animInfos, SpriteManagerInfo mgrInf)
    {
        // Animations are keyed by name, so a later animation with the same name replaces an
        // earlier one.
        Animations = new Dictionary<string, AnimationInfo>();
        foreach (AnimationInfo animInfo in animInfos)
        {
            Animations[animInfo.Name] = animInfo;
        }
        ManagerInfo = mgrInf;

        name = settings["NAME"];
        UseZManager = bool.Parse(settings["USEZMANAGER"]);
        // DEFAULTANIMATION must name one of the supplied animations or KeyNotFoundException is
        // thrown; USEZMANAGER must be text that bool.Parse accepts, such as true or False.
        DefaultAnim = Animations[settings["DEFAULTANIMATION"]];
    }

    public string name { get; private set; }
    public bool UseZManager { get; private set; }
    public AnimationInfo DefaultAnim { get; private set; }
    public IDictionary<string, AnimationInfo> Animations { get; private set; }
    public SpriteManagerInfo ManagerInfo { get; private set; }

    public void AdjustForManager(SpriteManager manager)
    {
        foreach (AnimationInfo anim in Animations.Values)
        {
            anim.AdjustForManager(manager, name);
        }
    }

    public void __SetManagerInfo(SpriteManagerInfo info)
    {
        ManagerInfo = info;
    }
}

public class AnimationInfo
{
    public AnimationInfo(IDictionary<string, string> settings, IList<Spriteoid> spriteoids)
    {
        Spriteoids = spriteoids;
        Name = settings["NAME"];
    }

    public string Name { get; private set; }
    public IList<Spriteoid> Spriteoids { get; private set; }

    public void AdjustForManager(SpriteManager manager, string spriteName)
    {
        foreach (Spriteoid spriteoid in Spriteoids)
        {
            // The sprite/animation path is passed down only for the warning message in
            // Spriteoid.AdjustForManager.
            spriteoid.AdjustForManager(manager, spriteName + "/" + Name);
        }
    }
}

public class Spriteoid
{
    public Vector2 spriteSize;
    public Vector2 pixelUV;
    public Vector2 logicalSize;
    public Vector2 corner;
    public Vector2 offset;
    public Vector2 size;

    private Spriteoid()
    {
    }

    public Spriteoid(IDictionary<string, string> settings)
    {
        index = int.Parse(settings["INDEX"], CultureInfo.InvariantCulture);
        int x = int.Parse(settings["X"], CultureInfo.InvariantCulture);
        int y = int.Parse(settings["Y"], CultureInfo.InvariantCulture);
        int width = int.Parse(settings["W"], CultureInfo.InvariantCulture);
        int height = int.Parse(settings["H"], CultureInfo.InvariantCulture);
        int offsetX = int.Parse(settings["OFFSETX"], CultureInfo.InvariantCulture);
        int offsetY = int.Parse(settings["OFFSETY"], CultureInfo.InvariantCulture);
        pixelUV = new Vector2(x, y);
        offset = new Vector2(offsetX, offsetY);
        spriteSize = new Vector2(width, height);
        // The logical size equals the pixel size unless LOGICALW is present, and in that case
        // LOGICALH is required too.
        logicalSize = spriteSize;
        flip = bool.Parse(settings["FLIP"]);
        duration = int.Parse(settings["DURATION"], CultureInfo.InvariantCulture);

        if (settings.ContainsKey("LOGICALW"))
        {
            int logicalW = int.Parse(settings["LOGICALW"], CultureInfo.InvariantCulture);
            int logicalH = int.Parse(settings["LOGICALH"], CultureInfo.InvariantCulture);

            logicalSize = new Vector2(logicalW, logicalH);
        }

        // A logical size of zero on both axes becomes (1,1) before it is used as the divisor for
        // logicalToSize.
        if (logicalSize.sqrMagnitude == 0)
        {
            logicalSize = Vector2.one;
        }

        OriginalLogicalSize = UnscaledOriginalLogicalSize = logicalSize;

        // PAUSE, MINPAUSEDELAY and MAXPAUSEDELAY are read together; without PAUSE all three stay
        // 0.
        if (settings.ContainsKey("PAUSE"))
        {
            pause = int.Parse(settings["PAUSE"], CultureInfo.InvariantCulture);
            MinPauseDelay = int.Parse(settings["MINPAUSEDELAY"], CultureInfo.InvariantCulture);
            MaxPauseDelay = int.Parse(settings["MAXPAUSEDELAY"], CultureInfo.InvariantCulture);
        }
        // Gives pixels per logical unit: W 64 with LOGICALW 32 gives 2 on x.
        logicalToSize = new Vector2(spriteSize.x / logicalSize.x, spriteSize.y / logicalSize.y);
    }

    public int index { get; private set; }
    public Vector2 logicalToSize { get; private set; }
    public int duration { get; private set; }
    public bool flip { get; private set; }
    public int pause { get; private set; }
    public int MinPauseDelay { get; private set; }
    public int MaxPauseDelay { get; private set; }
    public Vector2 OriginalSize { get; private set; }
    public Vector2 OriginalLogicalSize { get; private set; }
    private Vector2 UnscaledOriginalLogicalSize { get; set; }

    public Spriteoid Clone()
    {
        // UnscaledOriginalLogicalSize is copied so AdjustForManager scales the clone from the
        // same base.
        Spriteoid clone = new Spriteoid();
        clone.index = index;
        clone.spriteSize = spriteSize;
        clone.pixelUV = pixelUV;
        clone.logicalSize = logicalSize;
        clone.logicalToSize = logicalToSize;
        clone.corner = corner;
        clone.offset = offset;
        clone.size = size;
        clone.duration = duration;
        clone.flip = flip;
        clone.pause = pause;
        clone.MinPauseDelay = MinPauseDelay;
        clone.MaxPauseDelay = MaxPauseDelay;
        clone.OriginalSize = OriginalSize;
        clone.OriginalLogicalSize = OriginalLogicalSize;
        clone.UnscaledOriginalLogicalSize = UnscaledOriginalLogicalSize;
        return clone;
    }

    public void AdjustForManager(SpriteManager manager, string name)
    {
        // Scaling always starts from the unscaled size, and the ratio is taken against the current
        // size, so a repeat call with the same Scale leaves logicalSize unchanged. With 32
        // unscaled and Scale 2, the first call gives ratio 2 and logicalSize 64; a second call
        // gives ratio 1.
        Vector2 granulated = UnscaledOriginalLogicalSize * manager.Infos.Scale;
        Vector2 ratio = new Vector2(granulated.x / OriginalLogicalSize.x, granulated.y / OriginalLogicalSize.y);
        OriginalLogicalSize = granulated;
        logicalSize.x *= ratio.x;
        logicalSize.y *= ratio.y;

        offset *= manager.Infos.Scale;
        // Corner and size are the manager's UV-space conversions of the pixel position and pixel
        // size, and OriginalSize keeps a copy of the UV size.
        corner = manager.PixelCoordToUVCoord(pixelUV);
        size = OriginalSize = manager.PixelSpaceToUVSpace(spriteSize);

        // Non-HiDef halves the size before the check, so 33 becomes 16.5 and warns while 32
        // becomes 16 and passes; the warning changes no values.
        float snapFactor = PlatformConfig.IsHiDef ? 1.0f : 0.5f;

        // check if sprite size is a floating point number
        if (Mathf.Floor(OriginalLogicalSize.x * snapFactor) != OriginalLogicalSize.x * snapFactor ||
            Mathf.Floor(OriginalLogicalSize.y * snapFactor) != OriginalLogicalSize.y * snapFactor)
        {
            Debug.LogWarning("Spritoid " + manager.Infos.name + "/" + name + "/" + index + " has non-integer size: " + OriginalLogicalSize * snapFactor);
        }
    }
}
