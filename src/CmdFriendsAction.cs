// действия над друзьями
using System.Collections.Generic;
using utils;

internal class CmdFriendsAction : MainNetCommand
{
    /// <summary>
    /// This map holds the URL segment for each command; GetUrl uses the indexer, so a command
    /// missing here throws KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<FriendCommand, string> CmdMap = new Dictionary<FriendCommand, string>
        {
            { FriendCommand.Confirm, "confirm" },
            { FriendCommand.Ignore, "ignore" },
            { FriendCommand.Remove, "remove" },
            { FriendCommand.Unignore, "unignore" },
            { FriendCommand.Unremove, "unremove" },
            { FriendCommand.Invite, "invite" },
            { FriendCommand.Gift, "gift" }
        };

    private readonly UserData.UserFriend _friend;
    private readonly FriendCommand _command;

    public CmdFriendsAction(UserData.UserFriend friend, FriendCommand command)
    {
        _friend = friend;
        _command = command;
        // Only Invite runs with NeedLock, and Invite is also the only command whose answer
        // OnComplete handles.
        NeedLock = _command == FriendCommand.Invite;
    }

    public override string GetUrl()
    {
        return "friends/" + CmdMap[_command] + "/" + _friend.FriendId;
    }

    public override void DoIt()
    {
        // обновление статуса дружбы
        switch (_command)
        {
            // Every case changes PairState only from the states it names and leaves any other
            // state as is; IsMeFriend selects which set of transitions applies.
            case FriendCommand.Confirm:
                {
                    // Confirm and Ignore act only on a pending invite with IsMeFriend set: Invited
                    // becomes Friended or InvitedIgnored.
                    if (_friend.IsMeFriend && _friend.PairState == StaticData.FriendPairState.Invited)
                        _friend.PairState = StaticData.FriendPairState.Friended;
                    break;
                }
            case FriendCommand.Ignore:
                {
                    if (_friend.IsMeFriend && _friend.PairState == StaticData.FriendPairState.Invited)
                        _friend.PairState = StaticData.FriendPairState.InvitedIgnored;
                    break;
                }
            // Two removes from opposite sides end in Removed. A Friended pair removed with
            // IsMeFriend false becomes RemovedFriended, and a later Remove with IsMeFriend true
            // turns that into Removed.
            case FriendCommand.Remove:
                {
                    if (_friend.IsMeFriend)
                    {
                        if (_friend.PairState == StaticData.FriendPairState.RemovedFriended)
                            _friend.PairState = StaticData.FriendPairState.Removed;
                        else if (_friend.PairState == StaticData.FriendPairState.Friended)
                            _friend.PairState = StaticData.FriendPairState.FriendedRemoved;
                    }
                    else
                    {
                        if (_friend.PairState == StaticData.FriendPairState.Invited)
                            _friend.PairState = StaticData.FriendPairState.Removed;
                        else if (_friend.PairState == StaticData.FriendPairState.InvitedIgnored)
                            _friend.PairState = StaticData.FriendPairState.RemovedIgnored;
                        else if (_friend.PairState == StaticData.FriendPairState.Friended)
                            _friend.PairState = StaticData.FriendPairState.RemovedFriended;
                        else if (_friend.PairState == StaticData.FriendPairState.FriendedRemoved)
                            _friend.PairState = StaticData.FriendPairState.Removed;
                    }
                    break;
                }
            // Unignore does nothing unless IsMeFriend is set; an ignored invite becomes Friended,
            // and RemovedIgnored becomes RemovedInvited.
            case FriendCommand.Unignore:
                {
                    if (_friend.IsMeFriend)
                    {
                        if (_friend.PairState == StaticData.FriendPairState.InvitedIgnored)
                            _friend.PairState = StaticData.FriendPairState.Friended;
                        else if (_friend.PairState == StaticData.FriendPairState.RemovedIgnored)
                            _friend.PairState = StaticData.FriendPairState.RemovedInvited;
                    }
                    break;
                }
            // Unremove undoes a one-sided removal only: FriendedRemoved with IsMeFriend, or
            // RemovedFriended without it, goes back to Friended.
            case FriendCommand.Unremove:
                {
                    if (_friend.IsMeFriend)
                    {
                        if (_friend.PairState == StaticData.FriendPairState.FriendedRemoved)
                            _friend.PairState = StaticData.FriendPairState.Friended;
                    }
                    else
                    {
                        if (_friend.PairState == StaticData.FriendPairState.RemovedFriended)
                            _friend.PairState = StaticData.FriendPairState.Friended;
                    }
                    break;
                }
            // Invite applies only when IsMeFriend is false, starting from None or from
            // RemovedIgnored.
            case FriendCommand.Invite:
                {
                    if (!_friend.IsMeFriend)
                    {
                        if (_friend.PairState == StaticData.FriendPairState.RemovedIgnored)
                            _friend.PairState = StaticData.FriendPairState.InvitedIgnored;
                        else if (_friend.PairState == StaticData.FriendPairState.None)
                            _friend.PairState = StaticData.FriendPairState.Invited;
                    }
                    break;
                }
            case FriendCommand.Gift:
                // Gift changes no pair state; it sets the friend's energy timer to now plus the
                // EnergyGiftTimer constant plus five seconds.
                _friend.EnergyTimer = UnixTimeStamp.TimeStamp + DataStorage.GetConstant("EnergyGiftTimer", 10000) + 5;
                break;
        }
        base.DoIt();
        // A pair that reaches Removed is dropped from UserFriends after the base call, so it is
        // still listed while base.DoIt runs.
        if (_friend.PairState == StaticData.FriendPairState.Removed)
            DataStorage.UserFriends.Remove(_friend);
    }

    public override bool OnComplete(JSONNode answer, JSONArray errors)
    {
        // The base result is computed first and returned unchanged; the invite handling below does
        // not alter it.
        var res = base.OnComplete(answer, errors);
        if (_command == FriendCommand.Invite)
        {
            // Only invites parse the error list; a 4103 entry shows the msg_friend_limit_out
            // message, and any other error shows nothing.
            ParseErrors(errors);

            if (Errors != null)
            {
                if (System.Array.IndexOf(Errors, 4103) >= 0)
                {
                    MessagesController.ShowMessage(Lang.Get("msg_friend_limit_out"), 3);
                }
            }
            else if (answer["Friend"] == null)
            {
                MessagesController.ShowMessage(Lang.Get("error_friend_nouser"), 3);
            }
            else
            {
                _friend.Update(answer["Friend"]);
                // Added only when the friend is not already in the list.
                if (!DataStorage.UserFriends.Contains(_friend))
                    DataStorage.UserFriends.Add(_friend);
                // UpdateCap runs on every successful invite, whether or not the friend was just
                // added.
                _friend.UpdateCap();
            }
        }

        return res;
    }
}
