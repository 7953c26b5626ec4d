using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Queries the native music player; the native symbol is linked only into iOS builds.
/// </summary>
public class MediaPlayerBinding
{
// This is the equivalent of the externC section in native code.
// Source will be compileted with C style linkage.
// The name must match the method name used in the native plugin and must
// not be mangled.
// "__Internal" tells Unity to look for the symbol in the executable itself,
// which is required for static libraries.

	[DllImport("__Internal")]
	[return: MarshalAs(UnmanagedType.U1)]
	private static extern bool _IsMusicPlaying();
	[System.Security.SecurityCritical]
	public static bool IsMusicPlaying()
	{
		// Any other platform reports false without touching the native call.
		if(Application.platform == RuntimePlatform.IPhonePlayer)
			return _IsMusicPlaying();
		return false;
	}
}
