/*
 * Trap static data record. FromJson returns null for a null node and otherwise copies one key per
 * field.
 */
using StaticData;
using utils;

internal class TrapModel
{
    public int ID;
    public float AoeRange;
    public float ActionRange;
    public TargetType TargetType;
    /// <summary>
    /// Read with GetBool and false as the second argument. It is the only bool in this record.
    /// </summary>
    public bool Manual;
    public BuffType BuffType; 
    public BuffStat BuffStat1;
    public float BuffValue1;
    public BuffStat BuffStat2;
    public float BuffValue2;
    public BuffStat BuffStat3;
    public float BuffValue3;
    public float LifeTime;
    public int Capacity;
    public float BurstDelayMin;
    public float BurstDelayMax;
    public int Damage;
    public DamageType DamageType;
    public float Cooldown;
    public float Timeout;
    /// <summary>
    /// Three catalizator ints read independently; nothing here links them to each other.
    /// </summary>
    public int Catalizator1;
    public int Catalizator2;
    public int Catalizator3;
    public int AbilityID;

    public string Title;
    public string Description;
    public string Prefab;
    public string Icon;
    public float Power;

	/// <summary>
	/// The enum types carry the StaticData prefix, which names the same types the using directive
	/// already brings in. This model reads the ability key as "AbilityID", while EquipModel reads
	/// "AbilityId", so each table must spell the key to match its own model. LifeTime, Cooldown and
	/// Timeout are floats, while Damage and Capacity are ints.
	/// </summary>
	public static TrapModel FromJson(JSONNode data)
    {
        if (data == null) return null;
        return new TrapModel {
            ID = data.GetInt("ID"),
            TargetType = data.GetEnum<StaticData.TargetType>("TargetType"),
            BuffType = data.GetEnum<StaticData.BuffType>("BuffType"),
            BuffStat1 = data.GetEnum<StaticData.BuffStat>("BuffStat1"),
            BuffStat2 = data.GetEnum<StaticData.BuffStat>("BuffStat2"),
            BuffStat3 = data.GetEnum<StaticData.BuffStat>("BuffStat3"),
            DamageType = data.GetEnum<StaticData.DamageType>("DamageType"),

            Icon = data.GetKey("Icon", string.Empty),
            Prefab = data.GetKey("Prefab", string.Empty),
            Title = data.GetKey("Title", string.Empty),
            Description = data.GetKey("Description", string.Empty),

            BuffValue1 = data.GetFloat("BuffValue1"),
            BuffValue2 = data.GetFloat("BuffValue2"),
            BuffValue3 = data.GetFloat("BuffValue3"),
            LifeTime = data.GetFloat("LifeTime"),
            Cooldown = data.GetFloat("Cooldown"),
            BurstDelayMin = data.GetFloat("BurstDelayMin"),
            BurstDelayMax = data.GetFloat("BurstDelayMax"),
            Power = data.GetFloat("Power"),
            ActionRange = data.GetFloat("ActionRange"),
            Timeout = data.GetFloat("Timeout"),
            AoeRange = data.GetFloat("AoeRange"),

            Capacity = data.GetInt("Capacity"),
            Damage = data.GetInt("Damage"),
            AbilityID = data.GetInt("AbilityID"),
            Catalizator1 = data.GetInt("Catalizator1"),
            Catalizator2 = data.GetInt("Catalizator2"),
            Catalizator3 = data.GetInt("Catalizator3"),

            Manual = data.GetBool("Manual", false),
        };
    }
}
