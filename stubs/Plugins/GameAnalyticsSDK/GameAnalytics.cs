// Stand-in for the GameAnalytics SDK for Unity (GameAnalyticsSDK): logs each event through Debug.Log instead of
// sending it.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Start,
        Complete
    }

    public static class GameAnalytics
    {
        private static bool testMode;
        private static bool initialized;

        public static void SetTestMode(bool enabled)
        {
            testMode = enabled;
        }

        public static void CanInit()
        {
            initialized = true;
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Log("design event '" + eventName + "' value " + eventValue);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02)
        {
            Log("progression event " + progressionStatus + " '" + progression01 + ":" + progression02 + "'");
        }

        private static void Log(string text)
        {
            Debug.Log("GameAnalytics" + (testMode ? " (test)" : string.Empty) + (initialized ? string.Empty : " (not initialized)") + ": " + text);
        }
    }
}
