/// <summary>
/// Four animation directions, with Right first and so the default value 0.
/// </summary>
public enum UIAnimationDirectionType
{
    Right,
    Left,
    Top,
    Bottom
}
