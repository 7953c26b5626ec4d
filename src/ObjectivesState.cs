/*
 * Edits the level's objectives: a list of wrappers mirrors the designer's objective list in the
 * same order, and the picked objective's description and required counts are edited in place.
 * EnterState rebuilds the wrappers. DrawGUI draws the list, the New, MoveUp, MoveDown and Delete
 * buttons and the field panel, and each button applies its change to both lists at once. Update
 * and LeaveState do nothing, so all edits happen while drawing.
 */
#region Using Directives

using UnityEngine;
using System.Collections.Generic;

#endregion

public class ObjectivesState : LevelDesigner.ILevelDesignerState {

    /// <summary>
    /// Wraps an Objective for the select list; ToString returns its description, so editing the
    /// Desc field renames the entry.
    /// </summary>
    public class ObjectiveItem
    {
        public Objective mObject;
        public ObjectiveItem(Objective o)
        {
            mObject = o;
        }

        public override string ToString()
        {
            return mObject.Description;
        }
    }

    /// <summary>
    /// Kept index for index with the designer's list. The move buttons rely on this, taking an
    /// index from one list and using it on both.
    /// </summary>
    private List<ObjectiveItem> mObjectiveList = new List<ObjectiveItem>();

    /// <summary>
    /// The picked ObjectiveItem, typed as object because the select list returns one; null when
    /// nothing is picked.
    /// </summary>
    private object mSelectedObjective;

    private Vector2 mScrollBarPos = new Vector2(0.0f, 0.0f);
    private Vector2 mObjectiveScrollBarPos = new Vector2(0.0f, 0.0f);
	
	public void Update( LevelDesigner ld )
	{
		
	}

    /// <summary>
    /// Adds an objective described as New to the end of both lists and picks it, so its fields open
    /// at once.
    /// </summary>
    void NewObjectiveButton(LevelDesigner ld)
    {
        if (GUILayout.Button("New"))
        {
            Objective obj = new Objective();
            obj.Description = "New";
            ld.mObjectiveList.Add(obj);

            ObjectiveItem item = new ObjectiveItem(obj);
            mObjectiveList.Add(item);
            mSelectedObjective = item;
        }
    }

    /// <summary>
    /// Moves the picked objective one place earlier: index 2 becomes 1, while the first item gets 0
    /// and is put back where it was. Removing before inserting is harmless because the target slot
    /// lies before the removed one.
    /// </summary>
    void MoveUpObjectiveButton(LevelDesigner ld)
    {
        if (mSelectedObjective != null)
        {
            if (GUILayout.Button("MoveUp"))
            {
                ObjectiveItem item = mSelectedObjective as ObjectiveItem;
                Objective obj = item.mObject;
                int index = ld.mObjectiveList.IndexOf(obj) - 1;
                if (index < 0)
                {
                    index = 0;
                }
                ld.mObjectiveList.Remove(obj);
                ld.mObjectiveList.Insert(index, obj);
                mObjectiveList.Remove(item);
                mObjectiveList.Insert(index, item);
            }
        }
    }

    /// <summary>
    /// Moves the picked objective one place later, taking the target index before removal. In [A,
    /// B, C], B gets 2; removal gives [A, C], and inserting at 2 gives [A, C, B]. For the last item
    /// the index equals Count and is stepped back, so the item is reinserted at the end.
    /// </summary>
    void MoveDownObjectiveButton(LevelDesigner ld)
    {
        if (mSelectedObjective != null)
        {
            if (GUILayout.Button("MoveDown"))
            {
                ObjectiveItem item = mSelectedObjective as ObjectiveItem;
                Objective obj = item.mObject;
                int index = ld.mObjectiveList.IndexOf(obj) + 1;
                if (index == ld.mObjectiveList.Count)
                {
                    index--;
                }
                ld.mObjectiveList.Remove(obj);
                ld.mObjectiveList.Insert(index, obj);
                mObjectiveList.Remove(item);
                mObjectiveList.Insert(index, item);
            }
        }
    }

