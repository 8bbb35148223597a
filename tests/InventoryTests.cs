/*
 * Covers bag and crafting commands: selling, drinking, enlarging the bag, buying and crafting at
 * the smithy, speeding up and collecting a craft, buying potions within a daily window and
 * exchanging at the market. Each test reads the values it will touch, sends commands through
 * GameFixture.Send and checks the changed resources, counts, timers and request paths. Resources
 * and crafts are put back at the end so the shared static state stays the same for later tests.
 */
using System.Linq;
using StaticData;
using UserData;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs I2–I9: sell, drink, enlarge the bag, craft, speed up and collect, buy a potion, the market.
    /// </summary>
    [Collection("Game")]
    public class InventoryTests
    {
        /// <summary>
        /// Shared fixture; resources changed here are seen by every later test unless put back.
        /// </summary>
        private readonly GameFixture _game;

        public InventoryTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void SellingAnItemTakesOneCopyAndPaysItsPrice()
        {
            // Adds one copy of equip 3 first, so there is always a copy to sell.
            UserEquip.Add(BagItemType.Equip, 3, 1, false);
            var armour = UserEquip.FindWear(3);
            int count = armour.Count;
            long gold = DataStorage.UserRes.Gold;
            _game.Send(new CmdEquipSell(armour));
            Assert.Equal(count - 1, armour.Count);
            Assert.Equal(gold + armour.Equip.SellPrice, DataStorage.UserRes.Gold);
            Assert.NotNull(_game.LastRequest("equip/sell/Equip/3"));
            // Only gold is restored; the sold copy is not put back.
            DataStorage.UserRes.Gold = gold;
        }

        [Fact]
        public void EnergyPotionRaisesEnergyUpToTheCap()
        {
            int energy = DataStorage.UserRes.Energy;
            int cap = DataStorage.UserProgress.GetEnergyCap();
            UserEquip.Add(BagItemType.Potion, 2, 1, false);
            var potion = UserEquip.FindPotion(2);
            int count = potion.Count;
            // Starts 5 below the cap so the drink should stop exactly at the cap, not above it.
            DataStorage.UserRes.Energy = cap - 5;
            _game.Send(new CmdDrinkPotion(DataStorage.Potions[2]));
            Assert.Equal(cap, DataStorage.UserRes.Energy);
            Assert.Equal(count - 1, potion.Count);
            Assert.NotNull(_game.LastRequest("voodoo/energy/2"));
            DataStorage.UserRes.Energy = energy;
        }

        [Fact]
        public void EnlargingTheBagCostsTheBasePriceThenTwiceItPerStepBought()
        {
            var res = DataStorage.UserRes;
            int size = res.Inventory, real = res.Real;
            // Fixed starting values make the costs predictable: 100 → 90 Real for 20 → 25 slots,
            // then 90 → 70 for 25 → 30.
            res.Inventory = 20;
            res.Real = 100;
            _game.Send(new CmdEnlargeInventory());
            Assert.Equal(new[] { 25, 90 }, new[] { res.Inventory, res.Real });
            _game.Send(new CmdEnlargeInventory());
            Assert.Equal(new[] { 30, 70 }, new[] { res.Inventory, res.Real });
            Assert.NotNull(_game.LastRequest("equip/enlarge"));
            res.Inventory = size;
            res.Real = real;
        }

        [Fact]
        public void SmithyBuysMissingCopiesThenCraftsFromThree()
        {
            var sword = UserEquip.FindWear(1);
            int count = sword.Count;
            long gold = DataStorage.UserRes.Gold;
            // Leaves one sword, so buying two brings the count to the three a craft needs.
            sword.Count = 1;
            try
            {
                // Two copies cost 500 gold; the craft then uses all three (count 0), costs another
                // 200, and leaves a single craft of item 2 due in 120–125 seconds.
                _game.Send(new CmdCraftBuy(DataStorage.Equip[1], 2));
                Assert.Equal(3, sword.Count);
                Assert.Equal(gold - 500, DataStorage.UserRes.Gold);
                _game.Send(new CmdCraft(DataStorage.Equip[1], DataStorage.Equip[2]));
                Assert.Equal(0, sword.Count);
                Assert.Equal(gold - 700, DataStorage.UserRes.Gold);
                var craft = DataStorage.Crafts.Single();
                Assert.Equal(2, craft.Item);
                Assert.InRange(craft.Timer - UnixTimeStamp.TimeStamp, 120, 125);
                Assert.NotNull(_game.LastRequest("craft/create/Equip/1"));
            }
            finally
            {
                DataStorage.Crafts.Clear();
                sword.Count = count;
                DataStorage.UserRes.Gold = gold;
            }
        }

        [Fact]
        public void SpeedUpPastADayChargesTheShownPriceThenCollectGivesTheItem()
        {
            int real = DataStorage.UserRes.Real;
            DataStorage.UserRes.Real = 50000;
            // The timer is 86400 + 13601 = 100001 seconds ahead, chosen to run more than a day so
            // all three price bands apply.
            var craft = new UserCraft { Item = 2, Type = CraftType.Equip, Timer = UnixTimeStamp.TimeStamp + 86400 + 13601 };
            DataStorage.Crafts.Add(craft);
            try
            {
                _game.Send(new CmdCraftBoost(craft));
                // 6 h at 1, 18 h at 1/4, the rest at 1/8 (as CraftWindow.GetSpeedUpPrice shows it).
                Assert.Equal(50000 - (21600 + 16200 + 1700), DataStorage.UserRes.Real);
                Assert.True(craft.Timer <= UnixTimeStamp.TimeStamp);
                Assert.NotNull(_game.LastRequest("craft/boost/Equip"));
                _game.Send(new CmdCraftComplete(craft));
                Assert.Empty(DataStorage.Crafts);
                Assert.Equal(1, UserEquip.FindWear(2).Count);
                Assert.NotNull(_game.LastRequest("craft/complete/Equip"));
            }
            finally
            {
                DataStorage.Crafts.Clear();
                // Collecting adds equip 2 to the bag and to the new-equip list, so both are
                // removed to restore the earlier state.
                DataStorage.Inventory.RemoveAll(x => x.Equip != null && x.Equip.ID == 2);
                Options.Instance.InventarNewEquips.Remove(2);
                DataStorage.UserRes.Real = real;
            }
        }

        [Fact]
        public void SmithyRefusesTheTopQualityAndASecondCraft()
        {
            // CanUpgrade reads the static PetId and EquipId fields, so the test sets them directly
            // instead of opening the window.
            CraftWindow.PetId = 0;
            CraftWindow.EquipId = 2;
            Assert.False(CraftWindow.CanUpgrade());
            CraftWindow.EquipId = 1;
            Assert.True(CraftWindow.CanUpgrade());
            // Any pending craft makes CanUpgrade false, even for an item it accepted a moment
            // before.
            DataStorage.Crafts.Add(new UserCraft { Item = 2, Type = CraftType.Equip });
            Assert.False(CraftWindow.CanUpgrade());
            DataStorage.Crafts.Clear();
            CraftWindow.EquipId = 0;
        }

        [Fact]
        public void BuyingAPotionCountsPurchasesInADailyWindow()
        {
            var pot = DataStorage.UserPotions.Single(x => x.Potion == 1);
            int real = DataStorage.UserRes.Real, count = UserEquip.FindPotion(1).Count;
            // A window that expired one second ago makes the first purchase restart the count at 1
            // instead of going on from 4.
            pot.BuyCount = 4;
            pot.Timer = UnixTimeStamp.TimeStamp - 1;
            _game.Send(new CmdBuyExpPotions(DataStorage.Potions[1], 1));
            Assert.Equal(1, pot.BuyCount);
            _game.Send(new CmdBuyExpPotions(DataStorage.Potions[1], 1));
            Assert.Equal(2, pot.BuyCount);
            // The second purchase keeps the new window, which ends about a day after the purchase;
            // both purchases together cost 10 Real.
            Assert.InRange(pot.Timer - UnixTimeStamp.TimeStamp, 86400, 86405);
            Assert.Equal(count + 2, UserEquip.FindPotion(1).Count);
            Assert.Equal(real - 10, DataStorage.UserRes.Real);
            Assert.NotNull(_game.LastRequest("voodoo/buy/1/1"));
            UserEquip.FindPotion(1).Count = count;
            DataStorage.UserRes.Real = real;
            pot.BuyCount = 0;
            pot.Timer = 0;
        }

        [Fact]
        public void MarketExchangesSkullsForGoldAndHandsTheAnswerToTheScreen()
        {
            var res = DataStorage.UserRes;
            var goal = DataStorage.Objectives.Single(x => x.Type == ObjectivesType.ResourceGold);
            int real = res.Real, current = goal.Current;
            long gold = res.Gold;
            utils.JSONNode answer = null;
            // Send is not used here, so the recorded requests are cleared by hand as Send would
            // do.
            _game.Server.ClearRequests();
            // As Market does: the handler is set after DoIt, before the queue sends.
            var cmd = new CmdMarketChange("real", "gold", 100);
            cmd.DoIt();
            cmd.handlerComplete = node => answer = node;
            Assert.True(GameFixture.Run(() => cmd.Complete));
            // 100 gold needs x skulls with x*x/49 + 31x = 100, x = 3.2, rounded up.
            Assert.Equal(real - 4, res.Real);
            Assert.Equal(gold + 100, res.Gold);
            // The gold gained through the market also counts toward the ResourceGold objective.
            Assert.Equal(current + 100, goal.Current);
            Assert.NotNull(answer);
            Assert.NotNull(_game.LastRequest("market/real/gold/100"));
            res.Real = real;
            res.Gold = gold;
            goal.Current = current;
        }
    }
}
