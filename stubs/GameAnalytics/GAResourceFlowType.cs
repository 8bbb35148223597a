// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK.GAResourceFlowType).
namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType
    {
        Source,
        Sink
    }
}
