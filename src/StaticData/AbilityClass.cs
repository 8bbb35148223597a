/*
 * Declares five AbilityClass constants, implicitly numbered 0 to 4 in declaration order.
 */
namespace StaticData
{
    public enum AbilityClass
    {
        SelfCast,
        TargetCast,
        CurrentTargetCast,
        AreaCast,
        UnderSelf
    }
}
