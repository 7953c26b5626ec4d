using UnityEngine;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

/*  
Format used for each Vector : position x = xValue, position y = yValue -> "xValue" + '|' + "yValue" + '|' + "zValue" 
/*/
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public sealed class Vector3Attribute : Attribute
{
    // In need of more complex save functions
    // (and attribute use='ed' accordingly)
    public Vector3Attribute()
    {
    }
    
    // Split vector3 into x y z
    public static string Serialize(Vector3 v)
    {
       // The output uses InvariantCulture and a '|' separator. For example, (1, 2.5, 0) becomes
       // "1|2.5|0".
       return v.x.ToString(CultureInfo.InvariantCulture) + '|' + v.y.ToString(CultureInfo.InvariantCulture) + '|' + v.z.ToString(CultureInfo.InvariantCulture);
    }
    
    /// <summary>
    /// Expects at least three '|'-separated parts. With fewer, indexing throws.
    /// </summary>
    public static Vector3 Deserialize(string s)
    {
        Vector3 vector;
        vector = new Vector3();
        
        string[] strTemp = s.Split(new char[] { '|' });
        
        vector.x = float.Parse(strTemp[0], CultureInfo.InvariantCulture);
        vector.y = float.Parse(strTemp[1], CultureInfo.InvariantCulture);
        vector.z = float.Parse(strTemp[2], CultureInfo.InvariantCulture);
        
        return vector;
    }
}
