/*
 * Holds one sharing entry parsed from a JSON node. FromJson returns null for a null node. Both
 * enum fields fall back to their None value, text keys fall back to empty strings, and numbers
 * fall back to 0.
 */
using System;
using utils;

public class SharingModel
{
	public int ID;
	public StaticData.SharingType Type;
	public int Value;
	
	public StaticData.RewardType RewardType;
	public int RewardValue;
	
	public string TxtScreen;
	public string TxtSharing;
	public string Photo;

	public static SharingModel FromJson(JSONNode data)
	{
		if (data == null)
		{
			return null;
		}

		return new SharingModel
		{
			ID = data.GetInt("ID", 0),
			Type = data.GetEnum<StaticData.SharingType>("Type", StaticData.SharingType.None),
			RewardType = data.GetEnum<StaticData.RewardType>("RewardType", StaticData.RewardType.None),
			TxtScreen  = data.GetKey("TxtScreen", string.Empty),
			TxtSharing = data.GetKey("TxtSharing", string.Empty),
			Photo       = data.GetKey("Photo", string.Empty),
			Value = data.GetInt("Value", 0),
			RewardValue = data.GetInt("RewardValue", 0),
		};
	}
}
