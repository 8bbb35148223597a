/*
 * Holds big boss crew slots and big boss reward rows, each parsed from a JSON node by its own
 * FromJson, which returns null for a null node. Both link to a boss through their Boss field. Enum
 * fields fall back to None, and numbers fall back to 0.
 */
using System;
using UnityEngine;
using utils;

class BigBossCrew
{
	public int ID;
	
	public int Boss;
	public int Unit;
	public int Position;
	public StaticData.BigBossCrewType Type;

	public static BigBossCrew FromJson(JSONNode data)
	{
		if (data == null)
		{
			return null;
		}
		
		return new BigBossCrew
		{
			ID = data.GetInt("ID", 0),
			Type = data.GetEnum<StaticData.BigBossCrewType>("Type", StaticData.BigBossCrewType.None),
			
			Boss = data.GetInt("Boss", 0),
			Unit = data.GetInt("Unit", 0),
			Position = data.GetInt("Position", 0),
		};
	}
}

class BigBossReward
{
	public int ID;
	
	public int Boss;
	/// <summary>
	/// Read from the JSON key "Try". It is stored as read, with no range check.
	/// </summary>
	public int Try;
	public StaticData.RewardType Type;
	public int Value;
	public int Count;

	public static BigBossReward FromJson(JSONNode data)
	{
		if (data == null)
		{
			return null;
		}

		return new BigBossReward
		{
			ID = data.GetInt("ID", 0),
			Type = data.GetEnum<StaticData.RewardType>("Type", StaticData.RewardType.None),

			Boss = data.GetInt("Boss", 0),
			Try = data.GetInt("Try", 0),
			Value = data.GetInt("Value", 0),
			Count = data.GetInt("Count", 0),
		};
	}
}
