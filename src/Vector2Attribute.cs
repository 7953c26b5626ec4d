using UnityEngine;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

/*  
Format used for each Vector : position x = xValue, position y = yValue -> "xValue" + '|' + "yValue"
/*/
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public sealed class Vector2Attribute : Attribute
{
    // In need of more complex save functions
    // (and attribute use='ed' accordingly) 
    public Vector2Attribute()
    {
    }
    
    /// <summary>
    /// The output uses InvariantCulture and a '|' separator. For example, (1.5, -2) becomes
    /// "1.5|-2". This must not contain "=" or ":::", which split the save entries.
    /// </summary>
    public static string Serialize(Vector2 v)
    {
        return v.x.ToString(CultureInfo.InvariantCulture) + '|' + v.y.ToString(CultureInfo.InvariantCulture);
    }
    
    /// <summary>
    /// Expects at least two '|'-separated parts. With fewer, indexing throws.
    /// </summary>
    public static Vector2 Deserialize(string s)
    {
        // Create an empty Vector 2
        Vector2 vector;
        vector = new Vector2();
        
        // Split the string in two
        string[] strTemp = s.Split(new char[] { '|' });
        
        vector.x = float.Parse(strTemp[0], CultureInfo.InvariantCulture);
        vector.y = float.Parse(strTemp[1], CultureInfo.InvariantCulture);
        
        return vector;
    }
}
