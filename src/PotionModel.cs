/*
 * Holds one potion definition parsed from a JSON node. FromJson returns null for a null node, and
 * absent numeric keys read as 0.
 */
using System;
using utils;

public class PotionModel
{
	public int ID;
	/// <summary>
	/// Unlike most enum fields here, this one has no None fallback: a node without a Type key
	/// produces a potion of type PotionType.Exp.
	/// </summary>
	public StaticData.PotionType Type;
	public int Value;
	public string Icon;
	
	public string Title;
	public string Description;

	public int ShopLimit;
	public int ShopTimer;

	public int Price;
	public int SellPrice;
	public int StackSize;
	public int FeedCost;
	
	public int Act;
	
	public static PotionModel FromJson(JSONNode data)
	{
		if (data == null)
		{
			return null;
		}

		return new PotionModel
		{
			ID = data.GetInt("ID", 0),
			
			Title = data.GetKey("Title", string.Empty),
			Description = data.GetKey("Description", string.Empty),
			Icon = data.GetKey("Icon", string.Empty),
			Type = data.GetEnum<StaticData.PotionType>("Type", StaticData.PotionType.Exp),
			Value = data.GetInt("Value", 0),

			ShopLimit = data.GetInt("ShopLimit", 0),
			ShopTimer = data.GetInt("ShopTimer", 0),
			Price = data.GetInt("Price", 0),
			SellPrice = data.GetInt("SellPrice", 0),
			StackSize = data.GetInt("StackSize", 0),
			FeedCost = data.GetInt("FeedCost", 0),

			Act = data.GetInt("Act",0),
		};
	}
}
