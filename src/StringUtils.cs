using System;
using UnityEngine;
using System.Collections.Generic;

public static class StringUtils {
    /// <summary>
    /// Keeps digits and every '.', dropping signs. "-1.2.3x" becomes "1.2.3", which need not parse
    /// as a number.
    /// </summary>
    public static string ClearNonNumericInString(string s)
    {
        string temp = string.Empty;
        foreach (char c in s)
        {
            if ((c >= '0' && c <= '9') || c == '.')
                temp += c;
        }
        return temp;
    }

    /// <summary>
    /// Keeps digits only, so "-12a3" becomes "123".
    /// </summary>
    public static string ClearNonIntegerInString(string s)
    {
        string temp = string.Empty;
        foreach (char c in s)
        {
            if ((c >= '0' && c <= '9'))
                temp += c;
        }
        return temp;
    }

    /// <summary>
    /// Auto creates newline characters for the Textmesh element so that 
    /// the text wraps after a specified maximum width.
    /// <para>Wrapping is done on a per word basis. New lines will be created if 
    /// necessary. 'tm' is the target TextMesh, 'maxWidth' is the maximum width
    /// in units of the Text image.</para>
    /// </summary>
    public static void WrapText(TextMesh tm, float maxWidth)
    {
        MeshRenderer mr = tm.GetComponent<MeshRenderer>();

        string myText = tm.text;
        if (myText.Length == 0) // empty strings break the wrapping function
            return;

        // Splits on single spaces. Doubled spaces give empty words, and existing line breaks stay
        // inside words.
        string[] words = myText.Split(' '); // array created from text
        List<string> lines = new List<string>(); // will hold wrapped lines

        // We go through each word and check if we can fit it into the 'currentline'. 
        // We add a word at a time until it won't fit anymore and then try 
        // the next line until we're out of space or words.
        string currentLine = string.Empty;

        foreach (string word in words)
        {
            // Measures by writing the candidate line into the TextMesh and reading the renderer's
            // bounds, so the text is overwritten until the end.
            tm.text = currentLine + " " + word;
            float width = mr.bounds.size.x;
            if (width > maxWidth)
            {
                // Only finished lines get '\n'; the last line has none.
                lines.Add(currentLine + '\n');
                currentLine = string.Empty;
            }

            if (!string.IsNullOrEmpty(currentLine))
                currentLine += " " + word;
            else
                currentLine += word;

        }

        if (!string.IsNullOrEmpty(currentLine))
            lines.Add(currentLine);

        tm.text = string.Empty;
        foreach (string line in lines)
            tm.text += line;
    }
}
