/*
 * Shows a frame count and the loading screen's progress in the attached GUIText, coloured red at
 * zero or less, yellow below 100 and green from 100 up.
 */
using UnityEngine;

public class ProgressTracker : MonoBehaviour
{
    private int nbframes;
    private LoadingScreen mLoadingScreen;
	// Use this for initialization
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
	public void Awake()
	{
	}
	
	void Start()
	{
		if( !guiText )
		{ 
			Debug.Log( "UtilityFramesPerSecond needs a GUIText component!" );
            // Disabling the component stops Update, which would otherwise use the missing GUIText.
            enabled = false;
			return;
		}
		mLoadingScreen = GameObject.Find("LoadingScreen").GetComponent<LoadingScreen>();
	}
	
	void Update()
	{
        float loadingPercentage = mLoadingScreen.GetProgress();
		nbframes++;
		// F2 keeps two decimals, so 42.5 becomes 42.50 followed by a percent sign.
		string result = string.Format("{0:F2} %", loadingPercentage);
		guiText.text = nbframes.ToString()+"   "+result.ToString();
		
		if(loadingPercentage <= 0)
                guiText.material.color = Color.red;
        else if (loadingPercentage < 100)
                    guiText.material.color = Color.yellow;
        else
                guiText.material.color = Color.green;
    }
}
