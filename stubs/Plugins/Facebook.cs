// Stands in for the iOS social-network plug-in (FacebookBinding, SocialNetworkingManager): a local sign-in as the user named by the SOCIAL_USER setting.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Prints each call. Answers come back later through the SocialNetworkingManager events, on a
/// following frame. With SOCIAL_USER unset, login fails.
/// </summary>
public static class FacebookBinding
{
	// The local user's fixed account id.
	private const string LocalUserId = "1";

	private static bool sLoggedIn;

	public static void init(string appId)
	{
		Debug.Log("FacebookBinding.init(" + appId + ")");
	}

	public static bool isLoggedIn()
	{
		return sLoggedIn;
	}

	public static void login()
	{
		Debug.Log("FacebookBinding.login()");
		if (string.IsNullOrEmpty(LocalUser()))
		{
			SocialNetworkingManager.Later(delegate { SocialNetworkingManager.RaiseLoginFailed("no local user: SOCIAL_USER is not set"); });
			return;
		}
		SocialNetworkingManager.Later(delegate
		{
			sLoggedIn = true;
			SocialNetworkingManager.RaiseLogin();
		});
	}

	public static void logout()
	{
		Debug.Log("FacebookBinding.logout()");
		sLoggedIn = false;
	}

	public static void postMessage(string message)
	{
		Debug.Log("FacebookBinding.postMessage(" + message + ")");
		if (!sLoggedIn)
		{
			SocialNetworkingManager.Later(delegate { SocialNetworkingManager.RaisePostFailed("not logged in"); });
			return;
		}
		SocialNetworkingManager.Later(delegate { SocialNetworkingManager.RaisePost(); });
	}

	/// <summary>
	/// Answers "me" with a Hashtable holding the local user's "id" and "first_name".
	/// </summary>
	public static void graphRequest(string path, string httpMethod, Hashtable parameters)
	{
		Debug.Log("FacebookBinding.graphRequest(" + path + ", " + httpMethod + ")");
		if (!sLoggedIn || path != "me")
		{
			SocialNetworkingManager.Later(delegate { SocialNetworkingManager.RaiseCustomRequestFailed(sLoggedIn ? "unknown request: " + path : "not logged in"); });
			return;
		}
		Hashtable me = new Hashtable();
		me["id"] = LocalUserId;
		me["first_name"] = LocalUser();
		SocialNetworkingManager.Later(delegate { SocialNetworkingManager.RaiseReceivedCustomRequest(me); });
	}

	private static string LocalUser()
	{
		return Environment.GetEnvironmentVariable("SOCIAL_USER");
	}
}

/// <summary>
/// Raises the social answers as static events, on the main thread.
/// </summary>
public class SocialNetworkingManager : MonoBehaviour
{
	public static event Action facebookLogin;
	public static event Action<string> facebookLoginFailed;
	public static event Action<object> facebookReceivedCustomRequest;
	public static event Action<string> facebookCustomRequestFailed;
	public static event Action facebookPost;
	public static event Action<string> facebookPostFailed;

	/// <summary>
	/// Runs raise on the next frame, from a live manager; one is made if none exists.
	/// </summary>
	internal static void Later(Action raise)
	{
		SocialNetworkingManager[] managers = FindObjectsOfType(typeof(SocialNetworkingManager)) as SocialNetworkingManager[];
		SocialNetworkingManager manager;
		if (managers.Length > 0)
		{
			manager = managers[0];
		}
		else
		{
			GameObject go = new GameObject("SocialNetworkingManager");
			DontDestroyOnLoad(go);
			manager = go.AddComponent<SocialNetworkingManager>();
		}
		manager.StartCoroutine(RaiseNextFrame(raise));
	}

	private static IEnumerator RaiseNextFrame(Action raise)
	{
		yield return null;
		raise();
	}

	internal static void RaiseLogin()
	{
		if (facebookLogin != null)
		{
			facebookLogin();
		}
	}

	internal static void RaiseLoginFailed(string error)
	{
		if (facebookLoginFailed != null)
		{
			facebookLoginFailed(error);
		}
	}

	internal static void RaiseReceivedCustomRequest(object result)
	{
		if (facebookReceivedCustomRequest != null)
		{
			facebookReceivedCustomRequest(result);
		}
	}

	internal static void RaiseCustomRequestFailed(string error)
	{
		if (facebookCustomRequestFailed != null)
		{
			facebookCustomRequestFailed(error);
		}
	}

	internal static void RaisePost()
	{
		if (facebookPost != null)
		{
			facebookPost();
		}
	}

	internal static void RaisePostFailed(string error)
	{
		if (facebookPostFailed != null)
		{
			facebookPostFailed(error);
		}
	}
}
