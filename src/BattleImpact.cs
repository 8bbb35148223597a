/*
 * Carries the outcome of one hit: direct damage and heal, area-of-effect shape and timing, up to
 * four buffs in a fixed array, the attacker and source action, the crit flag and the hit effect.
 */
using UnityEngine;

internal class BattleImpact
{
	public int Damage;

	public StaticData.DamageType DamgeType;

	public string AnimClip;

	public int Heal;

	public float AbilLifeTime;

	public string DamageImmunType;

	public int AoeDamage;

	public int AoeDamageRandom;

	public float AoeRadius;

	public float AoeAngle;

	public Vector3 AoeCenter;

	public StaticData.TelegraphType AoeTelegraphType;

	public float AoeDelay;

	public int AoeCountTargets;

	public int AoeDoesDamage;

	public int AoeDoesHeal;

	public bool UseNearestTarget;

	public int BurstSize;

	public string FxName;

	public BattleBuff[] Buffs = new BattleBuff[4];

	public UnitController Attacker;

	public IBattleAction Source;

	public bool IsCrit;

	public FxView HitFx;

	public BattleImpact()
	{
	}
}
