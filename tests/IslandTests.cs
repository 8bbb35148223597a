/*
 * Tests the island's building, gathering and debris commands against the shared game fixture. Each
 * test reads the player's resources from DataStorage and sends a command through _game.Send. It
 * then checks the changed resources, the building's model and timer, and the path of the request
 * the fixture's server recorded. Upgrade tests go through WithBuilding, which sets the upgrade
 * timer, passes in the building and its next level's model, and afterwards restores the model and
 * clears the timer. This way later tests start from the same level. The gather-button test builds
 * a throwaway view hierarchy and destroys it at the end.
 */
using System;
using StaticData;
using UnityEngine;
using UnityEngine.UI;
using UserData;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs B2–B8: upgrading, finishing, speeding up and cancelling, builders, gathering, debris.
    /// </summary>
    [Collection("Game")]
    public class IslandTests
    {
        /// <summary>
        /// Test classes in the same xunit collection don't run in parallel with each other, so the
        /// changes each test makes to the static DataStorage state don't overlap.
        /// </summary>
        private readonly GameFixture _game;

        public IslandTests(GameFixture game)
        {
            _game = game;
        }

        /// <summary>
        /// Reads DataStorage.UserRes on every access instead of keeping a copy, so a test always
        /// sees the object the storage currently holds.
        /// </summary>
        private static UserRes Res
        {
            get { return DataStorage.UserRes; }
        }

        [Fact]
        public void UpgradeForResourcesPaysAndStartsTheTimer()
        {
            // A timer of 0 means no upgrade is running, so the resource-paid upgrade can start
            // one.
            WithBuilding(BuildingType.Quarry, 0, (quarry, next) =>
            {
                int wood = Res.Wood, stone = Res.Stone;
                var gold = Res.Gold;
                _game.Send(new CmdBuildingUpgrade(quarry, false));
                // The three resources are compared in the order wood, stone, gold, and each must
                // drop by exactly the next level's cost.
                Assert.Equal(new long[] { wood - next.WoodCost, stone - next.StoneCost, gold - next.GoldCost }, new[] { Res.Wood, Res.Stone, Res.Gold });
                // The upgrade must end four to five seconds past BuildingTime from now. The
                // one-second width absorbs the clock ticking between the send and this read.
                Assert.InRange(quarry.Timer - UnixTimeStamp.TimeStamp, next.BuildingTime + 4, next.BuildingTime + 5);
                // With false as the second argument the request path ends in /1; the crystal
                // upgrade in the next test ends in /2.
                Assert.NotNull(_game.LastRequest("user/buildings/upgrade/" + quarry.Model.ID + "/1"));
            });
        }

        [Fact]
        public void UpgradeForCrystalsRaisesTheLevelAtOnce()
        {
            WithBuilding(BuildingType.Sawmill, 0, (sawmill, next) =>
            {
                // The ID is taken before the send because the upgrade swaps Model to the next
                // level, while the request path still carries the old level's ID.
                int oldId = sawmill.Model.ID, real = Res.Real;
                // Find returns null when no such objective exists, and reading Current would then
                // throw, so the fixture data must hold a Building objective for the next level.
                var objective = DataStorage.Objectives.Find(o => o.Type == ObjectivesType.Building && o.Avatar == next.ID);
                var done = objective.Current;
                _game.Send(new CmdBuildingUpgrade(sawmill, true));
                Assert.Same(next, sawmill.Model);
                Assert.Equal(real - next.RealCost, Res.Real);
                Assert.Equal(done + 1, objective.Current);
                Assert.NotNull(_game.LastRequest("user/buildings/upgrade/" + oldId + "/2"));
            });
        }

        [Fact]
        public void FinishingTheTimerRaisesTheLevel()
        {
            // A timer one second in the past makes the upgrade already due.
            WithBuilding(BuildingType.Quarry, UnixTimeStamp.TimeStamp - 1, (quarry, next) =>
            {
                var oldId = quarry.Model.ID;
                _game.Send(new CmdBuildingComplete(quarry));
                Assert.Same(next, quarry.Model);
                Assert.Equal(0, quarry.Timer);
                Assert.NotNull(_game.LastRequest("user/buildings/" + oldId + "/upgrade-by-timer"));
            });
        }

        [Fact]
        public void SpeedupChargesTheServerPrice()
        {
            WithBuilding(BuildingType.Quarry, UnixTimeStamp.TimeStamp + 30, (quarry, next) =>
            {
                var path = "user/buildings/speedup/" + quarry.Model.ID;
                var real = Res.Real;
                // The canned server price of 9 differs from the 4 passed to the command, so the
                // deduction checked below shows that the server's price is the one charged.
                // ResetData runs in finally so the canned answer is dropped even if Send throws.
                _game.Server.SetAnswer(path, "{\"Price\": 9}");
                try
                {
                    _game.Send(new CmdBuildingSpeedup(quarry, 4));
                }
                finally
                {
                    _game.Server.ResetData();
                }
                Assert.Same(next, quarry.Model);
                Assert.Equal(real - 9, Res.Real);
                Assert.NotNull(_game.LastRequest(path));
            });
        }

        [Fact]
        public void CancelRefundsHalfTheCosts()
        {
            WithBuilding(BuildingType.Quarry, UnixTimeStamp.TimeStamp + 30, (quarry, next) =>
            {
                // With wood at 0 the refund can be read directly. With integer division, a
                // WoodCost of 75 would give back 37.
                Res.Wood = 0;
                var gold = Res.Gold;
                _game.Send(new CmdBuildingCancel(quarry));
                Assert.Equal(next.WoodCost / 2, Res.Wood);
                Assert.Equal(gold + next.GoldCost / 2, Res.Gold);
                Assert.Equal(0, quarry.Timer);
                // The path is built after the cancel from the current model's ID, so it only
                // matches if cancelling left the level unchanged.
                Assert.NotNull(_game.LastRequest("user/buildings/cancel/" + quarry.Model.ID));
            });
        }

        [Fact]
        public void HiringABuilderCostsCrystals()
        {
            int workers = Res.Workers, real = Res.Real;
            // The 100 passed in must be exactly what leaves the crystals, and one worker is added.
            _game.Send(new CmdBuyWorker(100));
            Assert.Equal(workers + 1, Res.Workers);
            Assert.Equal(real - 100, Res.Real);
            Assert.NotNull(_game.LastRequest("user/buildings/buyworker"));
            // Only the worker count is put back here, since this test does not go through
            // WithBuilding.
            Res.Workers = workers;
        }

        [Fact]
        public void SawmillGatherButtonFollowsProductionAndGathers()
        {
            var sawmill = UserBuilding.Building(BuildingType.Sawmill).Model;
            var root = new GameObject("sawmill");
            // Both named buttons exist before the view is added and Init runs; only btn_gather's
            // visibility is checked.
            var gather = AddGatherButton(root, "btn_gather");
            AddGatherButton(root, "btn_complete");
            var view = root.AddComponent<BuildingView>();
            view.BuildingType = BuildingType.Sawmill;
            view.Init();
            try
            {
                // With an empty mine and a timer of now, nothing has been produced yet, so after
                // one frame the gather button must be hidden.
                Res.MineWood = 0;
                Res.WoodTimer = UnixTimeStamp.TimeStamp;
                EngineLoop.Frame();
                Assert.False(gather.Visible);

                Res.Wood = 0;
                // Moving the timer back one period plus a second makes exactly one full period
                // elapse. For a 60 s period the timer becomes now minus 61, and with wood at 0 a
                // gather brings exactly ProductionAmount.
                Res.WoodTimer -= sawmill.ProductionPeriod + 1;
                EngineLoop.Frame();
                Assert.True(gather.Visible);
                // Clearing the recorded requests means the lookup below can only match a gather
                // request made by this click.
                _game.Server.ClearRequests();
                view.OnCollectClick();
                Assert.Equal(sawmill.ProductionAmount, Res.Wood);
                Assert.True(GameFixture.Run(() => _game.LastRequest("user/res/gather/" + sawmill.ID) != null));
            }
            finally
            {
                // Destroying in finally removes the view hierarchy even when an assertion fails.
                UnityEngine.Object.Destroy(root);
            }
        }

        [Fact]
        public void GatherAddsWholePeriodsAndKeepsWhatDoesNotFit()
        {
            var quarry = UserBuilding.Building(BuildingType.Quarry);
            var model = quarry.Model;
            var capacity = UserBuilding.WareHouse.CapacityStone;
            var stone = Res.Stone;
            // Two whole periods and 10 s on top of a nearly full mine; 5 free in the warehouse.
            Res.Stone = capacity - 5;
            Res.MineStone = model.CapacityStone - model.ProductionAmount;
            var timer = Res.StoneTimer = UnixTimeStamp.TimeStamp - 2 * model.ProductionPeriod - 10;
            _game.Send(new CmdGatherRes(quarry));
            // The assertions require the mine to stop at its capacity. For example, with a mine
            // capacity of 300 and an amount of 50, the mine starts at 250 and two periods would
            // add 100. It holds at 300, 5 go to the warehouse, and 295 remain.
            Assert.Equal(capacity, Res.Stone);
            Assert.Equal(model.CapacityStone - 5, Res.MineStone);
            // The timer advances only by whole periods, so the extra 10 s stay uncounted for the
            // next gather.
            Assert.Equal(timer + 2 * model.ProductionPeriod, Res.StoneTimer);

            // With the warehouse full nothing moves.
            _game.Send(new CmdGatherRes(quarry));
            Assert.Equal(capacity, Res.Stone);
            Assert.Equal(model.CapacityStone - 5, Res.MineStone);
            Res.Stone = stone;
        }

        [Fact]
        public void ClearingDebrisGivesItsRewardAndRemovesThePile()
        {
            // Place 9 is what appears at the end of the request path checked below.
            var pile = new UserGarbage { Place = 9, Type = RewardType.Wood, Value = 50 };
            DataStorage.Garbages.Add(pile);
            Res.Wood = 0;
            _game.Send(new CmdCollectGarbage(pile));
            Assert.Equal(50, Res.Wood);
            Assert.DoesNotContain(pile, DataStorage.Garbages);
            Assert.NotNull(_game.LastRequest("garbage/9"));
        }

        /// <summary>
        /// Runs a test on the player's building with the given upgrade timer and its next level's model, then puts the
        /// building back.
        /// </summary>
        private static void WithBuilding(BuildingType type, int timer, Action<UserBuilding, BuildingModel> test)
        {
            // The player's building of the given type; its model is saved so it can be put back
            // after the test.
            var building = UserBuilding.Building(type);
            var model = building.Model;
            building.Timer = timer;
            try
            {
                // NextModel is read before the test runs, so the test receives the level above the
                // one it started at, even after the upgrade changes Model.
                test(building, building.NextModel);
            }
            finally
            {
                // The restore runs in finally, so a failing test still leaves the starting level.
                // The timer is always reset to 0, not to its earlier value.
                building.Model = model;
                building.Timer = 0;
            }
        }

        private static GatherButton AddGatherButton(GameObject parent, string name)
        {
            var go = new GameObject(name);
            // With worldPositionStays false, the child keeps its local position, rotation and
            // scale instead of being adjusted to keep its world placement.
            go.transform.SetParent(parent.transform, false);
            go.AddComponent<Image>();
            return go.AddComponent<GatherButton>();
        }
    }
}
