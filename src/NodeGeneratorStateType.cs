/// <summary>
/// Four generator states, with Cursor first and so the default value 0.
/// </summary>
public enum NodeGeneratorStateType
{
    Cursor,
    UnderConstruction,
    Work,
    Locked
}
