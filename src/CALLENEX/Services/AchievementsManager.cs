using System;
using CALLENEX.Data;

namespace CALLENEX.Services
{
    /// <summary>
    /// Unlocks directly when the store service is ready and DataStorage has no AvailableContent.
    /// Otherwise it caches IDs in a semicolon-separated preference string that
    /// UnlockCachedAchievements replays.
    /// </summary>
    public class AchievementsManager : IMPTService
    {
        DataStorage _dataStorage;
        private IAchievementsService _achievementsService;
        /// <summary>
        /// The cast requires every IAchievementsService used here to derive from BaseService.
        /// </summary>
        private bool HasInitedAchievementsService => _achievementsService != null && ((BaseService)_achievementsService).IsInitialized;
        
        public AchievementsManager Init(DataStorage dataStorage)
        {
            _dataStorage = dataStorage;
            
            // Each Init builds a fresh SteamworksService, so that class's double-init guard
            // applies per instance.
            _achievementsService = new SteamworksService();
            _achievementsService.Init();

            return this;
        }
        
        public void UnlockAchievements(AchievementsData achievementsData)
        {
            //NOTE: UnlockAchievements must happen after loading the Data from DataStorage
            if(HasInitedAchievementsService && _dataStorage.AvailableContent == null)
            {
                _achievementsService.UnlockAchievements(achievementsData.ID);
                return;
            }

            //In case DataStorage was not yet loaded, cache the achievements
            var cachedAchievements = EnvConfig.GetPPString(EnvConfig.ACHIEVEMENTS_UNLOCKED_CACHE);
            // IDs already in the cache are not appended again.
            if (Array.IndexOf(cachedAchievements.Split(";"), achievementsData.ID) >= 0)
            {
                return;
            }

            // Example: cache "a" plus ID "b" stores "a;b".
            var value = cachedAchievements == String.Empty 
                ? achievementsData.ID 
                : cachedAchievements + ";" + achievementsData.ID;
            
            EnvConfig.SetPPString(EnvConfig.ACHIEVEMENTS_UNLOCKED_CACHE, value);
        }

        public void UnlockCachedAchievements()
        {
            if (!HasInitedAchievementsService)
                return;
            
            if (_dataStorage.AvailableContent != null)
                return;

            var cachedAchievements = EnvConfig.GetPPString(EnvConfig.ACHIEVEMENTS_UNLOCKED_CACHE);
            if (cachedAchievements == String.Empty)
                return;

            var ids = cachedAchievements.Split (";");
            _achievementsService.UnlockCachedAchievements(ids);

            // The cache is cleared only after the IDs have been handed to the service.
            EnvConfig.SetPPString(EnvConfig.ACHIEVEMENTS_UNLOCKED_CACHE, string.Empty);
        }
    }
}
