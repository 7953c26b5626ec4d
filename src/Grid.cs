using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lazily created singleton holding a 25 x 25 array of sheared grid spaces; the static conversion
/// helpers do not need an instance.
/// </summary>
public class Grid
{
    /*
     * Instance
     */
    private static float width = 1280; // gonna hardcode the size of our screen in here
    private static float height = 960; // if nessesary we can make this an adaptable feature of the game... but hard-coding the parameters for the game should suffice

    private static Vector2 position = new Vector2(-146,   192); //Grid Position

    private static Grid mInstance = null;

	/// <summary>
	/// Both division factors set the number of cells per axis and the scale between screen units
	/// and cell units: 1280 / 25 = 51.2 wide, 960 / 25 = 38.4 high.
	/// </summary>
	private const int GRID_HEIGHT_DIVISION_FACTOR = 25;
	private const int GRID_WIDTH_DIVISION_FACTOR = 25;

	/// <summary>
	/// Screen x moves by half of y, and y moves by -0.16 of the already-sheared x; each inverse
	/// must undo these exact factors.
	/// </summary>
	private const float xShearFactor = 0.5f;
	private const float yShearFactor = -.16f;

	// Grid array of gridspaces.
	private gridSpace[][]	mGrid = new gridSpace[GRID_WIDTH_DIVISION_FACTOR][];
    private static List<GameObject> rendererList = new List<GameObject>();
    private bool DisplayGrid = false;

    /// <summary>
    /// Highest valid cell index; with 25 divisions the valid indices run 0..24.
    /// </summary>
    public static int GetMaxBoundX()
    {
        return GRID_WIDTH_DIVISION_FACTOR - 1;
    }

    public static int GetMaxBoundY()
    {
        return GRID_HEIGHT_DIVISION_FACTOR - 1;
    }

	/// <summary>
	/// Not thread-safe; the first call builds every grid space.
	/// </summary>
	public static Grid Instance()
	{
		if(mInstance == null)
		{
			mInstance = new Grid();
		}

		return mInstance;
	}
	
	public Grid()
	{
		BuildGrid();
		// Cells are laid out unsheared first and sheared afterwards, so BuildGrid must run before
		// ShearGrid.
		ShearGrid();
        // DisplayGrid is always false here, so a new grid draws no lines until ToggleGrid is
        // called.
        if (DisplayGrid)
        {
            ShowDebugLines();
        }
	}

	private static Vector2 ShearX(Vector2 p)
	{
		Vector2 pSheared = new Vector2();
		
		pSheared.x = p.x + (xShearFactor * p.y);
		pSheared.y = p.y;
		
		return pSheared;
	}
	
	private static Vector2 UnshearX(Vector2 p)
	{
		Vector2 pSheared = new Vector2();

		pSheared.x = p.x - (xShearFactor * p.y);
		pSheared.y = p.y;
		
		return pSheared;
	}

	private static Vector2 ShearY(Vector2 p)
	{
		Vector2 pSheared = new Vector2();
		
		pSheared.x = p.x;
		// p.x here is the x after ShearX, so both steps must run in this order.
		pSheared.y = p.y + (yShearFactor * p.x);
		
		return pSheared;
	}
	
	private static Vector2 UnshearY(Vector2 p)
	{
		Vector2 pSheared = new Vector2();
		
		pSheared.x = p.x;
		pSheared.y = p.y - (yShearFactor * p.x);
		
		return pSheared;
	}
	
	/// <summary>
	/// Applies X then Y; the order matters because ShearY reads the x that ShearX produced.
	/// </summary>
	public static Vector2 ShearCoordinate(Vector2 p)
	{
		p=ShearX(p);
		p=ShearY(p);

		return p;
	}

	/// <summary>
	/// Undoes in reverse order (Y then X). Swapping the order would not invert ShearCoordinate.
	/// </summary>
	public static Vector2 UnshearCoordinate(Vector2 p)
	{
		p=UnshearY(p);
		p=UnshearX(p);

		return p;
	}