    /// <summary>
    /// Removes the picked objective from both lists and clears the pick, which hides the field
    /// panel.
    /// </summary>
    void DeleteObjectiveButton(LevelDesigner ld)
    {
        if (mSelectedObjective != null)
        {
            if (GUILayout.Button("Delete"))
            {
                ld.mObjectiveList.Remove((mSelectedObjective as ObjectiveItem).mObject);
                mObjectiveList.Remove(mSelectedObjective as ObjectiveItem);
                mSelectedObjective = null;
            }
        }
    }

    public void DrawGUI(LevelDesigner ld)
    {
        GUILayout.BeginArea(new Rect(ld.DockingPoint.x, ld.DockingPoint.y + 140, 125, 600));
		mObjectiveScrollBarPos = GUILayout.BeginScrollView(mObjectiveScrollBarPos, false, true, GUILayout.Width(125), GUILayout.Height(200));
        mSelectedObjective = SelectList.CreateSelectList(mObjectiveList, mSelectedObjective, SelectList.RegStyle, SelectList.SelectedStyle);
        GUILayout.EndScrollView();

        // The buttons are drawn after the list, so a pick made in this pass is the one they act
        // on.
        NewObjectiveButton(ld);
        MoveUpObjectiveButton(ld);
        MoveDownObjectiveButton(ld);
        DeleteObjectiveButton(ld);
        GUILayout.EndArea();

        // Each field writes its value straight back to the objective on every GUI pass, so there
        // is no separate apply step.
        if (mSelectedObjective != null)
        {
            GUILayout.BeginArea(new Rect(ld.DockingPoint.x + 125, ld.DockingPoint.y + 80, 200, 700));
            Objective obj = (mSelectedObjective as ObjectiveItem).mObject;

			mScrollBarPos = GUILayout.BeginScrollView(mScrollBarPos, false, true, GUILayout.Width(200), GUILayout.Height(580));
			
			
            obj.Description = GuiUtils.BuildTextLabelPair("Desc", obj.Description);
			
            obj.RequiredGold = BuildTextLabelPairPinkIfNotZero("Gold", "RequiredGold", obj.RequiredGold);
            obj.RequiredStone = BuildTextLabelPairPinkIfNotZero("Stones", "RequiredStone", obj.RequiredStone);
            obj.RequiredJoy = BuildTextLabelPairPinkIfNotZero("Joy", "RequiredJoy", obj.RequiredJoy);
            obj.RequiredBuilder = BuildTextLabelPairPinkIfNotZero("Builders", "RequiredBuilder", obj.RequiredBuilder);
            obj.RequiredPriest = BuildTextLabelPairPinkIfNotZero("Priests", "RequiredPriest", obj.RequiredPriest);
            obj.RequiredMarket = BuildTextLabelPairPinkIfNotZero("Market", "RequiredMarket", obj.RequiredMarket);
            obj.RequiredPort = BuildTextLabelPairPinkIfNotZero("Port", "RequiredPort", obj.RequiredPort);
            obj.RequiredSpecialBuilding = BuildTextLabelPairPinkIfNotZero("Special Building", "RequiredPyramid", obj.RequiredSpecialBuilding);
            obj.RequiredQuarry = BuildTextLabelPairPinkIfNotZero("Quarry", "RequiredQuarry", obj.RequiredQuarry);
            obj.RequiredTemple = BuildTextLabelPairPinkIfNotZero("Temple", "RequiredTemple", obj.RequiredTemple);

            obj.RequiredHouseLevel1_0 = BuildTextLabelPairPinkIfNotZero("HouseLevel1_0", "RequiredHouseLevel1_0", obj.RequiredHouseLevel1_0);
            obj.RequiredHouseLevel1_1 = BuildTextLabelPairPinkIfNotZero("HouseLevel1_1", "RequiredHouseLevel1_1", obj.RequiredHouseLevel1_1);
            obj.RequiredHouseLevel1_2 = BuildTextLabelPairPinkIfNotZero("HouseLevel1_2", "RequiredHouseLevel1_2", obj.RequiredHouseLevel1_2);
            obj.RequiredHouseLevel1_3 = BuildTextLabelPairPinkIfNotZero("HouseLevel1_3", "RequiredHouseLevel1_3", obj.RequiredHouseLevel1_3);

            obj.RequiredHouseLevel2_0 = BuildTextLabelPairPinkIfNotZero("HouseLevel2_0", "RequiredHouseLevel2_0", obj.RequiredHouseLevel2_0);
            obj.RequiredHouseLevel2_1 = BuildTextLabelPairPinkIfNotZero("HouseLevel2_1", "RequiredHouseLevel2_1", obj.RequiredHouseLevel2_1);
            obj.RequiredHouseLevel2_2 = BuildTextLabelPairPinkIfNotZero("HouseLevel2_2", "RequiredHouseLevel2_2", obj.RequiredHouseLevel2_2);
            obj.RequiredHouseLevel2_3 = BuildTextLabelPairPinkIfNotZero("HouseLevel2_3", "RequiredHouseLevel2_3", obj.RequiredHouseLevel2_3);

            obj.RequiredHouseLevel3_0 = BuildTextLabelPairPinkIfNotZero("HouseLevel3_0", "RequiredHouseLevel3_0", obj.RequiredHouseLevel3_0);
            obj.RequiredHouseLevel3_1 = BuildTextLabelPairPinkIfNotZero("HouseLevel3_1", "RequiredHouseLevel3_1", obj.RequiredHouseLevel3_1);
            obj.RequiredHouseLevel3_2 = BuildTextLabelPairPinkIfNotZero("HouseLevel3_2", "RequiredHouseLevel3_2", obj.RequiredHouseLevel3_2);
            obj.RequiredHouseLevel3_3 = BuildTextLabelPairPinkIfNotZero("HouseLevel3_3", "RequiredHouseLevel3_3", obj.RequiredHouseLevel3_3);

            obj.RequiredFountain = BuildTextLabelPairPinkIfNotZero("Fountain", "RequiredFountain", obj.RequiredFountain);
            obj.RequiredIncense_Offering = BuildTextLabelPairPinkIfNotZero("Incense Offering", "RequiredIncense_Offering", obj.RequiredIncense_Offering);
            obj.RequiredObelisk = BuildTextLabelPairPinkIfNotZero("Obelisk", "RequiredObelisk", obj.RequiredObelisk);
            obj.RequiredRa_Eye = BuildTextLabelPairPinkIfNotZero("Ra Eye", "RequiredRa_Eye", obj.RequiredRa_Eye);
            obj.RequiredStatue = BuildTextLabelPairPinkIfNotZero("Statue", "RequiredStatue", obj.RequiredStatue);
            obj.RequiredTree = BuildTextLabelPairPinkIfNotZero("Tree", "RequiredTree", obj.RequiredTree);

            GUILayout.EndScrollView();
            GUILayout.EndArea();
        }
    }

