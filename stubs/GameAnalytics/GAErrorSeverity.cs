// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK.GAErrorSeverity).
namespace GameAnalyticsSDK
{
    public enum GAErrorSeverity
    {
        Error
    }
}