    /// <summary>
    /// Converts a screen-space offset, not a point: neither the grid position nor the half-cell
    /// shift is applied. Example: a pure x offset of 51.2 unshears to (about 48.6, -8.2) and scales
    /// to about (0.95, 0.21).
    /// </summary>
    public static Vector2 ScaleFromScreenSpace(Vector2 vector)
    {
        //flip-flop the y so that this conforms to coordinate conventions.
        vector.y = vector.y * -1;

        //Unshear the Coordinate to make it into a Game Coordinate
        vector = UnshearCoordinate(vector);

        // Scale the Screen Coordinates to match the Game's Coordinate Range
        vector.x *= (Grid.GRID_WIDTH_DIVISION_FACTOR / Grid.width);
        // The negation cancels the y flip made at the start, so grid y grows downward the same way
        // it does in ToScreenSpace.
        vector.y *= -(Grid.GRID_HEIGHT_DIVISION_FACTOR / Grid.height);

        return vector;
    }

	/// <summary>
	/// Inverse of ToScreenSpace: flip y, remove the half-cell shift, unshear, subtract the grid
	/// origin, then scale to cells. Callers expect fractional cell coordinates, not rounded
	/// indices.
	/// </summary>
	public static Vector2 FromScreenSpace(Vector2 coord)
	{
        //flip-flop the y so that this conforms to coordinate conventions.
		coord.y *= -1;
        // Half a cell, sheared, so that a whole-number cell coordinate maps to the centre of the
        // cell and not its corner.
        Vector2 shift = ShearCoordinate( new Vector2( Grid.width / Grid.GRID_WIDTH_DIVISION_FACTOR, - Grid.height / Grid.GRID_HEIGHT_DIVISION_FACTOR ) * 0.5f );

        //Unshear the Coordinate to make it into a Game Coordinate
        Vector2 game_coord = UnshearCoordinate(coord - shift) - position;

        // Scale the Screen Coordinates to match the Game's Coordinate Range
        game_coord.x *= (Grid.GRID_WIDTH_DIVISION_FACTOR / Grid.width);
        game_coord.y *= -(Grid.GRID_HEIGHT_DIVISION_FACTOR / Grid.height);

        return game_coord;
	}
	
	/// <summary>
	/// Offset version of ToScreenSpace; it omits position and the half-cell shift, so it must not
	/// be used for absolute points.
	/// </summary>
	public static Vector2 ScaleToScreenSpace(Vector2 vector)
	{
        // Scale the Game Coordinates to match the Screen Coordinate Range
        vector.x *= (Grid.width / Grid.GRID_WIDTH_DIVISION_FACTOR);
        vector.y *= -(Grid.height / Grid.GRID_HEIGHT_DIVISION_FACTOR);

        //Shear the Coordinate to make it fit into Screen Space
        vector = ShearCoordinate(vector);

        //flip-flop the y so that this conforms to Unity Coordinate conventions.
        vector.y *= -1;

		return vector;
	}

    public static Vector2 ToScreenSpace(Vector2 coord)
    {
        // Must match the shift in FromScreenSpace exactly, or the round trip drifts by up to half
        // a cell.
        Vector2 shift = ShearCoordinate(new Vector2(Grid.width / Grid.GRID_WIDTH_DIVISION_FACTOR, -Grid.height / Grid.GRID_HEIGHT_DIVISION_FACTOR) * 0.5f);

        // Scale the Game Coordinates to match the Screen Coordinate Range
        coord.x *= (Grid.width / Grid.GRID_WIDTH_DIVISION_FACTOR);
        coord.y *= -(Grid.height / Grid.GRID_HEIGHT_DIVISION_FACTOR);

        //Shear the Coordinate to make it fit into Screen Space
        Vector2 Screen_Coord = ShearCoordinate(coord + position) + shift;

        //flip-flop the y so that this conforms to Unity Coordinate conventions.
        Screen_Coord.y *= -1;

        return Screen_Coord;
    }

	/// <summary>
	/// Indexed [y][x], the reverse of the parameter order; there is no bounds check, so indices
	/// must be within 0..24.
	/// </summary>
	public gridSpace GetGridSpace(int x, int y)
	{
		return mGrid[y][x];
	}

	public Vector2 GetGridSpaceTopLeftPosition(int x, int y)
	{
		return mGrid[y][x].GetTopLeftPosition();
	}

