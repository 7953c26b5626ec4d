/// <summary>
/// Pause menu buttons, top to bottom. The names are the button actions that
/// InGamePauseMenuScript handles.
/// </summary>
public enum PauseButtonItem
{
    Resume = 0,
    Restart = 1,
    World_Map = 2,
    Main_Menu = 3,
}