    /// <summary>
    /// A non-zero value is drawn in magenta so that active requirements stand out. Clearing the
    /// field gives empty text, which reads as zero.
    /// </summary>
    private static int BuildTextLabelPairPinkIfNotZero(string labelname, string key, int val)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label(labelname + ": ");

        // The previous GUI colour is restored after the text field, so only this field is tinted.
        Color colorbak = GUI.color;
        if (val != 0)
        {
            GUI.color = new Color(1.0f, 0.0f, 1.0f, 1.0f);
        }
        string newval = GUILayout.TextField(val.ToString());
        // When the filtered text fails to parse, TryParse sets val to 0, so any text that is not a
        // whole number counts as zero. The tint follows the incoming value, so a newly typed
        // non-zero value turns magenta on the next pass.
        int.TryParse(StringUtils.ClearNonNumericInString(newval), out val);
        GUI.color = colorbak;
        GUILayout.EndHorizontal();

        return val;
    }

    /// <summary>
    /// Drops the pick and rebuilds the wrappers in the designer's order.
    /// </summary>
    public void EnterState(LevelDesigner ld)
    {
        mSelectedObjective = null;
        mObjectiveList.Clear();

        foreach (object o in ld.mObjectiveList)
        {
            Objective obj = o as Objective;
            ObjectiveItem item = new ObjectiveItem(obj);
            mObjectiveList.Add(item);
        }
    }

    public void LeaveState(LevelDesigner ld)
    {

    }
} // End of class ObjectivesState
