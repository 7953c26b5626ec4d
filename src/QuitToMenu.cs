using UnityEngine;

/// <summary>
/// The in-game HUD "MENU" button: it pauses the game and opens the pause menu, whose buttons
/// (InGamePauseMenuScript) resume, restart or leave the level.
/// </summary>
[RequireComponent ( typeof ( Button ) )]
public class QuitToMenu : MonoBehaviour
{
    void OnButtonClicked()
    {
        AudioManager.PlaySFX("01_menu_click");

        PauseManager.Instance().ActivatePause();
    }
}
