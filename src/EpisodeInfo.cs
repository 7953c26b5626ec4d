/// <summary>
/// Description of an episode: its name (the product identifier, "FullGame" for the game itself) and
/// the levels of its chapters. A chapter ends with a cinematic on the world map, so cinematic 1 opens
/// the episode and cinematic n + 1 follows chapter n.
/// </summary>
public class EpisodeInfo
{
    public string Name;

    /// <summary>
    /// First and last level of chapters 1 to 4, as placed on the world map between the cinematics.
    /// </summary>
    private static readonly int[][] mChapters = new int[][]
    {
        new int[] { 1, 12 },
        new int[] { 13, 22 },
        new int[] { 23, 32 },
        new int[] { 33, ConfigSwitcher.MaxLevel }
    };

    public EpisodeInfo(string name)
    {
        Name = name;
    }

    public int ChapterCount
    {
        get { return mChapters.Length; }
    }

    /// <summary>
    /// Returns {firstLevel, lastLevel} of the chapter, numbered from 1.
    /// </summary>
    public int[] GetChapterMinMax(int chapter)
    {
        return mChapters[chapter - 1];
    }

    /// <summary>
    /// Returns the chapter, numbered from 1, that holds the level.
    /// </summary>
    public int GetChapter(int level)
    {
        int chapter = 1;
        while (level > mChapters[chapter - 1][1])
        {
            chapter++;
        }
        return chapter;
    }
}
