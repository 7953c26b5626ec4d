/*
 * Destroys its GameObject unless the ConfigSwitcher flag is set. Otherwise, on quit it opens the
 * survey URL, or only logs the URL in the editor.
 */
using UnityEngine;

public class SurveyWatchDog : MonoBehaviour
{
	private static readonly string URL = "http://publisher-survey.example/s3/";

	private void Awake()
	{
		if (!ConfigSwitcher.IsPellaRaReviewBuild)
		{
			GameObject.Destroy(this.gameObject);
		}
	}
	
	private void OnApplicationQuit()
	{
		if(!Application.isEditor)
		{
			Application.OpenURL(URL);
		}
		else
		{
			Debug.Log("URL Open: " + URL);
		}
	}
}
