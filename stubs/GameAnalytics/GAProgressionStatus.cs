// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK.GAProgressionStatus).
namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Start,
        Complete,
        Fail
    }
}
