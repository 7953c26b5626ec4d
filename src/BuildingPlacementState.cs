/*
 * Level-designer mode for placing buildings on the grid. EnterState wraps every building in
 * ld.mBuildingsList in a BuildingItem for a selectable list and loads the sorted building type
 * names. DrawGUI shows that list with New and Delete buttons, and for the selected building it
 * shows a type list and X/Y fields. Update moves the selected building with the arrow keys. Any
 * change of position or type destroys the building and creates a new one, which is swapped into
 * the same BuildingItem and into ld.mBuildingsList.
 */
using System.Collections;
using UnityEngine;

public class BuildingPlacementState : LevelDesigner.ILevelDesignerState
{
    object mSelectedBuilding;
    object mSelectedBuildingType;

    Vector2 mScrollBarPosBuilding = new Vector2(0, 0);
    Vector2 mScrollBarPosBuildingType = new Vector2(0, 0);

    ArrayList mBuildingList = new ArrayList();
    ArrayList mBuildingTypeList = new ArrayList();

    /// <summary>
    /// ToString gives the list label, which is the building's type ID. mObject can be reassigned,
    /// so a recreated building keeps the same list entry and the selection survives.
    /// </summary>
    public class BuildingItem
    {
        public Building mObject;
        public BuildingItem(Building o)
        {
            mObject = o;
        }
        public override string ToString()
        {
            return mObject.GetBuildingInfo().buildingTypeID.ToString();
        }
    }

    public void Update(LevelDesigner ld)
    {
        if (mSelectedBuilding != null)
        {
            CheckInputs(ld);
        }
    }

    /// <summary>
    /// Per frame, Left wins over Right and Up wins over Down, but X and Y can both move. Up
    /// decreases Y. Values are clamped to the range from 0 to the grid maximum. At X 0, pressing
    /// Left keeps X at 0 but still counts as a move, so the building is recreated.
    /// </summary>
    void CheckInputs(LevelDesigner ld)
    {
        Building bld = (mSelectedBuilding as BuildingItem).mObject;
        bool moved = false;
        if (bld != null)
        {
            if (Input.GetKeyUp(KeyCode.LeftArrow))
            {
                bld.gridPosX--;
                if (bld.gridPosX < 0)
                {
                    bld.gridPosX = 0;
                }
                moved = true;
            }
            else if (Input.GetKeyUp(KeyCode.RightArrow))
            {
                bld.gridPosX++;
                if (bld.gridPosX > Grid.GetMaxBoundX())
                {
                    bld.gridPosX = Grid.GetMaxBoundX();
                }
                moved = true;
            }

            if (Input.GetKeyUp(KeyCode.UpArrow))
            {
                bld.gridPosY--;
                if (bld.gridPosY < 0)
                {
                    bld.gridPosY = 0;
                }
                moved = true;
            }
            else if (Input.GetKeyUp(KeyCode.DownArrow))
            {
                bld.gridPosY++;
                if (bld.gridPosY > Grid.GetMaxBoundY())
                {
                    bld.gridPosY = Grid.GetMaxBoundY();
                }
                moved = true;
            }

            if (moved == true)
            {
                // The new building uses the type that DrawGUI last stored in
                // mSelectedBuildingType.
                bld = RecreateBuilding(ld, bld, bld.gridPosX, bld.gridPosY);
            }
        }
    }

