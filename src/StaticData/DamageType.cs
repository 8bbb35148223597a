/*
 * Names damage kinds; None is first and so has value 0.
 */
namespace StaticData
{
    public enum DamageType
    {
        None,
        Weapon,
        Pierce,
        Truth
    }
}
