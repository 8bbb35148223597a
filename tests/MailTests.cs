/*
 * Tests mail handling through the commands the mail window sends. CmdMailGet replaces the local
 * mailbox with the server's mails in time order. Further commands mark a system mail read, take an
 * energy-gift attachment and send a gift back, confirm a friend invite, and delete a mail. Each
 * step checks local state and the recorded request path. Friends, mails and items added during a
 * test are removed in finally.
 */
using System.Collections.Generic;
using System.Linq;
using StaticData;
using UserData;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs M1–M5: reading the mailbox, taking an attachment, deleting, accepting an invite,
    /// sending an energy gift back.
    /// </summary>
    [Collection("Game")]
    public class MailTests
    {
        private readonly GameFixture _game;

        public MailTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void MailboxIsReplacedSortedByTimeAndAnOpenedSystemMailIsRead()
        {
            // The placeholder with Idx 99 must be gone afterwards, which shows the list is
            // replaced rather than merged.
            DataStorage.UserMails = new List<UserMail> { new UserMail { Idx = 99 } };
            var parsed = false;
            _game.Send(new CmdMailGet(() => parsed = true));
            Assert.True(parsed);
            Assert.Equal(new[] { 3, 1, 2 }, DataStorage.UserMails.Select(m => m.Idx));
            var welcome = DataStorage.UserMails.Single(m => m.Idx == 1);
            _game.Send(new CmdMailRead(welcome));
            Assert.True(welcome.Read);
            // For the system mail with Idx 1 the path carries "sys" and the index.
            Assert.NotNull(_game.LastRequest("mail/read/sys/1"));
        }

        [Fact]
        public void EnergyGiftIsTakenThenAGiftGoesBackToItsSender()
        {
            _game.Send(new CmdMailGet());
            var mail = DataStorage.UserMails.Single(m => m.Idx == 3);
            // FindPotion gives null when potion 2 isn't in the bag, so the starting count is then
            // 0.
            var potion = UserEquip.FindPotion(2);
            var potions = potion == null ? 0 : potion.Count;
            var sender = UserFriend.Get((int)DataStorage.UserInfo.ID, mail.SenderID);
            var timer = sender.EnergyTimer;
            // Four made-up friends, IDs 20 to 23, with EnergyTimer at int.MaxValue, whose gift
            // timers never run out. They are added later to use up every remaining gift.
            var busy = Enumerable.Range(20, 4).Select(i => new UserFriend { User = 1, Friend = i, EnergyTimer = int.MaxValue }).ToList();
            try
            {
                _game.Send(new CmdMailAttachmentTake(mail));
                Assert.True(mail.IsTookAttach);
                Assert.Equal(potions + 1, UserEquip.FindPotion(2).Count);
                // The path names the "User" mail type and the mail's Idx 3.
                Assert.NotNull(_game.LastRequest("mail/take/User/3"));

                Assert.Contains(sender, DataStorage.UserFriends);
                var left = UserFriend.GiftsCountLeft();
                _game.Send(new CmdFriendsAction(sender, FriendCommand.Gift));
                // A gift moves the sender's energy timer into the future and uses one of the
                // remaining gifts.
                Assert.True(sender.EnergyTimer > UnixTimeStamp.TimeStamp);
                Assert.Equal(left - 1, UserFriend.GiftsCountLeft());
                Assert.NotNull(_game.LastRequest("friends/gift/2"));

                // With every gift used, none is left (MailWindow then refuses btn_gift), never fewer.
                DataStorage.UserFriends.AddRange(busy);
                Assert.Equal(0, UserFriend.GiftsCountLeft());
            }
            finally
            {
                // Removes the four added friends and puts the sender's timer back, so later tests
                // see the original friend list.
                DataStorage.UserFriends.RemoveAll(busy.Contains);
                sender.EnergyTimer = timer;
                UserEquip.Remove(BagItemType.Potion, 2);
            }
        }

        [Fact]
        public void AcceptedInviteBefriendsTheSenderAndTheMailIsDeleted()
        {
            var inviter = new UserFriend { User = 9, Friend = 1, PairState = FriendPairState.Invited };
            var mail = new UserMail();
            // Built from server-style JSON. The Value of 9 matches the User of the inviter added
            // below, whose Friend 1 is the player.
            mail.Update(utils.JSON.Parse("{\"ID\": 4, \"Type\": \"Game\", \"Attachment\": \"Invite\", \"Value\": 9}"));
            DataStorage.UserFriends.Add(inviter);
            DataStorage.UserMails.Add(mail);
            try
            {
                // MailWindow btn_ok: an invite carries no reward, and its Value names the inviter.
                Assert.True(mail.IsFriendInvite);
                Assert.Equal(RewardType.None, mail.AttachType);
                // Single throws unless exactly one friend has FriendId 9, so the invite's value
                // must point at the added inviter.
                var friend = DataStorage.UserFriends.Single(f => f.FriendId == mail.AttachValue);
                _game.Send(new CmdFriendsAction(friend, FriendCommand.Confirm));
                // Confirm turns the invited pair into friends.
                Assert.Equal(FriendState.Friend, inviter.UserState);
                Assert.NotNull(_game.LastRequest("friends/confirm/9"));
                _game.Send(new CmdMailDelete(mail));
                Assert.DoesNotContain(mail, DataStorage.UserMails);
                Assert.NotNull(_game.LastRequest("mail/delete/4"));
            }
            finally
            {
                DataStorage.UserFriends.Remove(inviter);
                DataStorage.UserMails.Remove(mail);
            }
        }
    }
}
