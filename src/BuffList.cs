/*
 * Keeps the buffs on one unit and answers queries about them. AddBuff stores a private copy of
 * each incoming buff. Update must run every frame to tick LifeTime and ApplyDelay down and drop
 * expired entries. Most queries count a buff only after its ApplyDelay has gone negative, while
 * HasImmun, GetBuffByType and HaveBufFromSource ignore that delay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal class BuffList
{
	private readonly List<BattleBuff> _buffs = new List<BattleBuff>();

	public int Count
	{
		get
		{
			return this._buffs.Count;
		}
	}

	public BattleBuff this[int i]
	{
		get
		{
			return this._buffs[i];
		}
	}

	public BuffList()
	{
	}

	public void AddBuff(BattleBuff buff, int ownerModelHp, Vector3 dir, float delay = -1f, UnitController attacker = null)
	{
		// Only one Pushing buff is kept: an existing one is replaced, and the new one lasts a
		// fixed 0.8 seconds.
		if (buff.Type == StaticData.BuffType.Pushing)
		{
			BattleBuff buffByType = this.GetBuffByType(StaticData.BuffType.Pushing);
			if (buffByType != null)
			{
				this._buffs.Remove(buffByType);
			}
			buff.LifeTime = 0.8f;
		}
		buff.ModelLifeTime = buff.LifeTime;
		BattleBuff battleBuff = new BattleBuff(buff);
		this._buffs.Add(battleBuff);
		battleBuff.ForceDir = dir;
		// The force direction is flattened onto the horizontal plane.
		battleBuff.ForceDir.y = 0f;
		battleBuff.SetApplyDelay(delay);
		battleBuff.Attacker = attacker;
		if (battleBuff.Source is TrapController)
		{
			// Trap buffs scale by ownerModelHp as a percentage: Damage 50 with ownerModelHp 200
			// becomes 100.
			battleBuff.Damage = battleBuff.Damage * (float)ownerModelHp / 100f;
			battleBuff.Heal = battleBuff.Heal * (float)ownerModelHp / 100f;
			battleBuff.AoeDamage = Helper.RoundToInt((float)battleBuff.AoeDamage * (float)ownerModelHp / 100f);
		}
	}

	/// <summary>
	/// Equipment yields one or two permanent self-cast buffs (LifeTime 99999) of the model's buff
	/// type; nothing is added when that type is None.
	/// </summary>
	public void AddBuffs(EquipModel model, int ownerModelHp)
	{
		if (model.BuffType != StaticData.BuffType.None)
		{
			this.AddBuff(new BattleBuff()
			{
				Type = model.BuffType,
				Stat = model.BafStat1,
				Value = model.BuffValue1,
				LifeTime = 99999f,
				TargetType = StaticData.AbilityClass.SelfCast,
				DamageType = StaticData.DamageType.None,
				Source = null,
				Heal = 0f,
				AoeRadius = 0f,
				AuraTargetType = StaticData.TargetType.None,
				AuraUnitType = StaticData.UnitType.None
			}, ownerModelHp, Vector3.up, -1f, null);
			if (model.BuffStat2 != StaticData.BuffStat.None)
			{
				this.AddBuff(new BattleBuff()
				{
					Type = model.BuffType,
					Stat = model.BuffStat2,
					Value = model.BuffValue2,
					LifeTime = 99999f,
					TargetType = StaticData.AbilityClass.SelfCast,
					DamageType = StaticData.DamageType.None,
					Source = null,
					Heal = 0f,
					AoeRadius = 0f,
					AuraTargetType = StaticData.TargetType.None,
					AuraUnitType = StaticData.UnitType.None
				}, ownerModelHp, Vector3.up, -1f, null);
			}
		}
	}

	public void Clear()
	{
		this._buffs.Clear();
	}

	/// <summary>
	/// Spends damage against HP-stat buffs in list order and returns what is left. With damage 30
	/// against values 10 and 50, the first buff is zeroed leaving 20, the second drops to 30, and 0
	/// is returned. Drained buffs stay in the list until their LifeTime runs out.
	/// </summary>
	public int DecHealthBufs(int damage)
	{
		int num = damage;
		foreach (BattleBuff _buff in this._buffs)
		{
			if (_buff.Stat != StaticData.BuffStat.HP)
			{
				continue;
			}
			if (_buff.Value > (float)num)
			{
				_buff.Value = _buff.Value - (float)num;
				return 0;
			}
			num -= (int)(_buff.Value + 0.5f);
			_buff.Value = 0f;
		}
		return num;
	}

	public BattleBuff GetBuffByType(StaticData.BuffType type)
	{
		foreach (BattleBuff _buff in this._buffs)
		{
			if (_buff.Type != type)
			{
				continue;
			}
			return _buff;
		}
		return null;
	}

	public float GetValForStat(StaticData.BuffStat stat)
	{
		float num = 0f;
		foreach (BattleBuff _buff in this._buffs)
		{
			if (_buff.Stat != stat || _buff.ApplyDelay >= 0f)
			{
				continue;
			}
			num = num + _buff.Value;
		}
		return num;
	}

	public int GetVampiric()
	{
		int num = 0;
		foreach (BattleBuff _buff in this._buffs)
		{
			if (_buff.Type != StaticData.BuffType.Vampirism || _buff.ApplyDelay >= 0f)
			{
				continue;
			}
			// Heal is rounded by adding 0.5 and truncating before it is summed.
			num = num + (int)(_buff.Heal + 0.5f);
		}
		return num;
	}

	public bool HasImmun(StaticData.BuffStat stat)
	{
		foreach (BattleBuff _buff in this._buffs)
		{
			if (_buff.Type != StaticData.BuffType.Immune || _buff.Stat != stat)
			{
				continue;
			}
			return true;
		}
		return false;
	}

	public bool HasTypeActived(StaticData.BuffType type)
	{
		foreach (BattleBuff _buff in this._buffs)
		{
			if (_buff.Type != type || _buff.ApplyDelay >= 0f)
			{
				continue;
			}
			return true;
		}
		return false;
	}

	public bool HaveBufFromSource(AbilityController source)
	{
		foreach (BattleBuff _buff in this._buffs)
		{
			// This is a reference comparison, so only the exact controller instance matches.
			if ((object)_buff.Source != (object)source)
			{
				continue;
			}
			return true;
		}
		return false;
	}

	public void RemoveAll(StaticData.BuffType type)
	{
		this._buffs.RemoveAll((BattleBuff buff) => buff.Type == type);
	}

	public void Update()
	{
		for (int i = 0; i < this._buffs.Count; i++)
		{
			BattleBuff item = this._buffs[i];
			// ApplyDelay keeps falling past zero, which is what switches a delayed buff on for the
			// stat queries.
			item.LifeTime = item.LifeTime - Time.deltaTime;
			item.ApplyDelay = item.ApplyDelay - Time.deltaTime;
		}
		this._buffs.RemoveAll((BattleBuff x) => x.LifeTime < 0f);
	}
}
