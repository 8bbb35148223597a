/*
 * Names chest kinds; None is first, so its value is 0.
 */
namespace StaticData
{
    public enum ChestType
    {
        None,
        Shark,
        Bank,
        Adventure,
        Encounter,
        Bigboss
    }
}
