using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Asks the device for its language; the native symbol is linked only into iOS builds.
/// </summary>
public class LanguageBinding
{
// This is the equivalent of the externC section in native code.
// Source will be compileted with C style linkage.
// The name must match the method name used in the native plugin and must
// not be mangled.
// "__Internal" tells Unity to look for the symbol in the executable itself,
// which is required for static libraries.

	[DllImport("__Internal")]
	private static extern string _GetDefaultLanguage();
	/// <summary>
	/// A SystemLanguage name such as "English" or "French", the column name of Configs/Local.
	/// </summary>
	[System.Security.SecurityCritical]
	public static string GetDefaultLanguage()
	{
		// Any other platform plays in English without touching the native call.
		if(Application.platform == RuntimePlatform.IPhonePlayer)
			return _GetDefaultLanguage();
		return SystemLanguage.English.ToString();
	}
}
