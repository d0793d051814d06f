/*
 * Carries options handed to a window's Open; isGlobalLock defaults to true.
 */
namespace CALLENEX.UI
{
    public class UIBaseWindowParams
    {
        public bool isGlobalLock = true;
    }
}
