/*
 * Stores a cell's top-left position and derives its center by adding half the width to the right
 * and half the height downward, sheared through Grid.ShearCoordinate. The center is recomputed on
 * construction with a size and on every SetPosition; the parameterless constructor leaves both at
 * zero until SetPosition is called.
 */
using UnityEngine;


public class gridSpace
{
    private Vector2 mTopLeftPos = new Vector2();
    private Vector2 mCenterPos = new Vector2();

    private Vector2 gridSpaceWidth;
    private Vector2 gridSpaceHeight;

    public gridSpace() { }

    public gridSpace(Vector2 p, float h, float w)
    {

        mTopLeftPos = p;
        gridSpaceWidth = new Vector2(w / 2, 0);
        // The height is negated so the center lies below the top edge; for h = 40 and w = 60, the
        // offset before shearing is (30, -20).
        gridSpaceHeight = new Vector2(0, -h / 2);
        this.UpdateCenterPos();
    }

    public Vector2 GetTopLeftPosition()
    {
        return mTopLeftPos;
    }

    public Vector2 GetCenterPosition()
    {
        return mCenterPos;
    }

    public void SetPosition(Vector2 p)
    {
        mTopLeftPos = p;
        // Moving the cell keeps its size and recomputes the center from the new top-left.
        this.UpdateCenterPos();
    }

    private void UpdateCenterPos()
    {
        Vector2 mPos = new Vector2();
        mPos = gridSpaceWidth + gridSpaceHeight;
        mPos = Grid.ShearCoordinate(mPos);
        mCenterPos = mTopLeftPos + mPos;
    }

}
