// Stand-in for Steamworks.NET's SteamAPI, AppId_t and version checks (store service): a store that has not been paid unless a test sets it owned.
namespace Steamworks
{
    public struct AppId_t
    {
        public readonly uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }
    }

    public static class SteamAPI
    {
        private static bool _owned;

        internal static bool IsRunning { get; private set; }

        public static void SetOwnedForTest(bool owned)
        {
            _owned = owned;
        }

        public static void ResetForTest()
        {
            _owned = false;
            IsRunning = false;
            SteamUserStats.Clear();
        }

        /// <summary>
        /// Ignores appId and returns true unless set owned; Steamworks.NET asks Steam whether the
        /// app must be relaunched.
        /// </summary>
        public static bool RestartAppIfNecessary(AppId_t appId)
        {
            return !_owned;
        }

        public static bool Init()
        {
            IsRunning = _owned;
            return IsRunning;
        }

        public static void Shutdown()
        {
            IsRunning = false;
        }
    }

    public static class Packsize
    {
        public static bool Test()
        {
            return true;
        }
    }

    public static class DllCheck
    {
        public static bool Test()
        {
            return true;
        }
    }
}
