/*
 * Names weapon kinds: None is 0 and Sword is 1.
 */
namespace StaticData
{
    public enum WeaponType
    {
        None,
        Sword
    }
}
