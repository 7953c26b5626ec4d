/*
 * Immediate-mode GUI helpers that draw a label and a text field in one horizontal row and return
 * the edited value. They also include a scale for positions based on vertical resolution.
 */
using UnityEngine;

public static class GuiUtils {

	/// <summary>
	/// Call this on every OnGUI pass. When the field holds no digits or the number is too large
	/// for an int, the previous value is kept.
	/// </summary>
	public static int BuildTextLabelPair(string key, int val) {
        GUILayout.BeginHorizontal();
        GUILayout.Label(key + ": ");
        // The field shows val on each pass, so callers must pass the returned value back in next
        // time, or edits are lost.
        string buff = GUILayout.TextField(val.ToString());
        int parsed;
        if (int.TryParse(StringUtils.ClearNonNumericInString(buff), out parsed))
            val = parsed;
        GUILayout.EndHorizontal();

		return val;
	}

	/// <summary>
	/// Shows labelname as the label and otherwise parses the same way as the two-argument overload.
	/// </summary>
	public static int BuildTextLabelPair(string labelname, string key, int val) {
        GUILayout.BeginHorizontal();
        GUILayout.Label(labelname + ": ");
        string buff = GUILayout.TextField(val.ToString());
        int parsed;
        if (int.TryParse(StringUtils.ClearNonNumericInString(buff), out parsed))
            val = parsed;
        GUILayout.EndHorizontal();
		
		return val;
	}

	public static string BuildTextLabelPair(string key, string val) {
        GUILayout.BeginHorizontal();
        GUILayout.Label(key + ": ");
        // Any text is accepted here, with no filtering or parsing.
        val = GUILayout.TextField(val);
        GUILayout.EndHorizontal();

		return val;
	}

	public static string BuildTextLabelPair(string key, string val, GUILayoutOption options) {
        GUILayout.BeginHorizontal();
        GUILayout.Label(key + ": ");
		val = GUILayout.TextField(val, options);
        GUILayout.EndHorizontal();
		
		return val;
	}

    public static Vector2 ConvertToToolPosition(Vector2 pos, float yRes)
    {
        // Scales relative to a height of 768: with yRes 1536 the ratio is 2, and (100, 50) becomes
        // (200, 100).
        float ratio = yRes / 768f;
        return pos * ratio;
    }
}
