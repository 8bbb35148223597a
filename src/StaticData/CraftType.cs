/*
 * Names craft kinds; None is 0, followed by Equip and Pet.
 */
namespace StaticData
{
    public enum CraftType
    {
        None,
        Equip,
        Pet
    }
}
