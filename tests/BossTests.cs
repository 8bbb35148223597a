/*
 * These tests cover the big boss commands (refresh, start, saving HP, buying tries and resetting a
 * friend's cooldown) against the fake server's canned answers. Each test keeps its own reference
 * to the boss and its crystal count, changes the boss and friend objects in DataStorage, and
 * checks the requests sent and the fields changed. RestoreBoss then resets the server's data and
 * syncs the boss again, because a test can drop the boss or spend its tries.
 */
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs G1–G5: the big boss. Each test puts the boss back as the server has it.
    /// </summary>
    [Collection("Game")]
    public class BossTests
    {
        private readonly GameFixture _game;

        public BossTests(GameFixture game)
        {
            _game = game;
        }

        /// <summary>
        /// Puts the original object back first, because a test may have set it to null. A Boss sync
        /// then brings its fields back to what the server holds, and the crystals are set last so
        /// they end at the given amount.
        /// </summary>
        private void RestoreBoss(UserData.UserBoss boss, int real)
        {
            _game.Server.ResetData();
            DataStorage.UserBoss = boss;
            boss.Friend = null;
            _game.Send(new CmdRequestUser(UserSync.Boss));
            DataStorage.UserRes.Real = real;
        }

        [Fact]
        public void RefreshUpdatesTheBossInPlaceAndAKilledBossIsDropped()
        {
            var boss = DataStorage.UserBoss;
            // Zeroed so the refresh can be seen to set tries back to 3.
            boss.Try = 0;
            try
            {
                _game.Send(new CmdRequestUser(UserSync.Boss));
                Assert.NotNull(_game.LastRequest("bigboss"));
                // The refresh updates the existing object in place rather than replacing it.
                Assert.Same(boss, DataStorage.UserBoss);
                Assert.Equal(3, boss.Try);
                Assert.Equal(new[] { 500, 100 }, boss.Hp);

                // An answer with Boss 0 makes the game drop its boss.
                _game.Server.SetAnswer("bigboss", "{\"Bigboss\": {\"Boss\": 0}}");
                _game.Send(new CmdRequestUser(UserSync.Boss));
                Assert.Null(DataStorage.UserBoss);
            }
            finally
            {
                // The current crystal count is passed, so restoring changes only the boss.
                RestoreBoss(boss, DataStorage.UserRes.Real);
            }
        }

        [Fact]
        public void FightSpendsATryOnTheAnswerStartsTheFriendsCooldownAndSavesHp()
        {
            var boss = DataStorage.UserBoss;
            var friend = DataStorage.UserFriends[0];
            var adventureId = BattleScreensManager.AdventureId;
            var scene = InterimGui.LoadScene;
            int tries = boss.Try;
            boss.Friend = friend;
            // A timer of 0 lets the test see the start set the friend's cooldown.
            friend.BossTimer = 0;
            try
            {
                _game.Send(new CmdBossStart());
                Assert.NotNull(_game.LastRequest("bigboss/start/1/1"));
                // The try is spent once the server answers the start.
                Assert.Equal(tries - 1, boss.Try);
                Assert.True(BattleScreensManager.BossMode);
                Assert.Equal(-1, BattleScreensManager.AdventureId);
                Assert.Equal("default_boss", BattleScreensManager.BattleGrid);
                Assert.Equal("boss_1", BattleScreensManager.AdvScenePrefub);
                Assert.Equal("arena_adv", InterimGui.LoadScene);
                // Setting the friend's cooldown and sending its request happen after the start
                // returns, so they are awaited.
                Assert.True(GameFixture.Run(() => friend.BossTimer > 5));
                Assert.NotNull(_game.LastRequest("friends/bigboss/2"));

                boss.Hp[0] = 120;
                _game.Send(new CmdBossHealth());
                // Each boss Hp entry becomes one Crew item. Hp is [500, 100] before the change, so
                // setting the first to 120 shows as 120 and 100.
                var crew = utils.JSON.Parse(_game.LastRequest("bigboss/savehp").Body).GetArray("Crew");
                Assert.Equal(2, crew.Count);
                Assert.Equal(1, crew[0].GetInt("ID"));
                Assert.Equal(120, crew[0].GetInt("Hp"));
                Assert.Equal(100, crew[1].GetInt("Hp"));
            }
            finally
            {
                // Ends boss mode and puts back the battle and scene values that the start changed.
                BattleScreensManager.BossMode = false;
                BattleScreensManager.AdventureId = adventureId;
                InterimGui.LoadScene = scene;
                RestoreBoss(boss, DataStorage.UserRes.Real);
            }
        }

        [Fact]
        public void BuyingATryCostsTheDiscountPriceWhileDiscountsLastThenTheFullPrice()
        {
            var boss = DataStorage.UserBoss;
            int real = DataStorage.UserRes.Real;
            boss.Try = 0;
            // One discount try left: the first purchase should use it at 5 crystals, and the next
            // one should cost the full 10.
            boss.TryWithDiscount = 1;
            try
            {
                _game.Send(new CmdBossBuyTry(false));
                Assert.NotNull(_game.LastRequest("bigboss/tries/buy-at-discount"));
                Assert.Equal(1, boss.Try);
                Assert.Equal(0, boss.TryWithDiscount);
                Assert.Equal(real - 5, DataStorage.UserRes.Real);

                _game.Send(new CmdBossBuyTry(false));
                Assert.NotNull(_game.LastRequest("bigboss/tries/buy"));
                Assert.Equal(2, boss.Try);
                Assert.Equal(real - 5 - 10, DataStorage.UserRes.Real);
            }
            finally
            {
                RestoreBoss(boss, real);
            }
        }

        [Fact]
        public void ATryForAnAdCostsNoCrystals()
        {
            var boss = DataStorage.UserBoss;
            int real = DataStorage.UserRes.Real;
            boss.Try = 0;
            // Two discount tries; watching an ad uses one up (2 → 1) while costing no crystals.
            boss.TryWithDiscount = 2;
            try
            {
                _game.Send(new CmdBossBuyTry(true));
                Assert.NotNull(_game.LastRequest("bigboss/tries/view-ads"));
                Assert.Equal(1, boss.Try);
                Assert.Equal(1, boss.TryWithDiscount);
                Assert.Equal(real, DataStorage.UserRes.Real);
            }
            finally
            {
                RestoreBoss(boss, real);
            }
        }

        [Fact]
        public void ResettingAFriendsCooldownCostsTheConstant()
        {
            var friend = DataStorage.UserFriends[0];
            int real = DataStorage.UserRes.Real;
            int timer = friend.BossTimer;
            // An hour of cooldown left; the reset should clear it to 0 for 100 crystals.
            friend.BossTimer = UnixTimeStamp.TimeStamp + 3600;
            try
            {
                _game.Send(new CmdBossFriendReset(friend));
                Assert.NotNull(_game.LastRequest("friends/bigboss/reset/2"));
                Assert.Equal(0, friend.BossTimer);
                Assert.Equal(real - 100, DataStorage.UserRes.Real);
            }
            finally
            {
                // Puts back the timer and crystals; no request here restores them on the server
                // side.
                friend.BossTimer = timer;
                DataStorage.UserRes.Real = real;
            }
        }
    }
}
