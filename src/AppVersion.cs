/*
 * Holds a global, writable version number that starts at zero.
 */
using UnityEngine;

public static class AppVersion
{
	public static int Version = 0;
}
