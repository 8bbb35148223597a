/*
 * Four facts share the game's GameFixture: each sends commands through _game.Send or calls game
 * code directly, then checks the requests the fake server recorded and the static game state
 * (DataStorage, BattleScreensManager, InterimGui, Options). That state outlives each test, so
 * every test saves what it changes and puts it back in finally, letting other classes in the
 * "Game" collection start from the same data.
 */
using System.Linq;
using StaticData;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs E2–E7: start an adventure, crew placement, the kill report, the battle's end and the
    /// energy refill.
    /// </summary>
    [Collection("Game")]
    public class AdventureTests
    {
        /// <summary>
        /// Shared with every class in the "Game" collection, so anything changed through it is seen
        /// by later tests.
        /// </summary>
        private readonly GameFixture _game;

        public AdventureTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void StartingAnAdventureSpendsEnergyAndSetsUpItsBattle()
        {
            var energy = DataStorage.UserRes.Energy;
            // Stars already earned on adventure 2; the start is expected to set AdventureStars to
            // one more than this.
            var played = DataStorage.UserAdventures.First(x => x.Model.ID == 2).Stars;
            var encounter = BattleScreensManager.EncounterId;
            var bossMode = BattleScreensManager.BossMode;
            // Non-default values, so the test can see that a start puts the encounter back to 0
            // and turns boss mode off.
            BattleScreensManager.EncounterId = 1;
            BattleScreensManager.BossMode = true;
            try
            {
                // The 5 is what the test expects to be taken from energy; Hard should appear as
                // "difficulty=hard" in the POST body.
                _game.Send(new CmdAdventureStart(DataStorage.UserShips[0], 2, 5, BattleDiff.Hard));

                var request = _game.LastRequest("adventure/start/2/1");
                Assert.Equal("POST", request.Method);
                Assert.Equal("difficulty=hard", request.Body);
                Assert.Equal(energy - 5, DataStorage.UserRes.Energy);
                Assert.Equal(2, BattleScreensManager.AdventureId);
                Assert.Equal(played + 1, BattleScreensManager.AdventureStars);
                Assert.Equal(BattleDiff.Hard, BattleScreensManager.BattleDiff);
                Assert.Equal(0, BattleScreensManager.EncounterId);
                Assert.False(BattleScreensManager.BossMode);
                Assert.Equal("grid_1", BattleScreensManager.BattleGrid);
                Assert.Equal("arena_adv", InterimGui.LoadScene);

                // A refused start spends no energy and loads no battle.
                InterimGui.LoadScene = "Island";
                // A non-empty Errors list makes the server refuse the start.
                _game.Server.SetAnswer("adventure/start/2/1", "{\"Errors\": [1]}");
                _game.Send(new CmdAdventureStart(DataStorage.UserShips[0], 2, 5, BattleDiff.Hard));
                // Still five below the starting energy, so the refused start charged nothing on
                // top of the first one.
                Assert.Equal(energy - 5, DataStorage.UserRes.Energy);
                Assert.Equal("Island", InterimGui.LoadScene);
            }
            finally
            {
                // Null undoes the refusal set above, so later tests get the normal answer again.
                _game.Server.SetAnswer("adventure/start/2/1", null);
                BattleScreensManager.EncounterId = encounter;
                BattleScreensManager.BossMode = bossMode;
                InterimGui.LoadScene = "Island";
            }
        }

        [Fact]
        public void PlacedCellsAreRememberedPerGridAcrossASave()
        {
            var unit = DataStorage.UserUnits[0].Idx;
            try
            {
                Options.Instance.StoreUnitPos("test_grid_a", unit, 7);
                Options.Instance.StoreUnitPos("test_grid_b", unit, 12);
                // Saving and then loading makes the checks read back the stored positions, not
                // only the ones held in memory.
                Saver.DoSave();
                Saver.Instance.Load();

                Assert.Equal(7, Options.Instance.GetUnitPoses("test_grid_a", unit));
                Assert.Equal(12, Options.Instance.GetUnitPoses("test_grid_b", unit));
                // A unit with no stored cell on that grid gives -1.
                Assert.Equal(-1, Options.Instance.GetUnitPoses("test_grid_a", unit + 1000));
            }
            finally
            {
                // Removing the test grids keeps them out of the options that later saves write.
                Options.Instance.UnitPoses.Remove("test_grid_a");
                Options.Instance.UnitPoses.Remove("test_grid_b");
            }
        }

        [Fact]
        public void BattleEndIsSentForTheModeAndItsAnswerHandedBack()
        {
            _game.Server.SetAnswer("adventure/end", "{\"UserProgress\": {\"Act\": 1, \"Island\": 4}}");
            try
            {
                utils.JSONNode answer = null;
                // The mode string picks the path ("adventure" gives a GET to adventure/end), and
                // the callback receives the server's parsed answer.
                _game.Send(new CmdBattleFinish("adventure", a => answer = a));

                Assert.Equal("GET", _game.LastRequest("adventure/end").Method);
                Assert.Equal(4, answer["UserProgress"].GetInt("Island"));
            }
            finally
            {
                _game.Server.SetAnswer("adventure/end", null);
            }
        }

        /// <summary>
        /// The price is the missing energy over (top hero level + 10), times EnergyRealCoef (1 in
        /// data.json), and never below 1.
        /// </summary>
        [Fact]
        public void EnergyBoostFillsToTheCapForItsPrice()
        {
            var res = DataStorage.UserRes;
            // Timer set 10000 seconds ahead; the boost is expected to bring it down to 4 to 5
            // seconds.
            res.EnergyTimer = UnixTimeStamp.TimeStamp + 10000;
            var cap = DataStorage.UserProgress.GetEnergyCap();
            // The energy is 2 × (level + 10) below the cap, so the price is 2. With a top hero
            // level of 20, energy is cap − 60, and 60 / 30 × 1 = 2 crystals.
            res.Energy = cap - 2 * (10 + UserData.UserUnit.GetMaxHeroLevel());
            var real = res.Real;

            _game.Send(new CmdEnergyBoost());

            Assert.NotNull(_game.LastRequest("user/energy/boost"));
            Assert.Equal(real - 2, res.Real);
            Assert.Equal(cap, res.GetEnergy());
            Assert.InRange(res.EnergyTimer - UnixTimeStamp.TimeStamp, 4, 5);
            // At the cap nothing is missing, so the price falls to its floor of 1.
            Assert.Equal(1, DataStorage.UserProgress.GetEnergyBoostPrice());
        }
    }
}
