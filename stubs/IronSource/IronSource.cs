// Stand-in for the ironSource mediation SDK (IronSource): no ad is ever loaded, ready or shown.
public class IronSource
{
    private static readonly IronSource _agent = new IronSource();

    private IronSource()
    {
    }

    public static IronSource Agent
    {
        get { return _agent; }
    }

    public void init(string appKey, params string[] adUnits)
    {
    }

    public void setUserId(string userId)
    {
    }

    public void validateIntegration()
    {
    }

    public void onApplicationPause(bool isPaused)
    {
    }

    public bool isInterstitialReady()
    {
        // Fixed false, unlike the SDK, which gives true once an interstitial loads.
        return false;
    }

    public void loadInterstitial()
    {
    }

    public void showInterstitial()
    {
    }

    public bool isRewardedVideoAvailable()
    {
        return false;
    }

    public void showRewardedVideo()
    {
    }
}
