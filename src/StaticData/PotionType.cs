/*
 * Names four potion kinds, numbered 0 to 3 with Exp first.
 */
namespace StaticData
{
    public enum PotionType
    {
        Exp,
        Energy,
        Damage,
        Voodoo
    }
}
