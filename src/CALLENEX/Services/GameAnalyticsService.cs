/*
 * Wraps the GameAnalytics SDK as an analytics service. Init runs once and only with the user's
 * consent, and every other method returns silently until Init has succeeded.
 */
using System;
using GameAnalyticsSDK;
using UnityEngine;

namespace CALLENEX.Services
{
    public class GameAnalyticsService : BaseService, IAnalyticsService
    {
        public void Init()
        {
            if (IsInitialized)
                return;

            if (!IsAnalyticsEnabledByUser)
                return;
            
            try
            {
                // Overwrites the first build entry with the running application version before
                // initialising, so events carry it; the settings must hold at least one build
                // entry.
                GameAnalytics.SettingsGA.Build[0] = Application.version;
                GameAnalytics.SetEnabledEventSubmission(true);
                GameAnalytics.Initialize();
                IsInitialized = true;
            }
            catch (Exception e)
            {
                Debug.LogError("[CALLENEX] Service.GameAnalytics not initialized. Exception: " + e);
                IsInitialized = false;
            }
        }

        public void OptOut() {
            if (!IsInitialized)
                return;

            // Only stops event submission; IsInitialized stays true, so quest calls still reach
            // the SDK afterwards.
            GameAnalytics.SetEnabledEventSubmission(false);
        }
        
        public void StartQuest(string questName)
        {
            if(!IsInitialized)
                return;

            // The quest name is passed as the single progression level, paired with Start here and
            // Complete in CompleteQuest.
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, questName);
        }
        
        public void CompleteQuest(string questName)
        {
            if(!IsInitialized)
                return;

            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, questName);
        }
    }
}