    public void DrawGUI(LevelDesigner ld)
    {
        GUILayout.BeginArea(new Rect(ld.DockingPoint.x + 20, ld.DockingPoint.y + 140, 125, 550));
        
        mScrollBarPosBuilding = GUILayout.BeginScrollView(mScrollBarPosBuilding,
            false, true,
            GUILayout.Width(110), GUILayout.Height(400));
        mSelectedBuilding = SelectList.CreateSelectList(mBuildingList, mSelectedBuilding, SelectList.RegStyle, SelectList.SelectedStyle);
        GUILayout.EndScrollView();

        NewBuildingButton(ld);
        DeleteBuildingButton(ld);

        GUILayout.EndArea();

        if (mSelectedBuilding != null)
        {
            GUILayout.BeginArea(new Rect(ld.DockingPoint.x + 145, ld.DockingPoint.y + 140, 200, 550));
            Building bld = (mSelectedBuilding as BuildingItem).mObject;

            // Each frame the type list is pre-selected with the building's current type, so a
            // click on another type shows up as a different return value.
            mSelectedBuildingType = bld.GetBuildingInfo().buildingType;

            mScrollBarPosBuildingType = GUILayout.BeginScrollView(mScrollBarPosBuildingType,
                false, true,
                GUILayout.Width(180), GUILayout.Height(400));
            mSelectedBuildingType = SelectList.CreateSelectList(mBuildingTypeList, mSelectedBuildingType, SelectList.RegStyle, SelectList.SelectedStyle);
            GUILayout.EndScrollView();

            // A null result falls back to the building's own type, so the type check below sees no
            // change.
            if (mSelectedBuildingType == null)
            {
                mSelectedBuildingType = bld.GetBuildingInfo().buildingType;
            }

            int valX = GuiUtils.BuildTextLabelPair("X", bld.gridPosX);
            int valY = GuiUtils.BuildTextLabelPair("Y", bld.gridPosY);

            // Typed coordinates are clamped to the grid. For example, typing -3 gives 0.
            if (valX < 0)
            {
                valX = 0;
            }
            if (valX > Grid.GetMaxBoundX())
            {
                valX = Grid.GetMaxBoundX();
            }

            if (valY < 0)
            {
                valY = 0;
            }
            if (valY > Grid.GetMaxBoundY())
            {
                valY = Grid.GetMaxBoundY();
            }

            // A different coordinate or a different type name recreates the building at the
            // clamped position.
            if (valX != bld.gridPosX || valY != bld.gridPosY || mSelectedBuildingType as string != bld.GetBuildingInfo().buildingType)
            {
                bld = RecreateBuilding(ld, bld, valX, valY);
            }

            GUILayout.EndArea();

            // Converts the building's position into tool screen coordinates using the resolution
            // height, then draws an empty box of the building's size as an outline.
            var offset = GuiUtils.ConvertToToolPosition(new Vector2(bld.GetPosition().x, bld.GetPosition().y), ld.Resolution.y);
            if (bld != null)
            {
                GUI.Box(new Rect(offset.x, offset.y, bld.GetSize().x, bld.GetSize().y), string.Empty);
            }
        }
    }

    /// <summary>
    /// Expects mSelectedBuilding to be the item wrapping obj. The old building is removed from
    /// BuildingManager and from the designer list and then destroyed before its replacement is
    /// created.
    /// </summary>
    Building RecreateBuilding(LevelDesigner ld, Building obj, int valX, int valY)
    {
        BuildingManager.Instance().RemoveBuildingByID(obj.GetUniqueID());
        ld.mBuildingsList.Remove(obj);
        obj.Destroy();

        obj = LevelElementFactory.CreateBuilding(mSelectedBuildingType as string, valX, valY);
        (mSelectedBuilding as BuildingItem).mObject = obj;

        ld.mBuildingsList.Add(obj);
        return obj;
    }

    void NewBuildingButton(LevelDesigner ld)
    {
        if (GUILayout.Button("New"))
        {
            // New buildings start as "Building_Site" at grid position 0,0 and become the
            // selection.
            Building b = LevelElementFactory.CreateBuilding("Building_Site", 0, 0);
            ld.mBuildingsList.Add(b);

            BuildingItem bi = new BuildingItem(b);
            mBuildingList.Add(bi);
            mSelectedBuilding = bi;
        }
    }

    void DeleteBuildingButton(LevelDesigner ld)
    {
        if (mSelectedBuilding != null)
        {
            if (GUILayout.Button("Delete"))
            {
                BuildingItem bi = mSelectedBuilding as BuildingItem;

                BuildingManager.Instance().RemoveBuildingByID(bi.mObject.GetUniqueID());
                ld.mBuildingsList.Remove(bi.mObject);
                mBuildingList.Remove(mSelectedBuilding);

                bi.mObject.Destroy();
                mSelectedBuilding = null;
            }
        }
    }

    public void EnterState(LevelDesigner ld)
    {
        mSelectedBuilding = null;
        mBuildingList.Clear();
        foreach (var entity in ld.mBuildingsList)
        {
            Building b = entity as Building;

            BuildingItem bi = new BuildingItem(b);
            mBuildingList.Add(bi);
        }

        // The type list is rebuilt on each entry and sorted alphabetically.
        mBuildingTypeList = BuildingsInfoLoader.GetListOfTypeNames();
        mBuildingTypeList.Sort();
    }

    public void LeaveState(LevelDesigner ld)
    {
    }
}
