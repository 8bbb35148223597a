/*
 * Names target kinds; None is 0 and All is the last.
 */
namespace StaticData
{
    public enum TargetType
    {
        None,
        Player,
        Friend,
        Enemy,
        All
    }
}
