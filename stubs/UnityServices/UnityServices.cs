// Stand-in for Unity Gaming Services' core and analytics (analytics service): a setup that answers a second later, the opt-out and the custom events sent (refused before the setup).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    public static class UnityServices
    {
        public static bool Initialized { get; private set; }

        // The setup's requests answer a second later; the wait goes on frame by frame on the main thread.
        public static async Task InitializeAsync()
        {
            var answered = UnityEngine.Time.realtimeSinceStartup + 1f;
            while (UnityEngine.Time.realtimeSinceStartup < answered)
            {
                await Task.Yield();
            }

            Initialized = true;
        }

        public static void ResetForTest()
        {
            Initialized = false;
        }
    }
}

namespace Unity.Services.Analytics
{
    public class AnalyticsService
    {
        private readonly List<(string Name, IDictionary<string, object> Parameters)> _events =
            new List<(string Name, IDictionary<string, object> Parameters)>();

        public static AnalyticsService Instance { get; private set; } = new AnalyticsService();

        public bool IsOptedOut { get; private set; }
        public IReadOnlyList<(string Name, IDictionary<string, object> Parameters)> Events => _events;

        public static void ResetForTest()
        {
            Instance = new AnalyticsService();
        }

        public void OptOut()
        {
            IsOptedOut = true;
        }

        public void CustomData(string eventName, IDictionary<string, object> eventParams)
        {
            if (!Core.UnityServices.Initialized)
            {
                throw new InvalidOperationException("Unity Services are not initialized: await UnityServices.InitializeAsync() first.");
            }

            if (!IsOptedOut)
            {
                _events.Add((eventName, new Dictionary<string, object>(eventParams)));
            }
        }
    }
}
