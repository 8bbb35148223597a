/*
 * Holds timed actions together with their reward lists, both parsed from JSON nodes.
 * ActionModel.FromJson reads the action's own fields, then builds each nested entry of the
 * "Rewards" array with ActionRewardModel.FromJson. That way one node yields the action and all its
 * rewards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using utils;

public class ActionRewardModel
{
	public int ID;
	public int Action;
	public StaticData.RewardType Type;
	public int Value;
	public int Count;

	public static ActionRewardModel FromJson(JSONNode data)
	{
		if (data == null)
		{
			return null;
		}
	
		return new ActionRewardModel
		{
			ID = data.GetInt("ID", 0),
		    Type = data.GetEnum<StaticData.RewardType>("Type", StaticData.RewardType.None),
			Action = data.GetInt("Action", 0),
			Value = data.GetInt("Value", 0),
			Count = data.GetInt("Count", 0),
		};
	}
}

public class ActionModel
{
	public int ID;
	public int Avatar;
	public bool Unique;
	public int Timer;
	public string Title;
	public string Image;
	
	/// <summary>
	/// Starts as an empty list, so it is never null, even when the node has no rewards.
	/// </summary>
	public List<ActionRewardModel> Rewards = new List<ActionRewardModel>();
	
	public static ActionModel FromJson(JSONNode data)
	{
		if (data == null)
		{
			return null;
		}
		
		var model = new ActionModel
		            {
						ID = data.GetInt("ID", 0),
						Title = data.GetKey("Title", string.Empty),
						Image = data.GetKey("Image", string.Empty),
						Avatar = data.GetInt("Avatar", 0),
						Timer = data.GetInt("Timer", 0),
		                Unique = data.GetBool("Unique", false),
		            };

		// Rewards are appended in array order. If an element is null, ActionRewardModel.FromJson
		// returns null, and that null is added to the list as an entry.
		var data_rewards = data.GetArray("Rewards");
		for (int idx = 0; idx < data_rewards.Count; idx++)
		{
			model.Rewards.Add(ActionRewardModel.FromJson(data_rewards[idx]));
		}
				
		return model;
	}
}
