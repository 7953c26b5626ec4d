/// <summary>
/// Keeps one lazily created instance that holds two unlock flags, both reset by Init.
/// UpdateUnlockValue marks a new level when the level to load equals the highest playable one.
/// UpdateCinematicUnlockValue snapshots the highest playable cinematic, so it must run before
/// progress rises for the later check to see a change.
/// </summary>
public class WorldMapPageHandler {

    private bool mNewLevelUnlocked;
    private int mHighestCinematicUnlockBefore;

    private WorldMapPageHandler() {
        Init();
    }

    private static WorldMapPageHandler mPageHandler = null;

    void Start() {
        Init();
    }

    public static WorldMapPageHandler Instance() {
        if (mPageHandler == null) {
            mPageHandler = new WorldMapPageHandler();
        }
        return mPageHandler;
    }

    public void Init() {
        mNewLevelUnlocked = false;
        mHighestCinematicUnlockBefore = 0;
    }

    public void UpdateUnlockValue() {
        if (LoadLevelHelper.GetOrCreateParamObject().mLevelToLoad == ProgressManager.HighestLevelPlayable) {
            mNewLevelUnlocked = true;
        } else {
            mNewLevelUnlocked = false;
        }
    }

    public void UpdateCinematicUnlockValue() {
        mHighestCinematicUnlockBefore = ProgressManager.CurrentProgress.HighestCinematicPlayable;
    }

    public bool IsNewLevelJustUnlocked() {
        return mNewLevelUnlocked;
    }

    public bool IsLastCinematicJustUnlocked() {

        // With a snapshot of 4 and a current value of 5 this returns true; with a snapshot of 5 it
        // returns false.
        if (ProgressManager.CurrentProgress.HighestCinematicPlayable == 5
            && mHighestCinematicUnlockBefore != ProgressManager.CurrentProgress.HighestCinematicPlayable) {
            return true;
        }

        return false;
    }
}
