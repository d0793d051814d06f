namespace CALLENEX
{
    /// <summary>
    /// Target of the `using static CALLENEX.Instance;` lines in the build menu files; nothing in it is used.
    /// </summary>
    public static class Instance
    {
    }
}
