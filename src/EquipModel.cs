/*
 * Holds two static-data records, one for equipment and one for support, each built from a JSON
 * node by its static FromJson factory. Each factory copies one key per field, and each key is
 * spelled exactly like its field. Both factories return null for a null node, so callers must
 * check the result. Besides parsing, the only behavior is EquipModel.GetCraftBuyPrice, which
 * scales GoldCost by one of two constants looked up in DataStorage. All fields are public and
 * mutable, and nothing here checks ranges or whether fields agree with each other.
 */
using StaticData;
using utils;

/// <summary>
/// Equipment record. FromJson fills every field below, and any holder can overwrite them later
/// because none is read-only.
/// </summary>
public class EquipModel
{
    public int ID;
    public EquipType Type;
    public WeaponType WeaponType;
    public int Upgrade;
    public BuffType BuffType;
    /// <summary>
    /// The field is named BafStat1 and is read from the key "BafStat1", while the second stat uses
    /// "BuffStat2". Renaming either the field or the data key breaks the match. BafStat1 pairs with
    /// BuffValue1, and BuffStat2 pairs with BuffValue2.
    /// </summary>
    public BuffStat BafStat1;
    public float BuffValue1;
    public BuffStat BuffStat2;
    public float BuffValue2;

	public int AbilityId;

	public string Prefab;
    public string Icon;
    /// <summary>
    /// There are four cost fields, all read as plain ints. Of these, only GoldCost is used by code
    /// in this class, in GetCraftBuyPrice.
    /// </summary>
    public int WoodCost;
    public int StoneCost;
    public int GoldCost;
    public int RealCost;
	public int SellPrice;
    public int RestrictionValue;

    public int MinUnitLevel;
    public int AdventureId;
    public int Quality;
    public AdvStars AdventureStars;
    public string Title;
    public string Description;

    public int Avatar;
    public int CraftTimer;
    public float Power;
    public int FeedCost;
    public string UnitIcon;

	/// <summary>
	/// Returns null for a null node instead of an empty model. The initializer assignments do not
	/// depend on each other, so their order has no effect. Enums are read through GetEnum, strings
	/// through GetKey with string.Empty as the second argument, and numbers through GetInt or
	/// GetFloat to match the field type.
	/// </summary>
	public static EquipModel FromJson(JSONNode data)
    {
        if (data == null) return null;
        return new EquipModel
        {
            ID = data.GetInt("ID"),
            Type = data.GetEnum<EquipType>("Type"),
            WeaponType = data.GetEnum<WeaponType>("WeaponType"),
            BuffType = data.GetEnum<BuffType>("BuffType"),
            BafStat1 = data.GetEnum<BuffStat>("BafStat1"),
            BuffStat2 = data.GetEnum<BuffStat>("BuffStat2"),
            AdventureStars = data.GetEnum<AdvStars>("AdventureStars"),
            Icon = data.GetKey("Icon", string.Empty),
            Title = data.GetKey("Title", string.Empty),
            Description = data.GetKey("Description", string.Empty),
            Prefab = data.GetKey("Prefab", string.Empty),
            BuffValue1 = data.GetFloat("BuffValue1"),
            BuffValue2 = data.GetFloat("BuffValue2"),
            Upgrade = data.GetInt("Upgrade"),
            AbilityId = data.GetInt("AbilityId"),
            WoodCost = data.GetInt("WoodCost"),
            StoneCost = data.GetInt("StoneCost"),
            GoldCost = data.GetInt("GoldCost"),
            RealCost = data.GetInt("RealCost"),
            SellPrice = data.GetInt("SellPrice"),
            RestrictionValue = data.GetInt("RestrictionValue"),

            MinUnitLevel = data.GetInt("MinUnitLevel"),
            AdventureId = data.GetInt("AdventureId"),
            Quality = data.GetInt("Quality"),

            Avatar = data.GetInt("Avatar"),
            CraftTimer = data.GetInt("CraftTimer"),
            Power = data.GetFloat("Power"),
            FeedCost = data.GetInt("FeedCost"),
            UnitIcon = data.GetKey("UnitIcon", string.Empty),
        };
    }

    /// <summary>
    /// Only num == 2 selects lazyCraftCoef2 (second argument 5). Any other value, including 0, 1 or
    /// 3, selects lazyCraftCoef1 (second argument 2). The product with GoldCost is rounded by
    /// Helper.RoundToInt. Example: GoldCost 30 with num 2 and a coefficient of 5 gives 150; with
    /// num 1 and a coefficient of 2 it gives 60.
    /// </summary>
    public int GetCraftBuyPrice(int num)
    {
        return Helper.RoundToInt(GoldCost * ( num == 2 ? DataStorage.GetConstant("lazyCraftCoef2", 5) : DataStorage.GetConstant("lazyCraftCoef1", 2)));
    }

}

/// <summary>
/// Support record with a wider set of combat fields: three buff stat/value pairs, burst, bullet,
/// telegraph, spawn and area settings, plus costs. It has no behavior other than FromJson.
/// </summary>
public class SupportModel
{
    public int ID;
    public SupportClass Class;
    public TargetType TargetType;
    public int Level;
    public string FxType;
    public BuffType BuffType;
    /// <summary>
    /// BuffStat1 to BuffStat3 each pair with the BuffValue of the same number.
    /// </summary>
    public BuffStat BuffStat1;
    public float BuffValue1;
    public BuffStat BuffStat2;
    public float BuffValue2;
    public BuffStat BuffStat3;
    public float BuffValue3;
    public float Delay;
    public float LifeTime;
    public int FreeReloadCooldown;
    public int Tier;
    public int Capacity;
    public int Cost;
    public float Cooldown;
    public int AmmoCount;
    public float BulletSpeed;
    public string BulletPrefab;
    public float BurstFrequency;
    public float BurstDelayMin;
    public float BurstDelayMax;
    public float RangeMin;
    public float RangeMax;
    public TrajectoryType TrajectoryType;
    public int BurstCount;
    public string ShotSound;
    public string HitSound;
    public TelegraphType Telegraph;
    public float TelegraphAngle;
    public float TelegraphSize;
    public string TelegraphPrefab;
    public int SpawnId;
    public int SpawnCount;
    public DamageType DamageType;
    public int Damage;
    public int DamageRandom;
    public int Heal;
    public float AoeRange;

