/*
 * Tests the shark chest and reward chests. It covers generating the daily shark chest, speeding up
 * the shark timer at the server's price, and mapping feed to scale tiers. It also covers loading a
 * pending reward chest and assigning its items to the bag, and turning a reward tile into feed.
 * Canned server answers are set with SetAnswer and cleared in finally. Shark or chest state is
 * then requested from the server again with CmdRequestUser, so local changes don't carry into
 * other tests.
 */
using System.Linq;
using StaticData;
using UnityEngine;
using UnityEngine.UI;
using UserData;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs K1–K3 (the daily shark chest, its speed-up, the feed scale) and L1–L2 (collecting a
    /// reward chest, turning a reward into feed).
    /// </summary>
    [Collection("Game")]
    public class SharkTests
    {
        private readonly GameFixture _game;

        public SharkTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void ReadyDailyChestIsGeneratedAndStaysOpenable()
        {
            // The rewards are cleared so the assertion sees only what the generate command
            // produced.
            DataStorage.UserShark.Rewards.Clear();
            try
            {
                var now = UnixTimeStamp.TimeStamp;
                _game.Send(new Assets_Scripts_Network.NetCommands.CmdSharkReward());
                // Select keeps the list order, so gold must come before wood.
                Assert.Equal(new[] { RewardType.Gold, RewardType.Wood }, DataStorage.UserShark.Rewards.Select(r => r.Type));
                Assert.Equal(5, DataStorage.UserShark.OldFeed);
                // The new timer lies between the time before the send and the time now.
                Assert.InRange(DataStorage.UserShark.Timer, now, UnixTimeStamp.TimeStamp);
                Assert.NotNull(_game.LastRequest("user/shark/generate-reward"));
            }
            finally
            {
                // Requesting the shark state again replaces what this test changed.
                _game.Send(new CmdRequestUser(UserSync.Shark));
            }
        }

        [Fact]
        public void SpeedUpMakesTheChestReadyAndSettlesTheServerPrice()
        {
            // The canned price of 7 differs from the 5 passed to the command; with crystals set to
            // 100, 100 - 7 = 93 shows the server's price is charged.
            _game.Server.SetAnswer("user/shark/speedup", "{\"Price\": 7}");
            DataStorage.UserShark.Timer = UnixTimeStamp.TimeStamp + 3600;
            DataStorage.UserRes.Real = 100;
            try
            {
                _game.Send(new Assets_Scripts_Network.NetCommands.CmdSharkSpeedup(5));
                Assert.Equal(93, DataStorage.UserRes.Real);
                Assert.True(DataStorage.UserShark.Timer <= UnixTimeStamp.TimeStamp);
                Assert.NotNull(_game.LastRequest("user/shark/speedup"));
            }
            finally
            {
                _game.Server.SetAnswer("user/shark/speedup", null);
                _game.Send(new CmdRequestUser(UserSync.Shark));
            }
        }

        [Fact]
        public void FeedFillsTheScaleTierByTier()
        {
            // Tiers start at SharkScale 0, 10, 20, 30, 40, 50; the last one holds any feed above it.
            Assert.Equal(new[] { 0, 0, 1, 2, 5, 5 }, new[] { 0, 9, 10, 25, 50, 500 }.Select(DataStorage.GetChestForFeed));
            var feed = DataStorage.UserShark.Feed;
            try
            {
                DataStorage.UserShark.Feed = 5;
                // 5 + 10 = 15, which is past tier 1's start of 10 and below 20, so the chest is 1.
                DataStorage.GainReward(RewardType.Feed, 10);
                Assert.Equal(15, DataStorage.UserShark.Feed);
                Assert.Equal(1, DataStorage.GetChestForFeed(DataStorage.UserShark.Feed));
            }
            finally
            {
                DataStorage.UserShark.Feed = feed;
            }
        }

        [Fact]
        public void PendingChestIsLoadedAndItsItemsGoToTheBag()
        {
            _game.Server.SetAnswer("user/chest", "{\"UserChest\": {\"Type\": \"Adventure\", \"Quality\": \"Common\", \"Slots\": ["
                + "{\"Type\": \"Equip\", \"Value\": 3, \"Idx\": 0}, {\"Type\": \"Gold\", \"Value\": 100, \"Idx\": 1}]}}");
            // FindWear(3) must already exist, since reading Count on null would throw.
            var armour = UserEquip.FindWear(3).Count;
            var gold = DataStorage.UserRes.Gold;
            try
            {
                // A pending chest is what sends IslandScreen and Adventures to "reward_manager unknown".
                _game.Send(new CmdRequestUser(UserSync.Chest));
                Assert.Equal(ChestType.Adventure, DataStorage.UserChest.Type);
                // RewardManagerScreen.CollectChestReward: every item gained, the bag items' Idx assigned.
                foreach (var reward in DataStorage.UserChest.Rewards)
                    DataStorage.GainReward(reward.Type, reward.Value, "adventure_reward", "reward", true);
                // Index "0" is the Equip slot's Idx, which gives the armour its bag place and
                // appears at the end of the request path.
                _game.Send(new CmdChestAssign("0"));
                Assert.Equal(armour + 1, UserEquip.FindWear(3).Count);
                Assert.Equal(gold + 100, DataStorage.UserRes.Gold);
                Assert.NotNull(_game.LastRequest("user/chest/assign/0"));
            }
            finally
            {
                _game.Server.SetAnswer("user/chest", null);
                _game.Send(new CmdRequestUser(UserSync.Chest));
                // The armour count is set back on the existing stack, and the chest is reloaded
                // without the canned answer.
                UserEquip.FindWear(3).Count = armour;
            }
        }

        [Fact]
        public void RewardTurnedToFeedBecomesAFeedTileOfItsFeedCost()
        {
            // The icon, checkmark and text children exist before RewardItem is added.
            var tile = new GameObject("item_0");
            new GameObject("icon", typeof(Image)).transform.SetParent(tile.transform);
            new GameObject("checkmark", typeof(Button)).transform.SetParent(tile.transform);
            new GameObject("txt_powder_val", typeof(Text)).transform.SetParent(tile.transform);
            try
            {
                var item = tile.AddComponent<RewardItem>();
                // As RewardManagerScreen.ShowRewards sets up a chest's sword (FeedCost 1) in slot Idx 4.
                item.Setup(RewardType.Equip, 1, true);
                item.AssignIdx = 4;
                item.FeedPrice = 0f;
                var checkbox = tile.GetComponentInChildren<Button>();
                Assert.True(checkbox.gameObject.activeSelf);
                _game.Server.ClearRequests();
                // The click sends a request with the tile's AssignIdx of 4, and the tile becomes
                // feed worth the sword's FeedCost of 1, no longer for the bag.
                checkbox.onClick.Invoke();
                Assert.True(GameFixture.Run(() => _game.LastRequest("user/chest/dis/4") != null));
                Assert.Equal(RewardType.Feed, item.Type);
                Assert.Equal(1, item.Value);
                Assert.False(item.IsForInventory);
                // A converted tile offers no second conversion.
                Assert.False(checkbox.gameObject.activeSelf);
            }
            finally
            {
                // Destroying in finally removes the tile even when an assertion fails.
                Object.Destroy(tile);
            }
        }
    }
}
