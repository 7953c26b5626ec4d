/*
 * Reports whether the graphics device version string starts with "Direct".
 */
using System;
using UnityEngine;

public class GraphicUtils
{
    public static bool IsDirect3D
    {
        get
        {
        	const bool valueToCheckOn = true;
        	var graphicsDeviceVersion = SystemInfo.graphicsDeviceVersion;
			var isDirect3D = graphicsDeviceVersion.StartsWith("Direct");

			// Comparing with the true constant just returns the StartsWith result.
			return isDirect3D == valueToCheckOn;
		}
    }
}
