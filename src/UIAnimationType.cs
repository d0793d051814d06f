/// <summary>
/// Three animation kinds, with Movement first and so the default value 0.
/// </summary>
public enum UIAnimationType
{
    Movement,
    Scale,
    Opacity
}
