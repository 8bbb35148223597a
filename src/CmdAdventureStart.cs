/*
 * Starts an adventure battle for one ship at a chosen difficulty. The URL carries the adventure
 * and ship index, and the difficulty is posted as form data. Once the server answers, OnComplete
 * spends energy and resets the static BattleScreensManager fields to adventure mode. It then picks
 * the scene and grid, logs progression analytics when this is the player's furthest level, and
 * loads the arena scene unless fast is set.
 */
using System.Linq;
using UnityEngine;
using GameAnalyticsSDK;


internal class CmdAdventureStart : NetCommand
{
    private readonly UserData.UserShip _ship;
    private readonly int _adventure;
    private readonly int _energyCost;
    private readonly StaticData.BattleDiff _diff;
    private bool _fast;

    public CmdAdventureStart(UserData.UserShip ship, int adventure, int energyCost, StaticData.BattleDiff diff, bool fast = false)
        : base()
    {
        _ship = ship;
        _adventure = adventure;
        _energyCost = energyCost;
        _diff = diff;
        // Only adventure 24 runs without the lock.
        NeedLock = (adventure != 24);
        _fast = fast;
    }

    public override string GetUrl()
	{
		return "adventure/start/" + _adventure + "/" + _ship.Idx;
	}

    public override string GetPostData()
    {
        return "difficulty=" + _diff.ToString().ToLowerInvariant();
    }

    public override bool OnComplete(utils.JSONNode answer, utils.JSONArray errors)
    {
        // On failure nothing below runs, so energy and battle state stay as they were.
        if (!base.OnComplete(answer, errors))
            return false;

        DataStorage.UserRes.Energy -= _energyCost;
        if (DataStorage.UserRes.Energy <= 0)
        {
            Helper.AnaliticsEvent("other", "energyZero", string.Empty);

        }

        BattleScreensManager.TestRun = false;
        BattleScreensManager.AdventureId = _adventure;

        var _UserAdventure = DataStorage.UserAdventures.FirstOrDefault(x => x.Model.ID == _adventure);
        // The stored star value is one above the player's current stars for this adventure, or
        // None + 1 if the player has no record of it yet.
        BattleScreensManager.AdventureStars = _UserAdventure != null ? _UserAdventure.Stars + 1 : StaticData.AdvStars.None + 1;
        
        
        // These clear fields left over from arena, PVP, encounter or boss fights, so the battle
        // scene runs in plain adventure mode.
        BattleScreensManager.Arena = null;
        BattleScreensManager.PvpCrew = null;
        BattleScreensManager.EncounterId = 0;
        BattleScreensManager.EncounterCrew = null;
        BattleScreensManager.BossMode = false;

        BattleScreensManager.BattleDiff = _diff;

        var adventure = DataStorage.Adventures.Values.FirstOrDefault(x => x.ID == BattleScreensManager.AdventureId);
        BattleScreensManager.AdvScenePrefub = "battle_arena2";
        BattleScreensManager.BattleGrid = DataStorage.Adventures[BattleScreensManager.AdventureId].BattleGrid;

        var src = DataStorage.Adventures[BattleScreensManager.AdventureId];
        // The linear level index uses 30 islands per act, so Act 2, Island 5 gives 35.
        var currentAdvLevel = (src.Act - 1) * 30 + src.Island;
        var maxAdvLevel = (DataStorage.UserProgress.Act - 1) * 30 + DataStorage.UserProgress.Island;
        // Analytics fire only when the player starts their own furthest level, not when replaying
        // an earlier one.
        if (maxAdvLevel == currentAdvLevel)
        {
            Helper.AnaliticsEvent("progression", "start_adv", currentAdvLevel.ToString());
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Fail, "adventure", currentAdvLevel.ToString(), string.Empty, 0);
        }
        if (adventure != null)
            BattleScreensManager.AdvScenePrefub = adventure.Scene.ToLowerInvariant();


        // Fast starts keep the current scene.
        if (!_fast)
            Helper.LoadScene("arena_adv");

        return true;
    }

}
