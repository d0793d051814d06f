using System;
using System.Collections.Generic;
using Steamworks;
using Pack = Steamworks.Packsize;
using UnityEngine;

namespace CALLENEX.Services
{
    /// <summary>
    /// Only one Init per instance; a second call throws.
    /// </summary>
    public class SteamworksService : BaseService, IAchievementsService
    {
        private const int APP_ID = 480;
        
        public void Init()
        {
            if (IsInitialized)
                throw new Exception("Tried to Initialize the SteamAPI twice in one session!");
            
            // Failed version checks are only logged, and initialization carries on.
            if (!Pack.Test())
                Debug.LogError("[Steamworks.NET] Packsize Test returned false, the wrong version of Steamworks.NET is being run in this platform.");

            if (!DllCheck.Test())
                Debug.LogError("[Steamworks.NET] DllCheck Test returned false, One or more of the Steamworks binaries seems to be the wrong version.");
            
            try {
                // If Steam is not running or the game wasn't started through Steam, SteamAPI_RestartAppIfNecessary starts the
                // Steam client and also launches this game again if the User owns it. This can act as a rudimentary form of DRM.
                // See the Valve documentation for more information: https://partner.steamgames.com/doc/sdk/api#initialization_and_shutdown
                if (SteamAPI.RestartAppIfNecessary(new AppId_t(APP_ID))) {
                    // When the restart call returns true the game quits here and IsInitialized
                    // stays false.
                    Application.Quit();
                    return;
                }
            }
            catch (System.DllNotFoundException e) { // We catch this exception here, as it will be the first occurrence of it.
                Debug.LogError("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + e);
                Application.Quit();
                return;
            }
            
            // Stats are requested only after SteamAPI.Init succeeds, and the later SteamUserStats
            // calls depend on that.
            IsInitialized = SteamAPI.Init();
            if(IsInitialized)
                InitialSteamworksLoad();
        }

        public void Dispose() {
            // Shutdown only balances a successful SteamAPI.Init.
            if (IsInitialized)
            {
                SteamAPI.Shutdown();
            }
        }
        
        private void InitialSteamworksLoad()
        {
            SteamUserStats.RequestCurrentStats();
            
            //Reset achievements for testing
            SteamUserStats.ClearAchievement("achievements.test");
            SteamUserStats.StoreStats();
        }

        public void UnlockAchievements(string id)
        {
            var achievementUnlocked = false;
            SteamUserStats.GetAchievement(id, out achievementUnlocked);
            // An achievement that is already unlocked returns early and skips the StoreStats
            // upload.
            if (achievementUnlocked)
                return;
            
            SteamUserStats.SetAchievement(id);
            SteamUserStats.StoreStats();
        }

        /// <summary>
        /// Sets every missing achievement and then uploads once. If all IDs are already unlocked,
        /// nothing is stored.
        /// </summary>
        public void UnlockCachedAchievements(string[] ids)
        {
            var achievementsToBeUnlocked = new List<string>(); 
            foreach (var id in ids)
            {
                var achievementUnlocked = false;
                SteamUserStats.GetAchievement(id, out achievementUnlocked);

                if (!achievementUnlocked)
                {
                    achievementsToBeUnlocked.Add(id);
                }
            }

            if (achievementsToBeUnlocked.Count == 0)
                return;
            
            foreach (var id in achievementsToBeUnlocked)
                SteamUserStats.SetAchievement(id);
            
            SteamUserStats.StoreStats();
        }
    }
}
