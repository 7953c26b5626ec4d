/*
 * Draws vertical lists of clickable entries with Unity's immediate-mode GUI and returns the
 * updated selection, which callers pass back in on the next pass. One overload draws styled
 * buttons that toggle the selection, and the other delegates drawing of each item to a callback.
 */
using System.Collections;
using UnityEngine;

public static class SelectList {
    public static GUIStyle SelectedStyle = new GUIStyle();
    public static GUIStyle RegStyle = new GUIStyle();

    /// <summary>
    /// Prepoulates Unity editor Select Lists with color styles.
    /// </summary>
    public static void SetStyles() 
	{
        SelectedStyle.normal.textColor = Color.green;
        RegStyle.normal.textColor = Color.white;
    }

    public delegate bool OnListItemGUI(object item, bool selected, ICollection list);

    public static object CreateSelectList(ICollection list, object selected, GUIStyle defaultStyle, GUIStyle selectedStyle) {
        foreach (object o in list) 
		{
            // Matching is by reference, so an equal but distinct object, or a boxed value, is
            // never shown as selected.
            if (GUILayout.Button(o.ToString(), selected == o ? selectedStyle : defaultStyle)) 
			{
                // Clicking the selected entry clears the selection.
                if(selected == o) {
                    selected = null;
                } else {
                    selected = o;
                }
            }
            GUILayout.Space(3);
        }
        return selected;
    }

    public static object CreateSelectList(ICollection list, object selected, OnListItemGUI itemHandler) 
	{
        // Iterating a copy lets the handler change list during the loop without breaking the
        // enumeration.
        ArrayList temp = new ArrayList(list);
        foreach (object o in temp) 
		{
            // A true result selects the item, and false for the current selection clears it, so
            // the last true result wins.
            if (itemHandler(o, o == selected, list)) 
			{
                selected = o;
            } 
			else if (selected == o) 
			{
                selected = null;
            }
        }
        return selected;
    }

}