	/// <summary>
	/// Negates y because the stored positions use downward-negative y.
	/// </summary>
	public Vector2 GetScreenTopLeftPosition(int x,int y)
	{
		Vector2 p;

		p=mGrid[y][x].GetTopLeftPosition();
		p.y=-p.y;

		return p;
	}

	public Vector2 GetScreenCenterPosition(int x,int y)
	{
		Vector2 p;
		
		p=mGrid[y][x].GetCenterPosition();
		p.y=-p.y;

		return p;
	}

	private void BuildGrid()
	{
		float			widthOfSpace;
		float			heightOfSpace;
		
		widthOfSpace=(float)width/(float)GRID_WIDTH_DIVISION_FACTOR;
		heightOfSpace=(float)height/(float)GRID_HEIGHT_DIVISION_FACTOR;
		
		float xc = 0f;
		float yc = 0f;

		for(int h=0;h<GRID_HEIGHT_DIVISION_FACTOR;h++)
		{
			mGrid[h]=new gridSpace[GRID_WIDTH_DIVISION_FACTOR];
			
			for(int w=0;w<GRID_WIDTH_DIVISION_FACTOR;w++)
			{
				// Row h starts at y = -h * 38.4 and column w at x = w * 51.2, both offset by
				// position.
				mGrid[h][w]=new gridSpace(new Vector2((float)xc, (float)yc) + position, (float)heightOfSpace, (float)widthOfSpace);
                xc = xc + widthOfSpace;
			}
            xc = 0f;
            // Rows go downward, so the stored y becomes more negative with each row.
            yc = yc - heightOfSpace;
		}
	}
	
	private void ShearGrid()
	{
		foreach(gridSpace[] row in mGrid) {
			foreach(gridSpace gSpace in row) {
				// Two SetPosition calls so that ShearY reads the x that was already sheared.
				gSpace.SetPosition(ShearX(gSpace.GetTopLeftPosition()));
				gSpace.SetPosition(ShearY(gSpace.GetTopLeftPosition()));
			}
		}
	}

