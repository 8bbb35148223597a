/*
 * Lists buff and debuff effects; None comes first and so has the value 0.
 */
namespace StaticData
{
    public enum BuffType
    {
        None,
        Heal,
        Vampirism,
        Poison,
        Bleed,
        Curse,
        Fear,
        Stun,
        Roots,
        Pushing,
        Throw,
        Immune,
        Aura,
        HeroTarget
    }
}