    public float BulletAoeRange;

    public int AoeDamage;
    public int RestrictionValue;
    public int WoodCost;
    public int StoneCost;
    public int GoldCost;
    public int RealCost;
    public string Animation;
    public string Title;
    public string Description;
    public string Icon;
    public float Power;
    public LocatorType Locator;
    public int Targeting;
    public int Avatar;
    public SupportType Type;

    public int GiveArmory;
    public int GiveAdventure;

    public int Quality;

	/// <summary>
	/// Read with GetBool and false as the second argument. It is the only bool in this record.
	/// </summary>
	public bool IsFromChest;

    /// <summary>
    /// Returns null for a null node. Type is the only enum read with an explicit second argument,
    /// SupportType.Artillery; the other enums use the one-argument GetEnum. Each key matches its
    /// field name, so adding a field also needs a matching line in this initializer.
    /// </summary>
    public static SupportModel FromJson(JSONNode data)
    {
        if (data == null) return null;

        return new SupportModel
        {
            ID = data.GetInt("ID"),
            Class = data.GetEnum<SupportClass>("Class"),
            TargetType = data.GetEnum<TargetType>("TargetType"),
            BuffType = data.GetEnum<BuffType>("BuffType"),
            BuffStat1 = data.GetEnum<BuffStat>("BuffStat1"),
            BuffStat2 = data.GetEnum<BuffStat>("BuffStat2"),
            BuffStat3 = data.GetEnum<BuffStat>("BuffStat3"),
            TrajectoryType = data.GetEnum<TrajectoryType>("TrajectoryType"),
            Telegraph = data.GetEnum<TelegraphType>("Telegraph"),
            DamageType = data.GetEnum<DamageType>("DamageType"),
            Locator = data.GetEnum<LocatorType>("Locator"),
            Type = data.GetEnum<SupportType>("Type", SupportType.Artillery),

            Icon = data.GetKey("Icon", string.Empty),
            FxType = data.GetKey("FxType", string.Empty),
            BulletPrefab = data.GetKey("BulletPrefab", string.Empty),
            ShotSound = data.GetKey("ShotSound", string.Empty),
            HitSound = data.GetKey("HitSound", string.Empty),
            TelegraphPrefab = data.GetKey("TelegraphPrefab", string.Empty),
            Animation = data.GetKey("Animation", string.Empty),
            Title = data.GetKey("Title", string.Empty),
            Description = data.GetKey("Description", string.Empty),

            BuffValue1 = data.GetFloat("BuffValue1"),
            BuffValue2 = data.GetFloat("BuffValue2"),
            BuffValue3 = data.GetFloat("BuffValue3"),
            Delay = data.GetFloat("Delay"),
            LifeTime = data.GetFloat("LifeTime"),
            Cooldown = data.GetFloat("Cooldown"),
            BulletSpeed = data.GetFloat("BulletSpeed"),
            BurstFrequency = data.GetFloat("BurstFrequency"),
            BurstDelayMin = data.GetFloat("BurstDelayMin"),
            BurstDelayMax = data.GetFloat("BurstDelayMax"),
            RangeMin = data.GetFloat("RangeMin"),
            RangeMax = data.GetFloat("RangeMax"),
            TelegraphAngle = data.GetFloat("TelegraphAngle"),
            TelegraphSize = data.GetFloat("TelegraphSize"),
            Power = data.GetFloat("Power"),

            Level = data.GetInt("Level"),
            Capacity = data.GetInt("Capacity"),
            Cost = data.GetInt("Cost"),
            AmmoCount = data.GetInt("AmmoCount"),
            BurstCount = data.GetInt("BurstCount"),
            SpawnId = data.GetInt("SpawnId"),
            SpawnCount = data.GetInt("SpawnCount"),
            Damage = data.GetInt("Damage"),
            DamageRandom = data.GetInt("DamageRandom"),
            Heal = data.GetInt("Heal"),
            AoeRange = data.GetFloat("AoeRange"),

            BulletAoeRange = data.GetInt("BulletAoeRange"),

            AoeDamage = data.GetInt("AoeDamage"),
            RestrictionValue = data.GetInt("RestrictionValue"),
            WoodCost = data.GetInt("WoodCost"),
            StoneCost = data.GetInt("StoneCost"),
            GoldCost = data.GetInt("GoldCost"),
            RealCost = data.GetInt("RealCost"),
            Targeting = data.GetInt("Targeting"),
            Avatar = data.GetInt("Avatar"),

            GiveArmory = data.GetInt("GiveArmory"),
            GiveAdventure = data.GetInt("GiveAdventure"),
            FreeReloadCooldown = data.GetInt("FreeReloadCooldown"),
            Tier = data.GetInt("Tier"),
            Quality = data.GetInt("Quality"),

			IsFromChest = data.GetBool("IsFromChest", false),
        };
    }
}
