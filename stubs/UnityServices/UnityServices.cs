// Stand-in for Unity Gaming Services' core and analytics (analytics service): an initialized flag, the opt-out and the custom events sent.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    public static class UnityServices
    {
        public static bool Initialized { get; private set; }

        public static Task InitializeAsync()
        {
            Initialized = true;
            return Task.CompletedTask;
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
            if (Core.UnityServices.Initialized && !IsOptedOut)
            {
                _events.Add((eventName, new Dictionary<string, object>(eventParams)));
            }
        }
    }
}
