/*
 * Sends analytics calls on to a GameAnalytics wrapper and a Unity Analytics wrapper. Init does
 * nothing after a successful run or when the user has not allowed analytics; the list then stays
 * empty, so every later call does nothing. Otherwise Init adds both services, initialises each one
 * and marks the manager as initialised.
 */
using System.Collections.Generic;

namespace CALLENEX.Services
{
    public class AnalyticsManager : BaseService, IMPTService
    {
        private readonly List<IAnalyticsService> _services = new List<IAnalyticsService>();
        
        public AnalyticsManager Init()
        {
            if (IsInitialized)
                return this;
            
            if (!IsAnalyticsEnabledByUser)
                return this;
            
            _services.Add(new GameAnalyticsService());
            _services.Add(new UnityAnalyticsService());
            
            foreach (var service in _services)
                service.Init();
            
            // Set even if a child service failed; each child checks its own flag before every
            // call.
            IsInitialized = true;
            return this;
        }

        public void OptOut()
        {
            foreach (var service in _services)
                service.OptOut();
        }
        
        public void StartQuest(string questName)
        {   
            foreach (var service in _services)
                service.StartQuest(questName);
        }
        
        public void CompleteQuest(string questName)
        {
            foreach (var service in _services)
                service.CompleteQuest(questName);
        }
    }
}
