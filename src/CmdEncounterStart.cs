// начало боя с встречей
using System;
using System.Linq;
using GameAnalyticsSDK;
using utils;

internal class CmdEncounterStart : NetCommand
{
    private readonly int _energyCost;
    private readonly int _id;
    private readonly StaticData.BattleDiff _diff;
    /// <summary>
    /// A non-null callback switches to generate mode: a different URL, the base post data, and the
    /// answer is handed to the callback instead of starting a battle.
    /// </summary>
    private readonly Action<JSONNode> _onComplete;

    public CmdEncounterStart(int id, int energyCost, StaticData.BattleDiff diff, Action<JSONNode> onComplete = null)
    {
        _energyCost = energyCost;
        _id = id;
        _diff = diff;
        _onComplete = onComplete;
        NeedLock = true;
    }

    public override string GetUrl()
    {
        return _onComplete == null
                   ? "encounters/start/" + _id
                   : "encounters/generate/" + _id;
    }

    public override string GetPostData()
    {
        // Difficulty is posted in lowercase, and only in start mode.
        return _onComplete == null
                 ? "difficulty=" + _diff.ToString().ToLowerInvariant()
                 : base.GetPostData();
    }

    public override bool OnComplete(JSONNode answer, JSONArray errors)
    {
		// The matching user encounter, if there is one, is refreshed from the answer in both modes
		// before the branch.
		var encounter = DataStorage.UserEncounters.FirstOrDefault(x => x.Encounter == _id);
		if (encounter != null)
			encounter.Update(answer["Encounter"]);
        if (_onComplete == null)
        {
			// Energy is deducted only when the server answers, not in DoIt.
			DataStorage.UserRes.Energy -= _energyCost;
			if (DataStorage.UserRes.Energy <= 0)
				Helper.AnaliticsEvent("other", "energyZero");
			BattleScreensManager.AdventureId = 0; // для проигрыша
			BattleScreensManager.EncounterId = _id;
			BattleScreensManager.EncounterCrew = answer.GetArray("Crew");
			BattleScreensManager.Arena = null;
			BattleScreensManager.PvpCrew = null;
			BattleScreensManager.BossMode = false;
			BattleScreensManager.BattleDiff = _diff; // сложность
            EncounterModel encModel = DataStorage.Encounters[_id];
			// The scene is the user encounter's scene, otherwise battle_arena2; a static model
			// scene starting with battle_arena then overrides both, lowercased.
			BattleScreensManager.AdvScenePrefub = encounter != null && !string.IsNullOrEmpty(encounter.Scene) ? encounter.Scene : "battle_arena2";
			// The battle grid falls back to default_adv when there is no user encounter.
			BattleScreensManager.BattleGrid = encounter != null ? encounter.BattleGrid : "default_adv";
			if (encModel != null && encModel.Scene.StartsWith("battle_arena"))
				BattleScreensManager.AdvScenePrefub = encModel.Scene.ToLowerInvariant();
			Helper.LoadScene("arena_adv");
        }
        else
        {
            _onComplete(answer);
        }
		// The progression-start analytics fire in both modes.
		Helper.AnaliticsEvent("progression", "encounters", "start:encounter:" + _id); // произошло событие в игре
		GameAnalytics.NewProgressionEvent (GAProgressionStatus.Start, "encounters", _id.ToString(), string.Empty); // начала выполняться прогрессия по игре
        return base.OnComplete(answer, errors);
    }
}
