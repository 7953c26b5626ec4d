/// <summary>
/// Progress of the current profile in one episode (ProgressManager.CurrentProgress). It reads the
/// episode save of whichever profile is current.
/// </summary>
public class EpisodeProgress
{
    public EpisodeInfo episode;

    public EpisodeProgress(EpisodeInfo episode)
    {
        this.episode = episode;
    }

    private static SaveGameProfileEpisode Saved
    {
        get { return SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode; }
    }

    /// <summary>
    /// The first cinematic is always playable; each completed chapter unlocks the next one. With the
    /// last level completed this is 5.
    /// </summary>
    public int HighestCinematicPlayable
    {
        get
        {
            int cinematic = 1;
            for (int chapter = 1; chapter <= episode.ChapterCount; chapter++)
            {
                if (IsLevelCompleted(episode.GetChapterMinMax(chapter)[1]))
                {
                    cinematic++;
                }
            }
            return cinematic;
        }
    }

    public bool IsCinematicPlayed(int cinematic)
    {
        return Saved.CinematicPlayed[cinematic] == 1;
    }

    public void OnCinematicPlayed(int cinematic)
    {
        Saved.CinematicPlayed[cinematic] = 1;
        Saved.Save();
    }

    public bool LastLevelGoldJustUnlocked
    {
        get { return Saved.LastLevelGoldJustUnlocked; }
    }

    public bool IsLevelCompleted(int level)
    {
        return level <= Saved.HighestLevelCompleted;
    }

    public bool IsLevelNeverSeenOnWorldMap(int level)
    {
        return Saved.LevelSeenOnWorldMap[level] != 1;
    }

    public bool IsLevelWonWithGold(int level)
    {
        return Saved.Gold[level] == 1;
    }
}
