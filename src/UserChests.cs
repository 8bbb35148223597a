/*
 * Holds chest data. ChestData gives per-quality factors, and ChestModel lists the roll chances for
 * one chest. Both are parsed from JSON nodes by FromJson, which returns null for a null node.
 * Quality defaults to ChestQuality.Casual in both, so a node without Quality is treated as that
 * quality.
 */
using utils;

public class ChestData
{
	public StaticData.ChestQuality Quality;
	/// <summary>
	/// FactorMin and FactorMax are stored as read floats, defaulting to 0. FromJson does not check
	/// that min is at most max.
	/// </summary>
	public float FactorMin;
	public float FactorMax;
	public int SharkScale;
	public float SpeedUp;

	public static ChestData FromJson(JSONNode data)
	{
		if (data == null)
		{
			return null;
		}

		return new ChestData
		{
			Quality = data.GetEnum<StaticData.ChestQuality>("Quality", StaticData.ChestQuality.Casual),
			FactorMin = data.GetFloat("FactorMin", 0),
			FactorMax = data.GetFloat("FactorMax", 0),
			SharkScale = data.GetInt("SharkScale", 0),
			SpeedUp = data.GetFloat("SpeedUp", 0),
		};
	}
}

public class ChestModel
{
	public int ID;
	public StaticData.ChestQuality Quality;
	public string Title;
	/// <summary>
	/// Every chance field is an integer that defaults to 0 when its key is absent. FromJson neither
	/// sums nor normalises them, so their scale is whatever the source data uses.
	/// </summary>
	public int ResSlotChance;
	public int GoldChance;
	public int WoodChance;
	public int StoneChance;
	/// <summary>
	/// Lower and upper bounds on item slots, copied as read with no check on their order.
	/// </summary>
	public int ItemSlotCountMin;
	public int ItemSlotCountMax;
	public int ItemStandartChance;
	public int ItemCommonChance;
	public int ItemUncommonChance;
	public int ItemRareChance;
	public int ItemLegendaryChance;
	public int PotionExpChance;
	public int PotionStyleChance;
	public int PotionEnergyChance;
	public int PotionBuffExpChance;
	public int PotionBuffDamageChance;
	public int PotionBuffEnergyChance;
	public int PotionBuffDropChance;
	public int ItemArmorChance;
	public int ItemWeaponChance;
	
	public static ChestModel FromJson(JSONNode data)
	{
		if (data == null)
		{
			return null;
		}

		return new ChestModel
		{
			ID = data.GetInt("ID", 0),
			Quality = data.GetEnum<StaticData.ChestQuality>("Quality", StaticData.ChestQuality.Casual),
			Title = data.GetKey("Title", string.Empty),
			ResSlotChance = data.GetInt("ResSlotChance", 0),
			GoldChance = data.GetInt("GoldChance", 0),
			WoodChance = data.GetInt("WoodChance", 0),
			StoneChance = data.GetInt("StoneChance", 0),
			ItemSlotCountMin = data.GetInt("ItemSlotCountMin", 0),
			ItemSlotCountMax = data.GetInt("ItemSlotCountMax", 0),
			ItemStandartChance = data.GetInt("ItemStandartChance", 0),
			ItemCommonChance = data.GetInt("ItemCommonChance", 0),
			ItemUncommonChance = data.GetInt("ItemUncommonChance", 0),
			ItemRareChance = data.GetInt("ItemRareChance", 0),
			ItemLegendaryChance = data.GetInt("ItemLegendaryChance", 0),
			PotionExpChance = data.GetInt("PotionExpChance", 0),
			PotionStyleChance = data.GetInt("PotionStyleChance", 0),
			PotionEnergyChance = data.GetInt("PotionEnergyChance", 0),
			PotionBuffExpChance = data.GetInt("PotionBuffExpChance", 0),
			PotionBuffDamageChance = data.GetInt("PotionBuffDamageChance", 0),
			PotionBuffEnergyChance = data.GetInt("PotionBuffEnergyChance", 0),
			PotionBuffDropChance = data.GetInt("PotionBuffDropChance", 0),
			ItemArmorChance = data.GetInt("ItemArmorChance", 0),
			ItemWeaponChance = data.GetInt("ItemWeaponChance", 0),
		};
	}
}
