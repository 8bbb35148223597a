/*
 * Names message kinds; None is first and so is 0.
 */
namespace StaticData
{
    public enum MessageType
    {
        None,
        User,
        Clan,
        Game,
        Sys
    }
}
