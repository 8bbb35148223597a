// Stand-in for the Google Play services bindings (Com.Google.Android.Gms.Games.Stats.PlayerStats): only named by the game's
// interfaces in src/Com (what Stats_LoadPlayerStatsResult.getPlayerStats returns).
namespace Com.Google.Android.Gms.Games.Stats
{
    public class PlayerStats
    {
    }
}
