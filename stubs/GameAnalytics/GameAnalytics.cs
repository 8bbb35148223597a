// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK.GameAnalytics): takes the events and drops them.
using UnityEngine;

namespace GameAnalyticsSDK
{
    /// <summary>
    /// Each event method has an empty body and drops its arguments, unlike the GameAnalytics SDK,
    /// which records the events and sends them to its service.
    /// </summary>
    public class GameAnalytics : MonoBehaviour
    {
        public static void SetCustomId(string customId)
        {
        }

        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId,
            string cartType, string receipt, string signature)
        {
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
        }

        public static void NewErrorEvent(GAErrorSeverity severity, string message)
        {
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01,
            string progression02, int score)
        {
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01,
            string progression02, string progression03)
        {
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01,
            string progression02, string progression03, int score)
        {
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount,
            string itemType, string itemId)
        {
        }
    }
}
