using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Asks the device how much memory is free; the native symbol is linked only into iOS builds.
/// </summary>
public class MemoryBinding
{
// This is the equivalent of the externC section in native code.
// Source will be compileted with C style linkage.
// The name must match the method name used in the native plugin and must
// not be mangled.
// "__Internal" tells Unity to look for the symbol in the executable itself,
// which is required for static libraries.

	[DllImport("__Internal")]
	private static extern long _GetAvailableMemory();
	/// <summary>
	/// Free memory in bytes.
	/// </summary>
	public static long AvailableMemory
	{
		[System.Security.SecurityCritical]
		get
		{
			// Any other platform reports 0 without touching the native call.
			if(Application.platform == RuntimePlatform.IPhonePlayer)
				return _GetAvailableMemory();
			return 0;
		}
	}
}
