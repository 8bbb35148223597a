// Stand-in for the Google Play services bindings (Com.Google.Android.Gms.Common.Api.Status): only named by the game's
// interfaces in src/Com (what Result.getStatus returns).
namespace Com.Google.Android.Gms.Common.Api
{
    public class Status
    {
    }
}
