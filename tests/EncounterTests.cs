/*
 * Checks the two ways CmdEncounterStart starts an encounter: with zero energy and a callback it
 * only inspects, and with energy it starts a fight. Inspection must be a GET that returns the crew
 * through the callback and charges nothing. A fight must be a POST carrying the difficulty, charge
 * the energy and fill BattleScreensManager's statics and InterimGui.LoadScene. The tests that
 * start fights restore energy, EncounterId and LoadScene afterwards.
 */
using System.Linq;
using StaticData;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs H2–H3: inspect and fight an encounter of the world map.
    /// </summary>
    [Collection("Game")]
    public class EncounterTests
    {
        /// <summary>
        /// Shared across the "Game" collection; encounter records and battle statics set here stay
        /// visible to other tests unless restored.
        /// </summary>
        private readonly GameFixture _game;

        public EncounterTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void InspectingGeneratesTheCrewAndChargesNoEnergy()
        {
            var enc = DataStorage.UserEncounters.First(x => x.Encounter == 1);
            int energy = DataStorage.UserRes.Energy;
            // Set to 3 so the assert on 1 afterwards shows that the inspection rewrites the stored
            // encounter record.
            enc.Factor = 3;
            utils.JSONNode info = null;
            _game.Send(new CmdEncounterStart(1, 0, BattleDiff.Normal, answer => info = answer));
            Assert.Equal("GET", _game.LastRequest("encounters/generate/1").Method);
            Assert.Equal(new[] { 10, 11 }, info.GetIntArray("Crew"));
            Assert.Equal(1, enc.Factor);
            Assert.Equal(energy, DataStorage.UserRes.Energy);
        }

        [Fact]
        public void FightChargesEnergyOnTheAnswerAndSetsTheEncounterBattle()
        {
            int energy = DataStorage.UserRes.Energy;
            var scene = InterimGui.LoadScene;
            try
            {
                // A fight costing 3 energy on Hard; the body is expected to carry the difficulty
                // as lowercase "hard".
                _game.Send(new CmdEncounterStart(1, 3, BattleDiff.Hard));
                var request = _game.LastRequest("encounters/start/1");
                Assert.Equal("POST", request.Method);
                Assert.Equal("difficulty=hard", request.Body);
                Assert.Equal(energy - 3, DataStorage.UserRes.Energy);
                Assert.Equal(1, BattleScreensManager.EncounterId);
                Assert.False(BattleScreensManager.BossMode);
                // The fight is expected to store both members of the encounter's crew.
                Assert.Equal(2, BattleScreensManager.EncounterCrew.Count);
                Assert.Equal(BattleDiff.Hard, BattleScreensManager.BattleDiff);
                Assert.Equal("encounter_1", BattleScreensManager.AdvScenePrefub);
                Assert.Equal("grid_1", BattleScreensManager.BattleGrid);
                Assert.Equal("arena_adv", InterimGui.LoadScene);
            }
            finally
            {
                DataStorage.UserRes.Energy = energy;
                BattleScreensManager.EncounterId = 0;
                InterimGui.LoadScene = scene;
            }
        }

        [Fact]
        public void SceneAndGridFallBackWithoutARecordAndABattleArenaModelSceneWins()
        {
            var model = DataStorage.Encounters[1];
            // Copied with ToList, so the records can be put back after the list is cleared.
            var records = DataStorage.UserEncounters.ToList();
            int energy = DataStorage.UserRes.Energy;
            string modelScene = model.Scene;
            var scene = InterimGui.LoadScene;
            // Asserts the model's power for factor 3 before anything is changed.
            Assert.Equal(30f, model.GetPower(3));
            try
            {
                // With no user record for the encounter, the scene and grid are expected to fall
                // back to "battle_arena2" and "default_adv".
                DataStorage.UserEncounters.Clear();
                _game.Send(new CmdEncounterStart(1, 3, BattleDiff.Easy));
                Assert.Equal("battle_arena2", BattleScreensManager.AdvScenePrefub);
                Assert.Equal("default_adv", BattleScreensManager.BattleGrid);

                // Given a mixed-case scene on the model, the expected prefab is the same name in
                // lowercase, so the model's scene is used and lowercased.
                model.Scene = "battle_arena3_Night";
                _game.Send(new CmdEncounterStart(1, 3, BattleDiff.Easy));
                Assert.Equal("battle_arena3_night", BattleScreensManager.AdvScenePrefub);
            }
            finally
            {
                model.Scene = modelScene;
                DataStorage.UserEncounters.Clear();
                DataStorage.UserEncounters.AddRange(records);
                DataStorage.UserRes.Energy = energy;
                BattleScreensManager.EncounterId = 0;
                InterimGui.LoadScene = scene;
            }
        }
    }
}
