/// <summary>
/// Colour helpers for components given in 0-255.
/// </summary>
public static class Colors
{
    /// <summary>
    /// One colour component from 0-255 to the 0-1 that Color takes, e.g. rgb(125) is 0.490196.
    /// </summary>
    public static float rgb(int component)
    {
        return component / 255f;
    }
}
