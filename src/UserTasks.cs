/*
 * Holds task definitions and task rewards, each parsed from a JSON node. Rewards link to a task
 * through their Task field. Neither FromJson checks for a null node, so callers must pass one.
 */
using System;
using utils;

public class TaskModel
{
	public int ID;
	public StaticData.TaskType Type;
	public int Value;
	public string Title;
	public string Description;
	/// <summary>
	/// Stored after Helper.ConvertBase64 has run on the raw "Hint" value, so it is not the string
	/// as it appears in the node.
	/// </summary>
	public string Hint;
	public bool First;
	
	public static TaskModel FromJson(JSONNode data)
	{
	    return new TaskModel
		{
			ID = data.GetInt("ID", 0),
			Type = data.GetEnum<StaticData.TaskType>("Type", StaticData.TaskType.None),
			Value = data.GetInt("Value", 0),
			Title = data.GetKey("Title", string.Empty),
			Description = data.GetKey("Description", string.Empty),
			Hint = Helper.ConvertBase64(data.GetKey("Hint", string.Empty)),
			First = data.GetBool("First", false),
		};
	}
}

class TaskRewardModel
{
	public int ID;
	public int Task;
	public StaticData.RewardType Type;
	public int Value;
	/// <summary>
	/// Read from the key "Option". It defaults to false when absent.
	/// </summary>
	public bool Option;
	
	public static TaskRewardModel FromJson(JSONNode data)
	{
	    return new TaskRewardModel
		{
			ID = data.GetInt("ID", 0),
			Task = data.GetInt("Task", 0),
			Type = data.GetEnum<StaticData.RewardType>("Type", StaticData.RewardType.None),
			Value = data.GetInt("Value", 0),
			Option = data.GetBool("Option", false)
		};
	}
}
