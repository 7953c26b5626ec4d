/// <summary>
/// Portrait over the dialog box; the value indexes ScenarioDisplay.mTopSpriteNames.
/// </summary>
public enum DialogCharacter
{
    None = 0,
    Character1 = 1,
    Character2 = 2,
}