    // Note: There's a slightly buggy mess trying to set the y "z-level" as part of the point.
    // The draw layers should resolve the problem for now.
    private void ShowDebugLines()
    {
        // Get the width and height of a single box in unsheared coordinates.
        float widthOfSpace;
        float heightOfSpace;
        widthOfSpace = (float)width / (float)GRID_WIDTH_DIVISION_FACTOR;
        heightOfSpace = (float)height / (float)GRID_HEIGHT_DIVISION_FACTOR;

        // One cell step along each axis after shearing, used to draw past the last row and column
        // to the outer edge.
        Vector3 shiftdot = new Vector3(widthOfSpace, 0, 0);
        Vector3 shiftdash = new Vector3(0, -heightOfSpace, 0);

        shiftdot = ShearX(shiftdot);
        shiftdot = ShearY(shiftdot);
        shiftdash = ShearX(shiftdash);
        shiftdash = ShearY(shiftdash);

        // The parent line runs along the right edge. Every other line is parented to it, so
        // destroying it would also remove the children.
        GameObject thing = Object.Instantiate(AssetLoader.Load<GameObject>("Debug/LineRenderer")) as GameObject;
        LineRenderer lineRenderer = thing.GetComponent<LineRenderer>();

        lineRenderer.SetVertexCount(2);
        // Every line uses the same fixed z, so lines draw in front of sprites at that depth.
        Vector3 point1 = new Vector3(GetGridSpaceTopLeftPosition(GRID_WIDTH_DIVISION_FACTOR - 1, 0).x, GetGridSpaceTopLeftPosition(GRID_WIDTH_DIVISION_FACTOR - 1, 0).y, -619);
        lineRenderer.SetPosition(0, point1+ shiftdot);

        Vector3 point2 = new Vector3(GetGridSpaceTopLeftPosition(GRID_WIDTH_DIVISION_FACTOR - 1,GRID_HEIGHT_DIVISION_FACTOR - 1).x, GetGridSpaceTopLeftPosition(GRID_WIDTH_DIVISION_FACTOR - 1, GRID_HEIGHT_DIVISION_FACTOR - 1).y, -619);
        lineRenderer.SetPosition(1, point2 + shiftdot + shiftdash);

        rendererList.Add(thing);

        /* This draws the vertical beginning to end of lines */
        for (int i = 0; i < GRID_HEIGHT_DIVISION_FACTOR; i++)
        {
            GameObject thing2 = Object.Instantiate(AssetLoader.Load<GameObject>("Debug/LineRenderer")) as GameObject;
            thing2.transform.parent = thing.transform;
            LineRenderer lineRenderer2 = thing2.GetComponent<LineRenderer>();

            lineRenderer2.SetVertexCount(2);
             // GetGridSpaceTopLeftPosition takes (x, y), so i here steps along the columns even
             // though the loop bound is the height factor; this only works because both factors
             // are equal.
             point1 = new Vector3(GetGridSpaceTopLeftPosition(i, 0).x, GetGridSpaceTopLeftPosition(i, 0).y, -619);
            lineRenderer2.SetPosition(0, point1);

            point2 = new Vector3(GetGridSpaceTopLeftPosition(i, GRID_HEIGHT_DIVISION_FACTOR - 1).x, GetGridSpaceTopLeftPosition(i, GRID_HEIGHT_DIVISION_FACTOR - 1).y, -619);
            lineRenderer2.SetPosition(1, point2 + shiftdash);
            rendererList.Add(thing2);
        }
        /* This draws the horizontal beginning to end of lines */
        for (int i = 0; i < GRID_WIDTH_DIVISION_FACTOR; i++)
        {
            GameObject thing2 = Object.Instantiate(AssetLoader.Load<GameObject>("Debug/LineRenderer")) as GameObject;
            thing2.transform.parent = thing.transform;
            LineRenderer lineRenderer2 = thing2.GetComponent<LineRenderer>();

            lineRenderer2.SetVertexCount(2);
            point1 = new Vector3(GetGridSpaceTopLeftPosition(0, i).x, GetGridSpaceTopLeftPosition(0, i).y, -619);
            lineRenderer2.SetPosition(0, point1);

            point2 = new Vector3(GetGridSpaceTopLeftPosition(GRID_WIDTH_DIVISION_FACTOR - 1, i).x, GetGridSpaceTopLeftPosition(GRID_WIDTH_DIVISION_FACTOR - 1, i).y, -619);
            lineRenderer2.SetPosition(1, point2 + shiftdot);
            rendererList.Add(thing2);
        }



        // Closes the bottom edge, which the per-row loop never reaches because its last row ends
        // at the top of row 24.
        GameObject thing3 = Object.Instantiate(AssetLoader.Load<GameObject>("Debug/LineRenderer")) as GameObject;
        thing3.transform.parent = thing.transform;
        {
            LineRenderer lineRenderer2 = thing3.GetComponent<LineRenderer>();

            lineRenderer2.SetVertexCount(2);
            point1 = new Vector3(GetGridSpaceTopLeftPosition(0, GRID_HEIGHT_DIVISION_FACTOR-1).x, GetGridSpaceTopLeftPosition(0, GRID_HEIGHT_DIVISION_FACTOR - 1).y, -619);
            lineRenderer2.SetPosition(0, point1 + shiftdash);

            point2 = new Vector3(GetGridSpaceTopLeftPosition(GRID_WIDTH_DIVISION_FACTOR - 1, GRID_HEIGHT_DIVISION_FACTOR - 1).x, GetGridSpaceTopLeftPosition(GRID_WIDTH_DIVISION_FACTOR - 1, GRID_HEIGHT_DIVISION_FACTOR - 1).y, -619);
            lineRenderer2.SetPosition(1, point2 + shiftdash + shiftdot);
        }
        rendererList.Add(thing3);
    }

    /// <summary>
    /// Static, and the list is never cleared, so later calls try to destroy objects that are
    /// already gone.
    /// </summary>
    public static void DestroyDebugLines()
    {
        foreach (GameObject o in rendererList)
        {
            GameObject.Destroy(o);
        }
    }

    public void ToggleGrid()
    {
        this.DisplayGrid = !this.DisplayGrid;
        if (DisplayGrid)
            ShowDebugLines();
        else
            DestroyDebugLines();
    }
}
