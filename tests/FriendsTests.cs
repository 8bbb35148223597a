using System.Collections.Generic;
using System.Linq;
using StaticData;
using UserData;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs N1–N4 and N8: the friends list, invites, the friendship state table, energy gifts and
    /// the reward for a shared congratulation.
    /// </summary>
    [Collection("Game")]
    public class FriendsTests
    {
        private readonly GameFixture _game;

        public FriendsTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void FriendsListIsMergedThenRatedAndShowsTheCaptain()
        {
            var friend = UserFriend.Get(1, 2);
            // Each scene change (InterimGui) resyncs the friends and asks their shards for their captains.
            DataLoader.SyncFriends();
            Assert.True(GameFixture.Run(() => friend.Captain != null), "captain not fetched from the friend's shard");
            Assert.Equal(1, friend.Captain.Model.ID);
            Assert.Contains(friend.CapAbils, a => a.Ability == 2);
            var count = DataStorage.UserFriends.Count;
            DataStorage.UserRatings = new List<UserRatings>();
            CmdUserRating rating = null;
            _game.Send(new CmdFriendsGet(() => { rating = new CmdUserRating(null); rating.DoIt(); }));
            Assert.True(GameFixture.Run(() => rating.Complete));
            Assert.Equal(count, DataStorage.UserFriends.Count);
            Assert.Equal(FriendState.Friend, friend.UserState);
            Assert.Equal(20, DataStorage.UserRatings.Single(x => x.User == friend.FriendId).Rating);
            Assert.NotNull(_game.LastRequest("friends/ratings"));
        }

        [Fact]
        public void InviteByIdAddsAnInvitedFriendWithItsCaptain()
        {
            _game.Server.SetAnswer("friends/invite/3", "{\"Friend\": {\"User\": 1, \"Friend\": 3, \"State\": \"Invited\", \"Shard\": \"{self}\"}}");
            _game.Server.SetAnswer("friend/3", "{\"Captain\": {\"User\": 3, \"Unit\": 1}}");
            var friend = new UserFriend { User = 1, Friend = 3 };
            try
            {
                _game.Send(new CmdFriendsAction(friend, FriendCommand.Invite));
                Assert.Contains(friend, DataStorage.UserFriends);
                Assert.Equal(FriendState.Invite, friend.UserState);
                Assert.True(GameFixture.Run(() => friend.Captain != null));
            }
            finally
            {
                DataStorage.UserFriends.Remove(friend);
                _game.Server.SetAnswer("friends/invite/3", null);
                _game.Server.SetAnswer("friend/3", null);
            }
        }

        [Fact]
        public void InviteOverTheFriendLimitOrToNoSuchUserAddsNobody()
        {
            var count = DataStorage.UserFriends.Count;
            _game.Server.SetAnswer("friends/invite/4", "{\"Errors\": [4103]}");
            try
            {
                var full = new CmdFriendsAction(new UserFriend { User = 1, Friend = 4 }, FriendCommand.Invite);
                _game.Send(full);
                Assert.Contains(4103, full.Errors);
                _game.Send(new CmdFriendsAction(new UserFriend { User = 1, Friend = 5 }, FriendCommand.Invite));
                Assert.Equal(count, DataStorage.UserFriends.Count);
            }
            finally
            {
                _game.Server.SetAnswer("friends/invite/4", null);
            }
        }

        [Fact]
        public void FriendshipMovesBetweenTabsAndAWithdrawnInviteLeaves()
        {
            var received = new UserFriend { User = 6, Friend = 1, PairState = FriendPairState.Invited };
            var sent = new UserFriend { User = 1, Friend = 7, PairState = FriendPairState.Invited };
            DataStorage.UserFriends.AddRange(new[] { received, sent });
            try
            {
                var steps = new[] { FriendCommand.Ignore, FriendCommand.Unignore, FriendCommand.Remove, FriendCommand.Unremove };
                var states = new[] { FriendState.Ignore, FriendState.Friend, FriendState.Removed, FriendState.Friend };
                for (var i = 0; i < steps.Length; i++)
                {
                    _game.Send(new CmdFriendsAction(received, steps[i]));
                    Assert.Equal(states[i], received.UserState);
                }
                Assert.NotNull(_game.LastRequest("friends/unremove/6"));
                _game.Send(new CmdFriendsAction(sent, FriendCommand.Remove));
                Assert.DoesNotContain(sent, DataStorage.UserFriends);
            }
            finally
            {
                DataStorage.UserFriends.Remove(received);
                DataStorage.UserFriends.Remove(sent);
            }
        }

        [Fact]
        public void EnergyGiftStartsTheFriendsTimerAndUsesUpAGift()
        {
            var friend = new UserFriend { User = 1, Friend = 8, PairState = FriendPairState.Friended };
            DataStorage.UserFriends.Add(friend);
            try
            {
                var left = UserFriend.GiftsCountLeft();
                var now = UnixTimeStamp.TimeStamp;
                _game.Send(new CmdFriendsAction(friend, FriendCommand.Gift));
                Assert.InRange(friend.EnergyTimer, now + 10005, UnixTimeStamp.TimeStamp + 10005);
                Assert.Equal(left - 1, UserFriend.GiftsCountLeft());
                Assert.NotNull(_game.LastRequest("friends/gift/8"));
            }
            finally
            {
                DataStorage.UserFriends.Remove(friend);
            }
        }

        [Fact]
        public void SharedCongratulationIsRewardedOnce()
        {
            var share = DataStorage.Sharings[1];
            var real = DataStorage.UserRes.Real;
            _game.Send(new CmdSharingReward(share));
            Assert.Equal(real + share.RewardValue, DataStorage.UserRes.Real);
            Assert.NotNull(_game.LastRequest("user/sharing/1"));
            Assert.False(GratsWindow.CheckGratsAndShow(share.Type, share.Value));
        }
    }
}
