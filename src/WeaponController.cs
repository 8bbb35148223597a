/*
 * Pairs a weapon with its target and cooldown; reach above 2 counts as ranged.
 */
using UnityEngine;

internal class WeaponController {
	public StaticData.WeaponModel Weapon;
	public UnitController Target;
	public float AttackCooldown;

    public bool IsRanged()
    {
        return Weapon.MaxDistance > 2f;
    }
}
