/*
 * Tutorial step that fills BattleScreensManager's static settings for a scripted adventure fight
 * and then loads the arena_adv scene.
 */
using System.Linq;
using utils;

class TutorLoadAdventure : TutorAction
{
    /// <summary>
    /// Holds the AdventureId key, default 1.
    /// </summary>
    private readonly int _enemyCrew;

    public TutorLoadAdventure(JSONNode node)
    {
        _enemyCrew = node.GetInt("AdventureId", 1);
    }
    
    public override void DoStart()
    {
        BattleScreensManager.TestRun = true;
        BattleScreensManager.AdventureId = _enemyCrew;
        // Stars start at First and move to Second if the player already has this adventure at
        // First.
        BattleScreensManager.AdventureStars = StaticData.AdvStars.First;
        if (UserData.UserAdventure.Have(_enemyCrew, StaticData.AdvStars.First))
        {
            BattleScreensManager.AdventureStars = StaticData.AdvStars.Second;
        }

        // These static settings are cleared so values from an earlier arena, PvP or encounter
        // battle do not carry into this fight.
        BattleScreensManager.Arena = null;
        BattleScreensManager.PvpCrew = null;
        BattleScreensManager.EncounterId = 0;
        BattleScreensManager.EncounterCrew = null;
        StaticData.AdventureModel adventureModel = DataStorage.Adventures.Values.FirstOrDefault(x => x.ID == BattleScreensManager.AdventureId);
        // This scene prefab is used when no adventure model has the configured ID.
        BattleScreensManager.AdvScenePrefub = "battle_arena2";
        if (adventureModel != null)
        {
            BattleScreensManager.AdvScenePrefub = adventureModel.Scene;
        }
        Helper.LoadScene("arena_adv");                
    }    
}
