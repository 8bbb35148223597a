// Stand-in for the Google Play services bindings (Com.Google.Android.Gms.Games.Stats.Stats_LoadPlayerStatsResultObject): only named by the game's
// interfaces in src/Com (the result type of Stats.loadPlayerStats).
namespace Com.Google.Android.Gms.Games.Stats
{
    public class Stats_LoadPlayerStatsResultObject
    {
    }
}
