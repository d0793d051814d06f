/*
 * Wraps Unity Gaming Services analytics as an analytics service. Init is async void, so it returns
 * to the caller before setup ends, and the caller cannot observe failures; they are logged here
 * instead. Quest methods and OptOut do nothing until the flag is set.
 */
using System;
using System.Collections.Generic;
using Unity.Services.Analytics;
using Unity.Services.Core;
using UnityEngine;

namespace CALLENEX.Services
{
    public class UnityAnalyticsService : BaseService, IAnalyticsService
    {
        public async void Init()
        {
            if(IsInitialized)
                return;

            if(!IsAnalyticsEnabledByUser)
                return;
            
            try
            {
                await UnityServices.InitializeAsync();
                // Set once the services' setup has finished; until then quest events are not sent.
                IsInitialized = true;
            }
            catch (Exception e)
            {
                Debug.LogError("[CALLENEX] Service.UnityAnalytics not initialized. Exception: " + e);
                IsInitialized = false;
            }
        }

        public void OptOut() {
            if (!IsInitialized)
                return;

            // IsInitialized stays true afterwards, so later quest calls still go to
            // AnalyticsService.
            AnalyticsService.Instance.OptOut();
        }

        public void StartQuest(string questName)
        {
            if(!IsInitialized)
                return;

            // Both quest events send one parameter, quest_id, under the event names questStart and
            // questComplete respectively.
            var analyticsContent = new Dictionary<string, object>
            {
                { "quest_id", questName }
            };
            
            AnalyticsService.Instance.CustomData ("questStart", analyticsContent);
        }

        public void CompleteQuest(string questName)
        {
            if(!IsInitialized)
                return;
            
            var analyticsContent = new Dictionary<string, object>
            {
                { "quest_id", questName }
            };
            
            AnalyticsService.Instance.CustomData ("questComplete", analyticsContent);
        }
    }
}
