// Stand-in for the GameAnalytics SDK (analytics service): keeps its settings and the progression events it would submit.
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Start,
        Complete
    }

    public class Settings
    {
        public List<string> Build = new List<string> { string.Empty };
    }

    public static class GameAnalytics
    {
        private static readonly List<(GAProgressionStatus Status, string Progression)> _events =
            new List<(GAProgressionStatus Status, string Progression)>();

        public static Settings SettingsGA { get; set; } = new Settings();
        public static bool Initialized { get; private set; }
        public static bool EventSubmissionEnabled { get; private set; } = true;
        public static IReadOnlyList<(GAProgressionStatus Status, string Progression)> Events => _events;

        public static void ResetForTest()
        {
            SettingsGA = new Settings();
            Initialized = false;
            EventSubmissionEnabled = true;
            _events.Clear();
        }

        public static void SetEnabledEventSubmission(bool flag)
        {
            EventSubmissionEnabled = flag;
        }

        public static void Initialize()
        {
            Initialized = true;
        }

        /// <summary>
        /// Sends nothing, unlike the SDK; the event is kept in Events, and only after Initialize
        /// while submission is enabled.
        /// </summary>
        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            if (Initialized && EventSubmissionEnabled)
            {
                _events.Add((progressionStatus, progression01));
            }
        }
    }
}
