/*
 * Draws a row of sprite segments, each full or empty, from a count returned by a caller-supplied
 * delegate. Init builds all segments empty as children of this object, and SetDelegate supplies
 * the count source. Each Update while visible polls the delegate and rebuilds every segment when
 * the count changes.
 */
using UnityEngine;

public class SplitProgressBar : MonoBehaviour
{
    public enum Orientation
    {
        Horizontal,
        Vertical,
    }

    public enum Direction
    {
        Fill,
        Empty,
    }

    /// <summary>
    /// Returns the number of segments to show as full, or as emptied when the direction is Empty.
    /// </summary>
    public delegate int SplitProgressBarDelegate();

    public string mEmptySpriteName;
    public string mFullSpriteName;
    public Vector2 ScreenPosition;
    public SplitProgressBar.Orientation ProgressBarOrientation;
    public SplitProgressBar.Direction ProgressBarDirection;

    private SplitProgressBar.SplitProgressBarDelegate mSplitProgressBarUpdater;
    private Sprite[] mSprite;
    private int mProgressPartCount;
    /// <summary>
    /// Starts at 0 to match the all-empty segments Init builds, so a first count of 0 triggers no
    /// rebuild.
    /// </summary>
    private int mPreviousProgressCount;
    private bool mIsVisible = true;

    /// <summary>
    /// Calls the delegate without a null check, so SetDelegate must be called before the first
    /// visible Update. Example: with 5 parts, Empty direction and a delegate returning 2, 3
    /// segments are full. A count above the part count makes all segments full; zero or below makes
    /// all empty.
    /// </summary>
    public void Update()
    {
        if (mIsVisible)
        {
            int progressCount = this.mSplitProgressBarUpdater();
            if (this.ProgressBarDirection == SplitProgressBar.Direction.Empty)
            {
                progressCount = this.mProgressPartCount - progressCount;
            }
            if (progressCount != this.mPreviousProgressCount)
            {
                for (int i = 0; i < this.mProgressPartCount; i++)
                {
                    // Each segment is freed and recreated with the full or empty sprite name, then
                    // reparented and given the same local offset, layer and depth as in Init.
                    this.mSprite[i].FreeSprite();
                    if (i >= progressCount)
                    {
                        this.mSprite[i] = SpriteSet.InstanciateSprite(this.mEmptySpriteName);
                    }
                    else
                    {
                        this.mSprite[i] = SpriteSet.InstanciateSprite(this.mFullSpriteName);
                    }
                    this.mSprite[i].clientTransform.parent = base.gameObject.transform;
                    this.mSprite[i].SetLocalPosition(new Vector2((float)(30 * i), 0f));
                    this.mSprite[i].SetZ(-620f);
                    this.mSprite[i].SetDrawLayer(2);
                    this.mSprite[i].hidden = !this.mIsVisible;
                }
                this.mPreviousProgressCount = progressCount;
            }
        }
    }

    /// <summary>
    /// ScreenPosition keeps the given y while the transform gets it negated; segments are placed 30
    /// units apart along local x.
    /// </summary>
    public void Init(string fullSpriteName, string emptySpriteName, Vector2 screenPos, SplitProgressBar.Orientation barOrientation, SplitProgressBar.Direction barDirection, int partCount)
    {
        this.mEmptySpriteName = emptySpriteName;
        this.mFullSpriteName = fullSpriteName;
        this.ScreenPosition = screenPos;
        this.ProgressBarOrientation = barOrientation;
        this.ProgressBarDirection = barDirection;
        screenPos.y = -screenPos.y;
        base.gameObject.transform.position = screenPos;
        this.mProgressPartCount = partCount;
        this.mSprite = new Sprite[this.mProgressPartCount];
        for (int i = 0; i < this.mProgressPartCount; i++)
        {
            this.mSprite[i] = SpriteSet.InstanciateSprite(this.mEmptySpriteName);
            this.mSprite[i].clientTransform.parent = base.gameObject.transform;
            this.mSprite[i].SetDrawLayer(2);
            this.mSprite[i].SetLocalPosition(new Vector2((float)(30 * i), 0f));
            this.mSprite[i].SetZ(-620f);
            this.mSprite[i].hidden = !this.mIsVisible;
        }
    }

    public void SetDelegate(SplitProgressBar.SplitProgressBarDelegate function)
    {
        this.mSplitProgressBarUpdater = function;
    }

    public void FreeSprite()
    {
        if (this.mSprite != null)
        {
            for (int i = 0; i < this.mSprite.Length; i++)
            {
                this.mSprite[i].FreeSprite();
            }
        }
        this.mSprite = null;
    }

    /// <summary>
    /// Update is skipped while hidden, so count changes made in that time show on the first Update
    /// after the bar becomes visible.
    /// </summary>
    public void SetVisible(bool isVisible)
    {
        if (this.mIsVisible == isVisible)
        {
            return;
        }
        this.mIsVisible = isVisible;
        if (this.mSprite != null)
        {
            for (int i = 0; i < this.mSprite.Length; i++)
            {
                this.mSprite[i].hidden = !this.mIsVisible;
            }
        }
    }
}
