/*
 * Drives crew, unit, hero, equipment, potion and armory commands against the game's shared static
 * state and checks both the changed DataStorage values and the request paths the server received.
 * Each test builds a command, hands it to GameFixture.Send, which clears the recorded requests and
 * runs frames until the command completes, then asserts on DataStorage and on LastRequest. All
 * tests share one fixture and one set of statics, so the tests that change resources, models or
 * offers put them back in finally blocks. The NewUnit and Forget helpers add a throwaway unit and
 * remove it again with its hero ability rows.
 */
using System.Collections.Generic;
using System.Linq;
using StaticData;
using UserData;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs C1–C11 (crew, units, heroes) and N1's ratings: the commands the crew screens send.
    /// </summary>
    [Collection("Game")]
    public class CrewTests
    {
        /// <summary>
        /// Injected once per test class from the "Game" collection; its server and the game's
        /// statics carry over from earlier tests, so nothing here starts from a fresh state.
        /// </summary>
        private readonly GameFixture _game;

        public CrewTests(GameFixture game)
        {
            _game = game;
        }

        /// <summary>
        /// Gives the player the level-1 bar_king model through CmdChoiceHero, then crews it onto
        /// the first ship. The asserts expect the new hero to replace the previous captain, whose
        /// Ship drops to 0, to cost no crystals (Real unchanged), to own exactly one hero ability
        /// row, and to have produced both the inn/buy/7 and crew/unit requests.
        /// </summary>
        [Fact]
        public void StartingHeroIsFreeAndBecomesCaptain()
        {
            var ship = DataStorage.UserShips[0];
            var captain = ship.GetCaptain();
            var real = DataStorage.UserRes.Real;
            // ChoiseHero's btn_play_bar_king.
            var model = DataStorage.Units.Values.First(x => x.Level == 1 && x.Prefub == "bar_king");
            new CmdChoiceHero(model).DoIt();
            var hero = DataStorage.UserUnits.Find(x => x.Model.ID == model.ID);
            try
            {
                _game.Send(new CmdShipCrew(hero, ship));
                Assert.Same(hero, ship.GetCaptain());
                Assert.Equal(0, captain.Ship);
                Assert.Equal(real, DataStorage.UserRes.Real);
                Assert.Single(DataStorage.HeroAbilities, x => x.UnitIdx == hero.Idx);
                Assert.NotNull(_game.LastRequest("inn/buy/7"));
                Assert.NotNull(_game.LastRequest("crew/unit/" + hero.Idx + "/1"));
            }
            finally
            {
                // Undoes the hire and the crewing: Forget drops the hero with its ability rows,
                // and the old captain gets the ship's Idx back so later tests find the same
                // captain.
                Forget(hero);
                captain.Ship = ship.Idx;
            }
        }

        [Fact]
        public void TavernSellsASailorForGold()
        {
            var gold = DataStorage.UserRes.Gold;
            // With false as the second argument the purchase is expected in gold: model 3 costs
            // 100, so gold falls by exactly that.
            _game.Send(new CmdBuyUnits(3, false));
            // The bought unit is taken from the end of UserUnits, which relies on the purchase
            // appending it there.
            var sailor = DataStorage.UserUnits.Last();
            // Removed before the asserts run, so a failing assert still leaves the crew as it was.
            Forget(sailor);
            Assert.Equal(3, sailor.Model.ID);
            Assert.Equal(gold - 100, DataStorage.UserRes.Gold);
            Assert.NotNull(_game.LastRequest("inn/buy/3"));
        }

        [Fact]
        public void HiringAHeroForCrystalsClearsTheOfferThatGivesIt()
        {
            var res = DataStorage.UserRes;
            var real = res.Real;
            var offer = DataStorage.UserAction.Model;
            // Swaps in an offer whose only reward is unit 7, so buying that unit should use up the
            // offer and set UserAction.Model to null; the original offer is restored in finally.
            DataStorage.UserAction.Model = new ActionModel { Rewards = { new ActionRewardModel { Type = RewardType.Unit, Value = 7 } } };
            try
            {
                // CaptainItem.OnRealBuyClick in the captain picker.
                _game.Send(new CmdBuyUnits(7, true));
                Assert.Equal(real - 50, res.Real);
                Assert.Null(DataStorage.UserAction.Model);
                Assert.NotNull(_game.LastRequest("inn/buyhero/7"));
            }
            finally
            {
                // The hired hero is found by its model ID 7, since the command does not hand the
                // new unit back.
                Forget(DataStorage.UserUnits.Find(x => x.Model.ID == 7));
                DataStorage.UserAction.Model = offer;
                res.Real = real;
            }
        }

        [Fact]
        public void LevelupOfferRaisesABoughtUnitToTheTopHeroLevel()
        {
            var captain = DataStorage.UserUnits.First(x => x.Idx == 1);
            var res = DataStorage.UserRes;
            var real = res.Real;
            // Makes the player's first unit a level-2 model, and GetMaxHeroLevel(true) is called
            // right after so the top hero level follows the change; finally repeats the call after
            // restoring Units[1].
            captain.Model = DataStorage.Units[2];
            UserUnit.GetMaxHeroLevel(true);
            var sailor = NewUnit(3);
            try
            {
                // The boost is expected to lift the bought sailor from model 3 to model 4 for 7
                // Real, with the unit's Idx in the request path.
                _game.Send(new CmdUnitsBoostLevel(sailor));
                Assert.Equal(4, sailor.Model.ID);
                Assert.Equal(real - 7, res.Real);
                Assert.NotNull(_game.LastRequest("inn/boost/" + sailor.Idx));
            }
            finally
            {
                Forget(sailor);
                captain.Model = DataStorage.Units[1];
                UserUnit.GetMaxHeroLevel(true);
                res.Real = real;
            }
        }

        [Fact]
        public void SwordIsWornThenTakenOff()
        {
            var sailor = NewUnit(3);
            // Takes any inventory entry whose Equip ID is 1; the entry must already exist in the
            // loaded data, because First throws when none matches.
            var sword = DataStorage.Inventory.First(x => x.Equip != null && x.Equip.ID == 1);
            try
            {
                // Equipping into slot 1 sets MainHand to the item's ID 1 and clears the item's
                // IsNew mark; sending null for the same slot takes it off again and MainHand
                // returns to 0.
                _game.Send(new CmdUnitEquip(sailor, sword, 1));
                Assert.Equal(1, sailor.MainHand);
                Assert.False(sword.IsNew);
                Assert.NotNull(_game.LastRequest("equip/wear/1/" + sailor.Idx + "/1"));
                _game.Send(new CmdUnitEquip(sailor, null, 1));
                Assert.Equal(0, sailor.MainHand);
            }
            finally
            {
                Forget(sailor);
            }
        }

        [Fact]
        public void DismissedUnitLeavesTheCrew()
        {
            var sailor = NewUnit(3);
            // No finally is needed here: the fire command itself is expected to remove the unit
            // from UserUnits.
            _game.Send(new CmdUnitFire(sailor));
            Assert.DoesNotContain(sailor, DataStorage.UserUnits);
            Assert.NotNull(_game.LastRequest("inn/fire/" + sailor.Idx));
        }

        [Fact]
        public void TalentRaisesAnAbilityAndAPaidResetGivesItBack()
        {
            var hero = DataStorage.UserUnits.First(x => x.Idx == 1);
            // This is the very ability row the commands change, so its fields can be asserted
            // directly after each Send and reset in finally.
            var strike = DataStorage.HeroAbilities.First(x => x.UnitIdx == 1 && x.Ability == 1);
            var res = DataStorage.UserRes;
            var real = res.Real;
            var talents = hero.Talents;
            // A level-2 hero with its five talents unspent.
            hero.Model = DataStorage.Units[2];
            hero.Talents = 5;
            try
            {
                // UpAbilItem.OnUpClick: the strike (avatar 1) to level 2 for one talent.
                _game.Send(new CmdUnitUpAbils(hero, 1));
                // The upgrade is expected to turn the row's Ability value from 1 to 4 and spend
                // one of the five talents (5 → 4); both values are compared in one array.
                Assert.Equal(new[] { 4, 4 }, new[] { strike.Ability, hero.Talents });
                Assert.NotNull(_game.LastRequest("user/heroabilities/up/1/1"));
                // UpgradeAbils.ConfirmUpSkull: TalentsResetPricePerLevel (1) per level above the first.
                _game.Send(new CmdUnitResetAbils(hero));
                // After the reset the row is back at 1, all five talents return and exactly one
                // Real is charged.
                Assert.Equal(new[] { 1, 5, real - 1 }, new[] { strike.Ability, hero.Talents, res.Real });
                Assert.NotNull(_game.LastRequest("user/heroabilities/reset/1"));
            }
            finally
            {
                hero.Model = DataStorage.Units[1];
                hero.Talents = talents;
                strike.Ability = 1;
                res.Real = real;
            }
        }

        [Fact]
        public void ExpPotionCarriesOverALevelButStopsAtTheTierCap()
        {
            // Adds two copies of potion 1 before the count is read, so count - 2 at the end proves
            // each drink used one copy.
            UserEquip.Add(BagItemType.Potion, 1, 2, false);
            var potion = UserEquip.FindPotion(1);
            var count = potion.Count;
            var sailor = NewUnit(3);
            var capped = NewUnit(5);
            sailor.Exp = 30;
            capped.Exp = 480;
            try
            {
                // 30 + 50 passes level 1's 50: level 2 with 30 left.
                _game.Send(new CmdDrinkPotion(sailor, DataStorage.Potions[1]));
                Assert.Equal(new[] { 4, 30 }, new[] { sailor.Model.ID, sailor.Exp });
                Assert.NotNull(_game.LastRequest("voodoo/drink/1/" + sailor.Idx));
                // Level 10 ends a tier: the experience stops full though level 11 exists (VooDoo sells it).
                _game.Send(new CmdDrinkPotion(capped, DataStorage.Potions[1]));
                // Worked case: 480 + 50 = 530 experience, held at 500, and the unit stays model 5
                // instead of moving up.
                Assert.Equal(new[] { 5, 500 }, new[] { capped.Model.ID, capped.Exp });
                Assert.Equal(count - 2, potion.Count);
            }
            finally
            {
                Forget(sailor);
                Forget(capped);
            }
        }

        [Fact]
        public void CappedUnitIsRaisedToTheNextTierForCrystals()
        {
            var capped = NewUnit(5);
            capped.Exp = 500;
            var res = DataStorage.UserRes;
            var real = res.Real;
            try
            {
                // VooDooUpgradeInfo's btn_up_skull: the level-11 row's price.
                _game.Send(new CmdUnitUpgrade(capped, true));
                // The upgrade moves the capped unit from model 5 to model 6, resets its experience
                // from 500 to 0 and charges 25 Real.
                Assert.Equal(new[] { 6, 0, real - 25 }, new[] { capped.Model.ID, capped.Exp, res.Real });
                Assert.NotNull(_game.LastRequest("voodoo/upgrade/" + capped.Idx + "/2"));
            }
            finally
            {
                Forget(capped);
                res.Real = real;
            }
        }

        [Fact]
        public void ArmoryUpgradesTheCannonForWoodAndStoneTimesCapacity()
        {
            var cannon = DataStorage.UserSupports.First(x => x.Model.Avatar == 1);
            var res = DataStorage.UserRes;
            int wood = res.Wood, stone = res.Stone;
            // Puts the cannon back on level 1 before upgrading, whatever earlier tests left, so
            // the costs below are always computed from the same level.
            cannon.Model = DataStorage.Supports[1];
            try
            {
                // Armory's btn_up: level 2 costs 50 wood and 50 stone, times Capacity 4.
                _game.Send(new CmdUpgradeSupport(cannon.Model, false));
                // Worked case: 50 wood and 50 stone times Capacity 4 gives 200 of each, and the
                // cannon's model ID goes from 1 to 2.
                Assert.Equal(new[] { 2, wood - 200, stone - 200 }, new[] { cannon.Model.ID, res.Wood, res.Stone });
                Assert.NotNull(_game.LastRequest("armory/upgrade/1/1"));
            }
            finally
            {
                cannon.Model = DataStorage.Supports[1];
                res.Wood = wood;
                res.Stone = stone;
            }
        }

        /// <summary>
        /// Grants a unit reward for the given model ID and returns the last unit in UserUnits,
        /// which relies on GainReward appending the new unit.
        /// </summary>
        private static UserUnit NewUnit(int id)
        {
            DataStorage.GainReward(RewardType.Unit, id);
            return DataStorage.UserUnits.Last();
        }

        /// <summary>
        /// Hero abilities are kept in their own list keyed by UnitIdx, so removing a unit also
        /// drops every ability row carrying its Idx; otherwise the rows would stay behind for later
        /// tests.
        /// </summary>
        private static void Forget(UserUnit unit)
        {
            DataStorage.UserUnits.Remove(unit);
            DataStorage.HeroAbilities.RemoveAll(x => x.UnitIdx == unit.Idx);
        }
    }
}
