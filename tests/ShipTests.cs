/*
 * Tests ship crew commands on the game fixture. Each test takes live objects from DataStorage and
 * sends commands through _game.Send. It then checks both the changed fields and the request path
 * the fixture recorded. A finally block puts the fields back, because tests in the "Game"
 * collection share this state.
 */
using System.Linq;
using Assets_Scripts_Network.NetCommands;
using StaticData;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs D1 and D2: the ship's crew and captain, its supports and their paid recharge.
    /// </summary>
    [Collection("Game")]
    public class ShipTests
    {
        /// <summary>
        /// Shared through the "Game" collection. It sends commands and records the server requests
        /// they make.
        /// </summary>
        private readonly GameFixture _game;

        public ShipTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void SailorBoardsAndLeavesAndAnotherHeroTakesTheCaptainsPlace()
        {
            var ship = DataStorage.UserShips[0];
            // The checked paths expect this unit's index 3 and the ship's index 1, as in
            // "crew/unit/3/1".
            var sailor = DataStorage.UserUnits.First(x => x.Idx == 3);
            var captain = ship.GetCaptain();
            DataStorage.GainReward(RewardType.Unit, 1);
            // The test takes the unit added by the reward as the last entry in UserUnits.
            var hero = DataStorage.UserUnits.Last();
            try
            {
                // Ship: a reserve click, then a crew click.
                _game.Send(new CmdShipCrew(sailor, ship));
                Assert.Equal(ship.Idx, sailor.Ship);
                Assert.NotNull(_game.LastRequest("crew/unit/3/1"));
                _game.Send(new CmdShipCrewReserv(sailor));
                Assert.Equal(0, sailor.Ship);
                Assert.NotNull(_game.LastRequest("crew/reserve/unit/3"));
                // btn_right: the next hero is captain, the old one goes to the reserve.
                _game.Send(new CmdShipCrew(hero, ship));
                Assert.Same(hero, ship.GetCaptain());
                // Ship 0 means the reserve, so the replaced captain has left the ship.
                Assert.Equal(0, captain.Ship);
            }
            finally
            {
                // Restores the crew as it was, then removes the added hero and its abilities so
                // later tests see the original units.
                sailor.Ship = 0;
                captain.Ship = ship.Idx;
                DataStorage.UserUnits.Remove(hero);
                DataStorage.HeroAbilities.RemoveAll(x => x.UnitIdx == hero.Idx);
            }
        }

        [Fact]
        public void CannonLeavesIsRechargedForCrystalsAndBoardsAgain()
        {
            var ship = DataStorage.UserShips[0];
            // The support whose model has Avatar 1. Its support paths below use index 1.
            var cannon = DataStorage.UserSupports.First(x => x.Model.Avatar == 1);
            var res = DataStorage.UserRes;
            // Captured so the crystal cost can be checked and then given back.
            var real = res.Real;
            try
            {
                // CrewManagerWindow: btn_support_out, then btn_charge_skull on the reloading cannon, then btn_use.
                _game.Send(new CmdShipCrewReserv(cannon));
                Assert.Equal(0, cannon.Ship);
                Assert.NotNull(_game.LastRequest("crew/reserve/support/1"));
                // An empty cannon still reloading, 600 past the current timestamp, is the state
                // where a paid recharge applies.
                cannon.Count = 0;
                cannon.FreeReloadTimer = UnixTimeStamp.TimeStamp + 600;
                _game.Send(new CmdSupportBoost(cannon));
                // One assert over three values: Count is filled to Capacity, the timer is cleared
                // to 0 and RealCost is taken from Real. For example, Real 50 with RealCost 10
                // expects 40.
                Assert.Equal(new[] { cannon.Model.Capacity, 0, real - cannon.Model.RealCost },
                    new[] { cannon.Count, cannon.FreeReloadTimer, res.Real });
                Assert.NotNull(_game.LastRequest("armory/supports/1/payablereload/real"));
                _game.Send(new CmdShipCrew(cannon, ship));
                Assert.Equal(ship.Idx, cannon.Ship);
                Assert.NotNull(_game.LastRequest("crew/support/1/1"));
            }
            finally
            {
                cannon.Ship = ship.Idx;
                cannon.Count = cannon.Model.Capacity;
                res.Real = real;
            }
        }
    }
}
