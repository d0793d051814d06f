/// <summary>
/// Two pin directions: In is the default value 0, and Out is 1.
/// </summary>
public enum PinType
{
    In,
    Out
}
