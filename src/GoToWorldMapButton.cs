/*
 * Plays the menu click sound and loads the world map through LoadLevelHelper. The attribute
 * requires a Button on the same object.
 */
using UnityEngine;

[RequireComponent (typeof(Button))]
public class GoToWorldMapButton : MonoBehaviour
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
    public void OnButtonClicked()
    {
        AudioManager.PlaySFX( "01_menu_click" );

        LoadLevelHelper.LoadWorldMap();
    }
}
