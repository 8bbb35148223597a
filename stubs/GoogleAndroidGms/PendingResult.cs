// Stand-in for the Google Play services bindings (Com.Google.Android.Gms.Common.Api.PendingResult<R>): only named
// by the game's interfaces in src/Com (what Stats.loadPlayerStats returns).
namespace Com.Google.Android.Gms.Common.Api
{
    public class PendingResult<R>
    {
    }
}
