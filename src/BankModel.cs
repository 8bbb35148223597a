/*
 * Holds one bank offer read from a JSON node. FromJson returns null for a null node, and any
 * missing key falls back to its default: an empty string, 0, or BankItemType.None for Type.
 */
using System;
using UnityEngine;
using utils;

public class BankModel
{
	public int Voice;
	public int Real;
	public int Bonus;
	public string SKU;
	public string Title;
	public StaticData.BankItemType Type;
	public int Action;
	public int Chest;
	
	public static BankModel FromJson(JSONNode data)
	{
		if (data == null)
		{
			return null;
		}
	
		return new BankModel
		{
			SKU = data.GetKey("SKU", string.Empty),
			Voice = data.GetInt("Voice", 0),
			Real = data.GetInt("Real", 0),
			Bonus = data.GetInt("Bonus", 0),
			Title = data.GetKey("Title", string.Empty),
			Type = data.GetEnum<StaticData.BankItemType>("Type", StaticData.BankItemType.None),
			Action = data.GetInt("Action", 0),
			Chest = data.GetInt("Chest", 0),
		};
	}
}
