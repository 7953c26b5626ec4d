/// <summary>
/// The four isometric facings of a character; Notdefined until it first moves. Saved by name.
/// </summary>
public enum CharacterDirection
{
    Top_Left,
    Top_Right,
    Bottom_Left,
    Bottom_Right,
    Notdefined,
}
