/*
 * Lists states of a friend pair; None is 0, with eight more states after it.
 */
namespace StaticData
{
    public enum FriendPairState
    {
        None,
        Invited,
        InvitedIgnored,
        Friended,
        FriendedRemoved,
        Removed,
        RemovedFriended,
        RemovedIgnored,
        RemovedInvited
    }
}
