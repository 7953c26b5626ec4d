/*
 * Reports the build type, which the static constructor fixes to Full, with IsFull and IsLite as
 * shortcuts.
 */
using UnityEngine;

public static class AppVersionFlag
{
	public enum ActiveBuild
	{
		Lite,
		Full,
	}
	
	private static readonly ActiveBuild mBuildFlag;
	
	public static ActiveBuild ActiveBuildType { get { return mBuildFlag; } }
	public static bool IsFull { get { return mBuildFlag == ActiveBuild.Full; } }
	public static bool IsLite { get { return mBuildFlag == ActiveBuild.Lite; } }

	static AppVersionFlag()
	{
		mBuildFlag = ActiveBuild.Full;
	}
}
