/*
 * Edits the level's starting resources, time limit and timer sound threshold as text. EnterState
 * copies the seven designer values into a table of strings, DrawGUI lets each one be edited, and
 * Update parses them back into the designer each frame.
 */
#region Using Directives

using UnityEngine;
using System.Collections;
using System;

#endregion

public class StartingResourcesState : LevelDesigner.ILevelDesignerState {

    /// <summary>
    /// Holds the text for each value, keyed by its label; the keys must match those used in Update
    /// and EnterState.
    /// </summary>
    private Hashtable mResTable = new Hashtable();
	
	public void Update( LevelDesigner ld )
	{
		// Text that is not a whole number (empty or with a decimal point) keeps the current value.
		ld.mGold = ToIntOrCurrent(mResTable["Gold"], ld.mGold);
        ld.mStones = ToIntOrCurrent(mResTable["Stones"], ld.mStones);
        ld.mJoy = ToIntOrCurrent(mResTable["Joy"], ld.mJoy);
        ld.mBuilders = ToIntOrCurrent(mResTable["Builders"], ld.mBuilders);
        ld.mPriests = ToIntOrCurrent(mResTable["Priests"], ld.mPriests);
        ld.mTime = ToIntOrCurrent(mResTable["LevelTimeInSecond"], ld.mTime);
        ld.mTimerSoundThreshold = ToIntOrCurrent(mResTable["TimerSoundThreshold"], ld.mTimerSoundThreshold);		
	}

    /// <summary>
    /// Returns the parsed text, or current if it does not parse: "250" gives 250, while a missing
    /// key gives null, which keeps current.
    /// </summary>
    private static int ToIntOrCurrent(object text, int current)
    {
        int result;
        return int.TryParse(text as string, out result) ? result : current;
    }

    public void DrawGUI(LevelDesigner ld)
    {
        GUILayout.BeginArea(new Rect(ld.DockingPoint.x + 20, ld.DockingPoint.y + 105, 250, 550));
        BldldResourceGUI("Gold");
        BldldResourceGUI("Stones");
        BldldResourceGUI("Joy");
        BldldResourceGUI("Builders");
        BldldResourceGUI("Priests");
        BldldResourceGUI("LevelTimeInSecond");
        BldldResourceGUI("TimerSoundThreshold");
        GUILayout.EndArea();
    }

    private void BldldResourceGUI(string key)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label(key + ": ");
		// Filtering before and after the text field means only filtered text is kept in the table,
		// whatever was typed.
		mResTable[key] = StringUtils.ClearNonNumericInString(mResTable[key] as string);
        mResTable[key] = GUILayout.TextField(mResTable[key] as string);
        mResTable[key] = StringUtils.ClearNonNumericInString(mResTable[key] as string);
        GUILayout.EndHorizontal();
    }

    public void EnterState(LevelDesigner ld)
    {
        mResTable["Gold"] = ld.mGold.ToString();
        mResTable["Stones"] = ld.mStones.ToString();
        mResTable["Joy"] = ld.mJoy.ToString();
        mResTable["Builders"] = ld.mBuilders.ToString();
        mResTable["Priests"] = ld.mPriests.ToString();
        mResTable["LevelTimeInSecond"] = ld.mTime.ToString();
        mResTable["TimerSoundThreshold"] = ld.mTimerSoundThreshold.ToString();
    }

    public void LeaveState(LevelDesigner ld)
    {

    }

} // End of class StartingResourcesState
