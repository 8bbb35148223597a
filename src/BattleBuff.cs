/*
 * Holds one buff or damage-over-time effect on a unit: the stat it changes, its timers, damage and
 * heal amounts, aura and force data, and the action and unit that caused it. A template instance
 * is copied by the copy constructor when BuffList adds it. BuffList.Update then counts LifeTime
 * and ApplyDelay down each frame. SetApplyDelay and InitDamageDelay adjust those timers, and
 * GetDamage and GetAoeDamage roll the amounts dealt.
 */
using System;
using UnityEngine;

internal class BattleBuff
{
	public float ModelLifeTime;

	public float LifeTime;

	public StaticData.BuffType Type;

	public StaticData.BuffStat Stat;

	public float Value;

	public StaticData.AbilityClass TargetType;

	public float BurstDelayMin;

	public float BurstDelayMax;

	public float Damage;

	public float Heal;

	public int DamageRandom;

	public StaticData.DamageType DamageType;

	public float DamageDelay;

	public bool IsDamageDeal;

	public int AoeDamage;

	public float AoeRadius;

	public StaticData.UnitType AuraUnitType;

	public StaticData.TargetType AuraTargetType;

	/// <summary>
	/// Negative means active now; the stat, vampirism and activity queries in BuffList skip a buff
	/// until this ticks below zero.
	/// </summary>
	public float ApplyDelay = -1f;

	public Vector3 ForceDir = Vector3.zero;

	public Vector3 ForceCenter;

	public IBattleAction Source;

	public UnitController Attacker;

	public BattleBuff()
	{
	}

	public BattleBuff(BattleBuff b)
	{
		this.ModelLifeTime = b.LifeTime;
		this.LifeTime = b.LifeTime;
		this.Type = b.Type;
		this.Stat = b.Stat;
		this.Value = b.Value;
		this.TargetType = b.TargetType;
		this.BurstDelayMin = b.BurstDelayMin;
		this.BurstDelayMax = b.BurstDelayMax;
		this.Damage = b.Damage;
		this.Heal = b.Heal;
		this.DamageRandom = b.DamageRandom;
		this.DamageType = b.DamageType;
		this.DamageDelay = b.DamageDelay;
		this.IsDamageDeal = b.IsDamageDeal;
		this.AoeDamage = b.AoeDamage;
		this.AoeRadius = b.AoeRadius;
		this.AuraUnitType = b.AuraUnitType;
		this.AuraTargetType = b.AuraTargetType;
		this.ApplyDelay = b.ApplyDelay;
		this.ForceDir = b.ForceDir;
		this.ForceCenter = b.ForceCenter;
		this.Source = b.Source;
		this.Attacker = b.Attacker;
	}

	/// <summary>
	/// Builds a long-lived Curse-type copy (LifeTime 999) that keeps the stat, damage, timing and
	/// source values but not the attacker, force vectors or aura filters.
	/// </summary>
	public BattleBuff CreateAuraBuf()
	{
		BattleBuff battleBuff = new BattleBuff()
		{
			LifeTime = 999f,
			Type = StaticData.BuffType.Curse,
			Stat = this.Stat,
			Value = this.Value,
			TargetType = this.TargetType,
			BurstDelayMin = this.BurstDelayMin,
			BurstDelayMax = this.BurstDelayMax,
			Damage = this.Damage,
			Heal = this.Heal,
			DamageRandom = this.DamageRandom,
			DamageType = this.DamageType,
			DamageDelay = this.DamageDelay,
			AoeDamage = this.AoeDamage,
			AoeRadius = this.AoeRadius,
			ApplyDelay = this.ApplyDelay,
			Source = this.Source
		};
		return battleBuff;
	}

	public int GetAoeDamage()
	{
		int aoeDamage = this.AoeDamage;
		if (this.DamageRandom > 0)
		{
			aoeDamage = aoeDamage + Helper.SyncRand(-this.DamageRandom, this.DamageRandom + 1);
		}
		return aoeDamage;
	}

	/// <summary>
	/// Sums the rounded Damage and AoeDamage, e.g. 10 + 5 = 15, then adds a Helper.SyncRand offset
	/// bounded by -DamageRandom and DamageRandom + 1, but only when DamageRandom is positive.
	/// </summary>
	public int GetDamage()
	{
		int roundToInt = Helper.RoundToInt(this.Damage) + Helper.RoundToInt((float)this.AoeDamage);
		if (this.DamageRandom > 0)
		{
			roundToInt = roundToInt + Helper.SyncRand(-this.DamageRandom, this.DamageRandom + 1);
		}
		return roundToInt;
	}

	public void InitDamageDelay()
	{
		// If the rolled delay lands under 0.5 seconds, e.g. 0 + 0.3, it is pushed out to the whole
		// LifeTime.
		this.DamageDelay = this.DamageDelay + Helper.SyncRand(this.BurstDelayMin, this.BurstDelayMax);
		if (this.DamageDelay < 0.5f)
		{
			this.DamageDelay = this.LifeTime;
		}
	}

	public void SetApplyDelay(float delay)
	{
		this.ApplyDelay = delay;
		// A positive delay extends LifeTime by the same amount so the active span stays intact:
		// LifeTime 3 with delay 1 becomes 4, active for the last 3 seconds.
		if (this.ApplyDelay > 0f)
		{
			this.LifeTime = this.LifeTime + this.ApplyDelay;
		}
	}
}
