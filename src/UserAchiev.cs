/*
 * Holds two kinds of record. UserObjective is a player's objective slot with progress. AchievModel
 * is an achievement definition. Both are parsed from JSON nodes. UserObjective can also be
 * refreshed in place from a later node through Update, so existing references to it stay valid.
 */
using System;
using UnityEngine;
using utils;

public class UserObjective
{
	public int User;
	public int Slot;
	public StaticData.ObjectivesType Type;
	public int Avatar; 
	public StaticData.AdvStars Stars;
	
	/// <summary>
	/// Value and Current are stored as read. Neither FromJson nor Update compares them or caps
	/// Current.
	/// </summary>
	public int Value;
	public int Current;

	public StaticData.RewardType RewardType;
	public int RewardValue;

	public int Points;
	public int Exp;
	public int Timer;
	public bool Reseted;

	public static UserObjective FromJson(JSONNode data)
	{
		if (data == null)
		{
			return null;
		}

		return new UserObjective
		{
			User = data.GetInt("User", 0),

			Type = data.GetEnum<StaticData.ObjectivesType>("Type", StaticData.ObjectivesType.None),
			Stars = data.GetEnum<StaticData.AdvStars>("Stars", StaticData.AdvStars.None),
			RewardType = data.GetEnum<StaticData.RewardType>("RewardType", StaticData.RewardType.None),
			Slot = data.GetInt("Slot", 0),
			Avatar = data.GetInt("Avatar", 0),
			Value = data.GetInt("Value", 0),
			Current = data.GetInt("Current", 0),
			RewardValue = data.GetInt("RewardValue", 0),
			Points = data.GetInt("Points", 0),
			Exp = data.GetInt("Exp", 0),
			Timer = data.GetInt("Timer", 0),
			Reseted = data.GetBool("Reseted", false),
		};
	}

	/// <summary>
	/// Overwrites every field except User from the node. Any key missing from the node resets that
	/// field to its default, so a partial node clears values instead of keeping them. Unlike
	/// FromJson, it has no null check on data.
	/// </summary>
	public void Update(JSONNode data)
	{
		Slot = data.GetInt("Slot", 0);
		Type = data.GetEnum<StaticData.ObjectivesType>("Type", StaticData.ObjectivesType.None);
		Avatar = data.GetInt("Avatar", 0);
		Stars = data.GetEnum<StaticData.AdvStars>("Stars", StaticData.AdvStars.None);
		Value = data.GetInt("Value", 0);
		Current = data.GetInt("Current",0);
		RewardType = data.GetEnum<StaticData.RewardType>("RewardType", StaticData.RewardType.None);
		RewardValue = data.GetInt("RewardValue", 0);
		Points = data.GetInt("Points", 0);
		Exp = data.GetInt("Exp", 0);
		Timer = data.GetInt("Timer", 0);
		Reseted = data.GetBool("Reseted", false);
	}
}

public class AchievModel
{
	public int ID;
	
	public string Title;
	public string Description;
	/// <summary>
	/// Kept as the raw string from the node, not parsed into an enum. It is an empty string when
	/// the key is absent.
	/// </summary>
	public string Type;
	public int Value;
	
	public int RewardReal;
	public int RewardExp;
	
	public static AchievModel FromJson(JSONNode data)
	{
		if (data == null)
		{
			return null;
		}
		
		return new AchievModel
		{
			ID = data.GetInt("ID", 0),
			
			Title = data.GetKey("Title", string.Empty),
			Description = data.GetKey("Description", string.Empty),
			Type = data.GetKey("Type", string.Empty),
			Value = data.GetInt("Value", 0),
			
			RewardReal = data.GetInt("RewardReal", 0),
			RewardExp = data.GetInt("RewardExp", 0),
		};
	}
}
