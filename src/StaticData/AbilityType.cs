/*
 * Declares five AbilityType constants, implicitly numbered 0 to 4 in declaration order.
 */
namespace StaticData
{
    public enum AbilityType
    {
        Active,
        Start,
        Attack,
        Defence,
        Dead
    }
}
