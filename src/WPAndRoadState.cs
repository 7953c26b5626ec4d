/*
 * Level-designer state for editing route waypoints and the connections between them. Each waypoint
 * and connection in the LevelDesigner's lists is wrapped in an item that owns a marker GameObject.
 * The wrapper lists are kept in the same order as the designer's lists, so one index addresses
 * both. EnterState builds the wrappers and markers, Update nudges the selected waypoint with the
 * arrow keys, DrawGUI applies edits and redraws lines, and LeaveState destroys the waypoint
 * markers but hands the connection markers to ld.mRoadMarkersList, whose contents the next
 * EnterState destroys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WPAndRoadState : LevelDesigner.ILevelDesignerState
{
    /// <summary>
    /// Opens the base grid position and identifier to the editor through the Set* properties. The
    /// editor changes grid positions, and DrawWPGUI recomputes Position from them.
    /// </summary>
    public class EditLocation : RouteEngine.Location
    {
        public EditLocation(string identifier, Vector2 pos) : base(identifier, pos)
        {            
        }

        public EditLocation(RouteEngine.Location source) : base(source.Identifier, source.Position)
        {
        }

        public int SetGridPosX
        {
            get { return base.GridPosX; }
            set { base.GridPosX = value; }
        }

        public int SetGridPosY
        {
            get { return base.GridPosY; }
            set { base.GridPosY = value; }
        }

        public string SetIdentifier
        {
            get { return base.Identifier; }
            set { base.Identifier = value; }
        }
    };

    public class EditConnection : RouteEngine.Connection
    {
        public EditConnection(EditLocation a, EditLocation b, int weight) : base(a, b, weight)
        {             
        }

        /// <summary>
        /// Reuses the source's A and B references, so the endpoints are the same location objects
        /// as in the source connection.
        /// </summary>
        public EditConnection(RouteEngine.Connection source) : base(source.A, source.B, source.Weight)
        {
        }

        public EditLocation SetA
        {
            // Returns null when the stored end is not an EditLocation.
            get { return base.A as EditLocation; }
            set { base.A = value; }
        }

        public EditLocation SetB
        {
            get { return base.B as EditLocation; }
            set { base.B = value; }
        }
    };

    public class WayPointItem
    {
        public EditLocation mObject;
        /// <summary>
        /// Created in AddWayPointMarker and destroyed either by Destroy or by
        /// DestroyWayPointMarkers.
        /// </summary>
        public GameObject mWayPointMarker;

        public WayPointItem(EditLocation o)
        {
            mObject = o;
        }

        public override string ToString()
        {
            // Pads each grid coordinate to two characters: identifier A at 3, 12 gives "A: 3x
            // 12y".
            return mObject.Identifier + ":" + mObject.GridPosX.ToString().PadLeft(2) + "x " + mObject.GridPosY.ToString().PadLeft(2) + "y";
        }

        public void Destroy()
        {
            UnityEngine.Object.Destroy(mWayPointMarker);
            mWayPointMarker = null;
        }
    }

    public class ConnectionItem
    {
        public EditConnection mObject;
        public GameObject mConnectionMarker;

        public ConnectionItem(EditConnection o)
        {
            mObject = o;
        }

        public override string ToString()
        {
            // A new connection has no ends yet and shows as "null null".
            return (mObject.A != null ? mObject.A.Identifier : "null") + " " + (mObject.B != null ? mObject.B.Identifier : "null");
        }

        public void UpdatePosition()
        {
            // Nothing is drawn until both ends are chosen and the marker exists.
            if (mObject.A == null || mObject.B == null || mConnectionMarker == null)
            {
                return;
            }
            //Fill out set the world 3D position
            LineRenderer line = mConnectionMarker.GetComponent<LineRenderer>();
            line.SetVertexCount(2);
            // Location positions have y growing downward while world y grows upward, so y is
            // negated: a location at (100, 50) draws at (100, -50). Each Vector2 becomes a Vector3
            // with z 0.
            Vector2 position = new Vector2(mObject.A.Position.x, -mObject.A.Position.y);
            Vector2 connectTo = new Vector2(mObject.B.Position.x, -mObject.B.Position.y);

            line.SetPosition(0, position);
            line.SetPosition(1, connectTo);
        }

        public void Destroy()
        {
            UnityEngine.Object.Destroy(mConnectionMarker);
            mConnectionMarker = null;
        }
    }

    /* WP stuff */
    object mSelectedWaypoint = null;
    Vector2 mWayPointScrollBarPos = new Vector2(0, 0);
    /// <summary>
    /// WayPointItem objects in the same order as ld.mWaypointsList; the move and delete buttons
    /// change both lists together.
    /// </summary>
    ArrayList mWaypointItemList = new ArrayList();

    /* Connections stuff */
    object mSelectedConnection = null;
    Vector2 mConnectionScrollBarPos = new Vector2(0, 0);
    /// <summary>
    /// ConnectionItem objects in the same order as ld.mConnectionsList.
    /// </summary>
    ArrayList mConnectionList = new ArrayList();
    /// <summary>
    /// Scroll positions for the two waypoint pickers that set a connection's A and B ends.
    /// </summary>
    Vector2 mWayPointScrollBarPosA = new Vector2(0, 0);
    Vector2 mWayPointScrollBarPosB = new Vector2(0, 0);

    public void Update(LevelDesigner ld)
    {
        CheckInputs(ld);
    }

    private void CheckInputs(LevelDesigner ld)
    {
        // GetKeyUp fires once per key release, so each press moves one grid cell. Left excludes
        // right and up excludes down, but one horizontal and one vertical move can happen in the
        // same frame. Up lowers Y. Only grid coordinates change here; DrawWPGUI recomputes
        // Position and the marker from them.
        if (mSelectedWaypoint != null)
        {
            EditLocation loc = (mSelectedWaypoint as WayPointItem).mObject;

            if (loc != null)
            {
                if (Input.GetKeyUp(KeyCode.LeftArrow))
                {
                    loc.SetGridPosX--;
                    // Each axis is clamped to the range from 0 through the grid's maximum bound.
                    if (loc.GridPosX < 0) loc.SetGridPosX = 0;
                }
                else if (Input.GetKeyUp(KeyCode.RightArrow))
                {
                    loc.SetGridPosX++;
                    if (loc.GridPosX > Grid.GetMaxBoundX()) loc.SetGridPosX = Grid.GetMaxBoundX();
                }

                if (Input.GetKeyUp(KeyCode.UpArrow))
                {
                    loc.SetGridPosY--;
                    if (loc.GridPosY < 0) loc.SetGridPosY = 0;
                }
                else if (Input.GetKeyUp(KeyCode.DownArrow))
                {
                    loc.SetGridPosY++;
                    if (loc.GridPosY > Grid.GetMaxBoundY()) loc.SetGridPosY = Grid.GetMaxBoundY();
                }
            }
        }
    }

    public void DrawGUI(LevelDesigner ld)
    {
        // Waypoints are drawn first, so position edits made in this pass are in place before the
        // connection lines are updated.
        DrawWPGUI(ld);
        DrawConnectionGUI(ld);

        //Update the positions of the lines before we draw them
        foreach (ConnectionItem item in mConnectionList)
        {
            // Every line is refreshed, not only the selected one, so connections follow a waypoint
            // that was moved.
            item.UpdatePosition();
        }        
    }

    public void EnterState(LevelDesigner ld)
    {
        //Remove all the Road Markers from the previous state
        foreach (object item in ld.mRoadMarkersList)
        {
            // Destroys the markers handed over by the previous state, including connection markers
            // registered by LeaveState.
            GameObject go = item as GameObject;
            UnityEngine.Object.Destroy(go);
        }

        //Create Waypoints
        mSelectedWaypoint = null;
        // The wrappers are rebuilt from the designer's lists on every entry. Entries must be
        // EditLocation objects for the cast to yield a location.
        mWaypointItemList.Clear();
        foreach (object obj in ld.mWaypointsList)
        {
            EditLocation editLocation = obj as EditLocation;
            WayPointItem waypoint = new WayPointItem(editLocation);

            AddWayPointMarker(waypoint);

            mWaypointItemList.Add(waypoint);
        }

        //Create connections
        mSelectedConnection = null;
        mConnectionList.Clear();
        // Connection markers are created empty; UpdatePosition fills in the line during DrawGUI.
        foreach (object obj in ld.mConnectionsList)
        {
            EditConnection editConnection = obj as EditConnection;
            ConnectionItem connection = new ConnectionItem(editConnection);

            AddConnection(connection);

            mConnectionList.Add(connection);
        }
    }

    private static void AddWayPointMarker(WayPointItem item)
    {
        //Create a marker for the waypoint
        GameObject go = UnityEngine.Object.Instantiate(AssetLoader.Load<GameObject>("Debug/WaypointDebug")) as GameObject;
        go.name = "Waypoint - " + item.mObject.Identifier;

        Vector2 position = new Vector2(item.mObject.Position.x, -item.mObject.Position.y);
        go.transform.position = position;

        item.mWayPointMarker = go;
    }

    private static void AddConnection(ConnectionItem item)
    {
        //Create a marker for the line segment       
        GameObject go = UnityEngine.Object.Instantiate(AssetLoader.Load<GameObject>("Debug/RoadRenderer")) as GameObject;
        go.name = "Connection";

        item.mConnectionMarker = go;
    }

    private void DestroyWayPointMarkers()
    {
        //Destroys all the waypoints
        foreach (WayPointItem item in mWaypointItemList)
        {
            // Only the markers are destroyed; the items stay in the list until EnterState rebuilds
            // it.
            UnityEngine.Object.Destroy(item.mWayPointMarker);
        }
    }

    private void RegisterConnectionMarkers(LevelDesigner ld)
    {
        //Register the connection markers to the road markers so we can delete them later on
        foreach (ConnectionItem item in mConnectionList)
        {
            // Connection markers survive leaving this state and are destroyed by the next
            // EnterState that walks ld.mRoadMarkersList.
            ld.mRoadMarkersList.Add(item.mConnectionMarker);
        }
    }

    public void LeaveState(LevelDesigner ld)
    {
        DestroyWayPointMarkers();
        RegisterConnectionMarkers(ld);
    }

    private void DrawWPGUI(LevelDesigner ld)
    {
        // Panel rectangles are offsets from ld.DockingPoint, so the panel moves with it.
        GUILayout.BeginArea(new Rect(ld.DockingPoint.x + 20, ld.DockingPoint.y + 140, 125.0f, 550.0f));
        mWayPointScrollBarPos = GUILayout.BeginScrollView(mWayPointScrollBarPos, false, true, GUILayout.Width(110), GUILayout.Height(200));
        mSelectedWaypoint = SelectList.CreateSelectList(mWaypointItemList, mSelectedWaypoint, SelectList.RegStyle, SelectList.SelectedStyle);
        GUILayout.EndScrollView();
        GUILayout.EndArea();

        GUILayout.BeginArea(new Rect(ld.DockingPoint.x + 145, ld.DockingPoint.y + 155, 200.0f, 550.0f));

        if (mSelectedWaypoint != null)
        {
            EditLocation loc = (mSelectedWaypoint as WayPointItem).mObject;
            // On every OnGUI call the identifier and grid position are rewritten from the text
            // fields, clamped to the grid bounds, and Position is set to the screen center of that
            // cell. Position therefore always follows the grid coordinates, including arrow-key
            // moves.
            loc.SetIdentifier = GuiUtils.BuildTextLabelPair("Identifier", loc.Identifier);

            int posX = GuiUtils.BuildTextLabelPair("X", loc.GridPosX);
            int posY = GuiUtils.BuildTextLabelPair("Y", loc.GridPosY);

            if (posX < 0) posX = 0;
            if (posX > Grid.GetMaxBoundX()) posX = Grid.GetMaxBoundX();

            if (posY < 0) posY = 0;
            if (posY > Grid.GetMaxBoundY()) posY = Grid.GetMaxBoundY();
            
            loc.SetGridPosX = posX;
            loc.SetGridPosY = posY;

            Vector2 screenPosCenter = Grid.Instance().GetScreenCenterPosition(loc.GridPosX, loc.GridPosY);

            //Set world position
            loc.Position = screenPosCenter;

            //Update debug marker location with new positions
            (mSelectedWaypoint as WayPointItem).mWayPointMarker.transform.position = new Vector3(screenPosCenter.x, -screenPosCenter.y, (mSelectedWaypoint as WayPointItem).mWayPointMarker.transform.position.z);
        }

        NewWayPointButton(ld);

        if (mSelectedWaypoint != null)
        {
            DeleteWayPointButton(ld);
            MoveUpWayPointButton(ld);
            MoveDownWayPointButton(ld);
        }

        GUILayout.EndArea();
        // Drawn after the layout area ends, so the labels use plain screen positions.
        DrawWaypointsText(ld);
    }

    private void NewWayPointButton(LevelDesigner ld)
    {
        if (GUILayout.Button("New"))
        {
            // A new waypoint starts as "New" at (0, 0). Because it becomes selected, its Position
            // is recomputed from its grid cell on the next pass.
            EditLocation newLoc = new EditLocation("New", new Vector2(0.0f, 0.0f));
            ld.mWaypointsList.Add(newLoc);

            WayPointItem item = new WayPointItem(newLoc);
            mWaypointItemList.Add(item);

            AddWayPointMarker(item);

            mSelectedWaypoint = item;
            // A huge scroll value moves the list to its end, where the new item was appended.
            mWayPointScrollBarPos = new Vector2(0, int.MaxValue);
        }
    }

    private void MoveUpWayPointButton(LevelDesigner ld)
    {
        if (mSelectedWaypoint != null && GUILayout.Button("MoveUp"))
        {
            RouteEngine.Location loc = (mSelectedWaypoint as WayPointItem).mObject;
            // Moves the item one slot toward the front, clamped at 0: an item at index 2 is
            // removed and reinserted at 1, while one at index 0 stays. The wrapper list uses the
            // same index, which relies on both lists sharing one order.
            int index = ld.mWaypointsList.IndexOf(loc) - 1;
            if (index < 0) index = 0;

            ld.mWaypointsList.Remove(loc);
            ld.mWaypointsList.Insert(index, loc);

            //Update list of waypoints
            mWaypointItemList.Remove(mSelectedWaypoint);
            mWaypointItemList.Insert(index, mSelectedWaypoint);
        }
    }

    private void MoveDownWayPointButton(LevelDesigner ld)
    {
        if (mSelectedWaypoint != null && GUILayout.Button("MoveDown"))
        {
            RouteEngine.Location loc = (mSelectedWaypoint as WayPointItem).mObject;
            int index = ld.mWaypointsList.IndexOf(loc) + 1;
            // At the last index the target would equal Count, so it is pulled back and the item
            // stays put. Otherwise, for example from index 1 of four items, it is removed and
            // reinserted at 2.
            if (index == ld.mWaypointsList.Count) index--;

            ld.mWaypointsList.Remove(loc);
            ld.mWaypointsList.Insert(index, loc);

            //Update list of waypoints
            mWaypointItemList.Remove(mSelectedWaypoint);
            mWaypointItemList.Insert(index, mSelectedWaypoint);
        }
    }

    private void DeleteWayPointButton(LevelDesigner ld)
    {
        if (mSelectedWaypoint != null && GUILayout.Button("Delete"))
        {
            WayPointItem item = mSelectedWaypoint as WayPointItem;

            // The location leaves both lists before its connections are removed, and its marker is
            // destroyed afterwards. Clearing the selection stops the GUI from reading the deleted
            // item.
            ld.mWaypointsList.Remove(item.mObject);
            mWaypointItemList.Remove(mSelectedWaypoint);
            DeleteConnectionsToWayPoint(ld, item);

            item.Destroy();

            mSelectedWaypoint = null;
        }
    }

    //Connection GUI
    private void NewConnectionButton(LevelDesigner ld)
    {
        if (GUILayout.Button("New"))
        {
            // New connections start with no ends and weight 0; DrawConnectionGUI's pickers set the
            // ends.
            EditConnection newConnection = new EditConnection(null, null, 0);
            ld.mConnectionsList.Add(newConnection);

            ConnectionItem connectionItem = new ConnectionItem(newConnection);
            mConnectionList.Add(connectionItem);

            AddConnection(connectionItem);

            mSelectedConnection = connectionItem;
            mConnectionScrollBarPos = new Vector2(0, int.MaxValue);
        }
    }

    private void DeleteConnectionButton(LevelDesigner ld)
    {
        if (mSelectedConnection != null && GUILayout.Button("Delete"))
        {
            ConnectionItem item = mSelectedConnection as ConnectionItem;

            ld.mConnectionsList.Remove(item.mObject);
            mConnectionList.Remove(mSelectedConnection);

            item.Destroy();

            mSelectedConnection = null;
        }
    }

    private void MoveUpConnectionButton(LevelDesigner ld)
    {
        if (mSelectedConnection != null && GUILayout.Button("MoveUp"))
        {
            RouteEngine.Connection loc = (mSelectedConnection as ConnectionItem).mObject;
            // Same clamped one-slot move as for waypoints, applied to both connection lists.
            int index = ld.mConnectionsList.IndexOf(loc) - 1;
            if (index < 0) index = 0;

            ld.mConnectionsList.Remove(loc);
            ld.mConnectionsList.Insert(index, loc);

            //Update list of connections
            mConnectionList.Remove(mSelectedConnection);
            mConnectionList.Insert(index, mSelectedConnection);
        }
    }

    private void MoveDownConnectionButton(LevelDesigner ld)
    {
        if (mSelectedConnection != null && GUILayout.Button("MoveDown"))
        {
            RouteEngine.Connection loc = (mSelectedConnection as ConnectionItem).mObject;
            int index = ld.mConnectionsList.IndexOf(loc) + 1;
            if (index == ld.mConnectionsList.Count) index--;

            ld.mConnectionsList.Remove(loc);
            ld.mConnectionsList.Insert(index, loc);

            //Update list of connections
            mConnectionList.Remove(mSelectedConnection);
            mConnectionList.Insert(index, mSelectedConnection);
        }
    }

    void DeleteConnectionsToWayPoint(LevelDesigner ld, WayPointItem wayPoint)
    {
        // Matches are gathered first and removed in a second loop, because removing from an
        // ArrayList while enumerating it throws InvalidOperationException. A connection is removed
        // when either end is the waypoint's location object.
        ArrayList toRemove = new ArrayList();

        //Determine which connections we need to remove
        foreach (object item in mConnectionList)
        {
            ConnectionItem ci = item as ConnectionItem;

            if (ci.mObject.A == wayPoint.mObject ||
                ci.mObject.B == wayPoint.mObject)
            {
                toRemove.Add(item);
            }
        }

        //Remove the connection objects
        foreach (object item in toRemove)
        {
            ConnectionItem ci = item as ConnectionItem;
            ci.Destroy();
            mConnectionList.Remove(item);
            ld.mConnectionsList.Remove(ci.mObject);
        }
    }

    public void DrawWaypointsText(LevelDesigner ld)
    {
        foreach (WayPointItem item in mWaypointItemList)
        {
            if (item.mWayPointMarker != null)
            {
                // Flips the marker's world y back to the y-down layout, converts it to tool screen
                // space with the designer's vertical resolution, and labels the marker with its
                // identifier.
                Vector2 screenPos = GuiUtils.ConvertToToolPosition(new Vector2(item.mWayPointMarker.transform.position.x, -item.mWayPointMarker.transform.position.y), ld.Resolution.y);

                GUI.Button(new Rect(screenPos.x, screenPos.y, 25.0f, 25.0f), item.mObject.Identifier);
            }
        }
    }

    private void DrawConnectionGUI(LevelDesigner ld)
    {
        int leftMargin = 125;

        GUILayout.BeginArea(new Rect(ld.DockingPoint.x + 20, ld.DockingPoint.y + 155 + 200, leftMargin, 550.0f));
        mConnectionScrollBarPos = GUILayout.BeginScrollView(mConnectionScrollBarPos, false, true, GUILayout.Width(90), GUILayout.Height(200));
        mSelectedConnection = SelectList.CreateSelectList(mConnectionList, mSelectedConnection, SelectList.RegStyle, SelectList.SelectedStyle);
        GUILayout.EndScrollView();
        GUILayout.EndArea();

        //Draw the second stack
        if (mSelectedConnection != null)
        {
            ConnectionItem connection = mSelectedConnection as ConnectionItem;
            object selectedDest = null;
            int width = 55;

            // The pickers use a fixed y of 355 rather than an offset from DockingPoint.y.
            GUILayout.BeginArea(new Rect(ld.DockingPoint.x + leftMargin, 355, 200.0f, 550.0f));

            mWayPointScrollBarPosA = GUILayout.BeginScrollView(mWayPointScrollBarPosA, false, true, GUILayout.Width(width), GUILayout.Height(200));
            // A pick equal to the other end is ignored, so a connection never joins a waypoint to
            // itself; a null pick leaves the end unchanged.
            selectedDest = SelectList.CreateSelectList(ld.mWaypointsList, connection.mObject.A, SelectList.RegStyle, SelectList.SelectedStyle);
            if (selectedDest != null && selectedDest != connection.mObject.B) connection.mObject.SetA = selectedDest as EditLocation;
            GUILayout.EndScrollView();

            GUILayout.EndArea();

            GUILayout.BeginArea(new Rect(ld.DockingPoint.x + leftMargin + width, 355, 200.0f, 550.0f));

            mWayPointScrollBarPosB = GUILayout.BeginScrollView(mWayPointScrollBarPosB, false, true, GUILayout.Width(width), GUILayout.Height(200));
            selectedDest = SelectList.CreateSelectList(ld.mWaypointsList, connection.mObject.B, SelectList.RegStyle, SelectList.SelectedStyle);
            if (selectedDest != null && selectedDest != connection.mObject.A) connection.mObject.SetB = selectedDest as EditLocation;
            GUILayout.EndScrollView();

            GUILayout.EndArea();

            //Update the line renderer
            connection.UpdatePosition();
        }

        GUILayout.BeginArea(new Rect(ld.DockingPoint.x, ld.DockingPoint.y + 155 + 200 + 200, 200.0f, 550.0f));

        // All four helpers are called on every pass; Delete and the move buttons draw only when a
        // connection is selected, since each checks the selection first.
        NewConnectionButton(ld);        
        DeleteConnectionButton(ld);
        MoveUpConnectionButton(ld);
        MoveDownConnectionButton(ld);

        GUILayout.EndArea();
    }
}
