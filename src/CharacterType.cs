/// <summary>
/// Kinds of character. Camel and Elephant are the spruced-up workers. Saved by name, so the names
/// must not change.
/// </summary>
public enum CharacterType
{
    CharacterType_Worker,
    CharacterType_Priest,
    CharacterType_Camel,
    CharacterType_Elephant,
    CharacterType_Thief,
    CharacterType_NotDefined,
}
