/*
 * Plays a click and loads the scene named by ScreenName, which defaults to empty and must be set
 * on the component.
 */
using UnityEngine;

[RequireComponent (typeof(Button))]
public class GoToScreenButton : MonoBehaviour
{
    public string ScreenName = string.Empty;

    void OnButtonClicked()
    {
        AudioManager.PlaySFX( "01_menu_click" );

        LoadLevelHelper.LoadLevel( ScreenName );
    }
}
