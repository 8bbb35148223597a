/*
 * Exercises the friends commands against the shared game state: loading and merging the friends
 * list with ratings, invites with scripted server answers, moves between friendship states, energy
 * gifts and a shared congratulation. Most steps go through GameFixture.Send and check UserFriends,
 * the friend's UserState and the recorded request paths. Friends added for a test are removed
 * again in finally, and scripted answers are cleared with a null answer.
 */
using System.Collections.Generic;
using System.Linq;
using StaticData;
using UserData;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs N1–N4 and N8: friends list, invites, friendship states, energy gifts, a shared congratulation.
    /// </summary>
    [Collection("Game")]
    public class FriendsTests
    {
        /// <summary>
        /// Shared fixture; its Server lets a test script an answer for a single request path.
        /// </summary>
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
            Assert.True(GameFixture.Run(() => friend.Captain != null));
            Assert.Equal(1, friend.Captain.Model.ID);
            var count = DataStorage.UserFriends.Count;
            DataStorage.UserRatings = new List<UserRatings>();
            // The ratings command is passed as the friends command's callback, so it starts only
            // once the friends answer is handled; the test then waits for it separately.
            var rating = new CmdUserRating(null);
            _game.Send(new CmdFriendsGet(rating.DoIt));
            Assert.True(GameFixture.Run(() => rating.Complete));
            // An unchanged count shows the reloaded friends were merged into the existing entries,
            // not added again.
            Assert.Equal(count, DataStorage.UserFriends.Count);
            Assert.Equal(FriendState.Friend, friend.UserState);
            Assert.Equal(20, DataStorage.UserRatings.Single(x => x.User == 2).Rating);
            Assert.NotNull(_game.LastRequest("friends/ratings"));
        }

        [Fact]
        public void InviteAddsAnInvitedFriendUnlessRefused()
        {
            var count = DataStorage.UserFriends.Count;
            var friend = new UserFriend { User = 1, Friend = 3 };
            // Invite 3 gets an answer marking the friend invited, and invite 4 gets error 4103,
            // which is expected to end up in the command's Errors.
            _game.Server.SetAnswer("friends/invite/3", "{\"Friend\": {\"User\": 1, \"Friend\": 3, \"State\": \"Invited\"}}");
            _game.Server.SetAnswer("friends/invite/4", "{\"Errors\": [4103]}");
            try
            {
                var full = new CmdFriendsAction(new UserFriend { User = 1, Friend = 4 }, FriendCommand.Invite);
                _game.Send(full);
                Assert.Contains(4103, full.Errors);
                _game.Send(new CmdFriendsAction(new UserFriend { User = 1, Friend = 5 }, FriendCommand.Invite));
                // Neither the refused invite nor the invite to friend 5 changes the list's count.
                Assert.Equal(count, DataStorage.UserFriends.Count);
                _game.Send(new CmdFriendsAction(friend, FriendCommand.Invite));
                // Inviting a friend already listed keeps one entry.
                _game.Send(new CmdFriendsAction(friend, FriendCommand.Invite));
                Assert.Equal(FriendState.Invite, DataStorage.UserFriends.Single(x => x.FriendId == 3).UserState);
            }
            finally
            {
                DataStorage.UserFriends.Remove(friend);
                // A null answer is set for both paths, so later tests do not receive these
                // scripted replies.
                _game.Server.SetAnswer("friends/invite/3", null);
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
                // Runs the received invite through Ignore, Unignore, Remove and Unremove, checking
                // after each step that UserState matches the state at the same index.
                var steps = new[] { FriendCommand.Ignore, FriendCommand.Unignore, FriendCommand.Remove, FriendCommand.Unremove };
                var states = new[] { FriendState.Ignore, FriendState.Friend, FriendState.Removed, FriendState.Friend };
                for (var i = 0; i < steps.Length; i++)
                {
                    _game.Send(new CmdFriendsAction(received, steps[i]));
                    Assert.Equal(states[i], received.UserState);
                }
                // A withdrawn invite the player sent leaves the list entirely, unlike a received
                // one, which only changes state.
                _game.Send(new CmdFriendsAction(sent, FriendCommand.Remove));
                Assert.DoesNotContain(sent, DataStorage.UserFriends);
                Assert.NotNull(_game.LastRequest("friends/remove/7"));
                // Unignoring a friend who had removed the player leaves that friend's invite pending.
                var removed = new UserFriend { User = 9, Friend = 1, PairState = FriendPairState.RemovedIgnored };
                _game.Send(new CmdFriendsAction(removed, FriendCommand.Unignore));
                Assert.Equal(FriendState.Invite, removed.UserState);
            }
            finally
            {
                // Only the received invite needs removing: the sent one has already left, and the
                // removed friend was never added.
                DataStorage.UserFriends.Remove(received);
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
                // The timer must land 10005 seconds after a moment between the time taken before
                // the send and the time taken after it.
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
            // Records that Real grows by the share's RewardValue, and that afterwards
            // CheckGratsAndShow returns false for the same type and value.
            var share = DataStorage.Sharings[1];
            var real = DataStorage.UserRes.Real;
            _game.Send(new CmdSharingReward(share));
            Assert.Equal(real + share.RewardValue, DataStorage.UserRes.Real);
            Assert.NotNull(_game.LastRequest("user/sharing/1"));
            Assert.False(GratsWindow.CheckGratsAndShow(share.Type, share.Value));
        }
    }
}
