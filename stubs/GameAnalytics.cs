// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK): each event is printed.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Undefined,
        Start,
        Complete,
        Fail
    }

    public enum GAResourceFlowType
    {
        Undefined,
        Source,
        Sink
    }

    /// <summary>
    /// Each call here only writes to the Unity log. The real SDK sends events to the GameAnalytics
    /// servers and uses the receipt and signature.
    /// </summary>
    public static class GameAnalytics
    {
        public static void Initialize()
        {
            Debug.Log("GameAnalytics: initialized");
        }

        public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02, string progression03)
        {
            Debug.Log("GameAnalytics: progression " + status + " " + progression01 + " " + progression02 + " " + progression03);
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Debug.Log("GameAnalytics: resource " + flowType + " " + amount + " " + currency + " " + itemType + " " + itemId);
        }

        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
        {
            Debug.Log("GameAnalytics: business " + amount + " " + currency + " " + itemType + " " + itemId + " " + cartType);
        }
    }
}
