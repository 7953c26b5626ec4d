// Stands in for the iOS native-UI plug-in (EtceteraBinding, EtceteraManager): activity views and alerts print to the log, and the host answers an alert.
using System;
using UnityEngine;

public static class EtceteraBinding
{
	public static void showActivityView()
	{
		Debug.Log("[activity view] shown");
	}

	public static void hideActivityView()
	{
		Debug.Log("[activity view] hidden");
	}

	public static void showBezelActivityViewWithLabel(string label)
	{
		Debug.Log("[activity view] shown: " + label);
	}

	public static void showAlertWithTitleMessageAndButton(string title, string message, string button)
	{
		EtceteraManager.AlertShown();
		Debug.Log("[alert] " + title + ": " + message + " [" + button + "]");
	}

	public static void showAlertWithTitleMessageAndButtons(string title, string message, string button1, string button2)
	{
		EtceteraManager.AlertShown();
		Debug.Log("[alert] " + title + ": " + message + " [" + button1 + "] [" + button2 + "]");
	}
}

public class EtceteraManager : MonoBehaviour
{
	/// <summary>
	/// Passes the title of the button clicked; the click closes the alert.
	/// </summary>
	public static event Action<string> alertButtonClicked;

	private static bool sAlertShown;

	internal static void AlertShown()
	{
		sAlertShown = true;
	}

	/// <summary>
	/// Stand-in only: the host's "alert TITLE" command, a click on the alert's button of that title.
	/// </summary>
	public static void AnswerAlert(string buttonTitle)
	{
		if (!sAlertShown)
		{
			Debug.Log("[alert] none is showing");
			return;
		}
		sAlertShown = false;
		Debug.Log("[alert] clicked: " + buttonTitle);
		if (alertButtonClicked != null)
		{
			alertButtonClicked(buttonTitle);
		}
	}
}
