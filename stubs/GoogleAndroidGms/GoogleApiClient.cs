// Stand-in for the Google Play services bindings (Com.Google.Android.Gms.Common.Api.GoogleApiClient): only named by the game's
// interfaces in src/Com (the API client passed to Stats.loadPlayerStats).
namespace Com.Google.Android.Gms.Common.Api
{
    public class GoogleApiClient
    {
    }
}
