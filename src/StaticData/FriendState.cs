/*
 * Names friend states; None is first, so its value is 0.
 */
namespace StaticData
{
    public enum FriendState
    {
        None,
        Invite,
        Friend,
        Ignore,
        Removed
    }
}
