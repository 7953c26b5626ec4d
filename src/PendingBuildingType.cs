/// <summary>
/// Worker actions whose Type is not a build code; each value equals its
/// Character.ActionType.CharacterAction code.
/// </summary>
public enum PendingBuildingType
{
    Repair_Bridge = 6001,
}
