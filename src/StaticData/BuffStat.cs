/*
 * Lists the stats a buff can change; None, the first member, is 0.
 */
namespace StaticData
{
    public enum BuffStat
    {
        None,
        HP,
        Damage,
        AbilityDamage,
        Armor,
        AttackSpeed,
        CritChance,
        Speed,
        Heal,
        Stun,
        Pushing,
        Throw,
        Targeting
    }
}
