// Stand-in for Steamworks.NET's SteamUserStats (store service): achievements kept in memory while the API runs.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        private static readonly HashSet<string> _unlocked = new HashSet<string>();

        public static IReadOnlyCollection<string> Unlocked => _unlocked;
        internal static void Clear()
        {
            _unlocked.Clear();
        }

        public static bool RequestCurrentStats()
        {
            return SteamAPI.IsRunning;
        }

        public static bool GetAchievement(string name, out bool achieved)
        {
            achieved = SteamAPI.IsRunning && _unlocked.Contains(name);
            return SteamAPI.IsRunning;
        }

        public static bool SetAchievement(string name)
        {
            if (!SteamAPI.IsRunning)
            {
                return false;
            }

            _unlocked.Add(name);
            return true;
        }

        public static bool ClearAchievement(string name)
        {
            if (!SteamAPI.IsRunning)
            {
                return false;
            }

            _unlocked.Remove(name);
            return true;
        }

        /// <summary>
        /// Saves nothing; Steamworks.NET uploads changed stats and achievements to Steam, while
        /// here unlocks live only in memory until ResetForTest.
        /// </summary>
        public static bool StoreStats()
        {
            if (!SteamAPI.IsRunning)
            {
                return false;
            }

            return true;
        }
    }
}
