/// <summary>
/// Node kinds of the config parser: [NAME] starts a section, [END_NAME] ends it, KEY=VALUE lines
/// are values.
/// </summary>
public enum NodeType
{
    Section,
    // The same node as Section; some readers name the start of a section this way.
    Section_begin = Section,
    Section_end,
    Value,
}
