/*
 * Ability static data parsed from JSON, plus one UI helper. FromJson copies one key per field and
 * returns null for a null node. GetFrameIcon picks a frame name from AbilityType and Telegraph.
 */
using StaticData;
using utils;

namespace StaticData
{
    /// <summary>
    /// Unlike SupportModel, Damage, Heal and AoeDamage are floats here and Cooldown is an int.
    /// FromJson reads each with GetFloat or GetInt to match the field.
    /// </summary>
    public class AbilityModel
    {
        public int ID;
        public int Level;
        public string Title;
        public string Description;
        public string Animation;
        public string Icon;
        public AbilityClass Class;
        public TargetType TargetType;
        public AbilityType AbilityType;
        public string FxType;
        public BuffType BuffType;
        /// <summary>
        /// RestrictionStat, RestrictionCond and RestrictionVal are read together, but nothing in
        /// this class evaluates them.
        /// </summary>
        public BuffStat RestrictionStat;
        public RestrictionCondition RestrictionCond;
        public float RestrictionVal;
        /// <summary>
        /// Three buff pairs: BuffStatN goes with BuffValueN.
        /// </summary>
        public BuffStat BuffStat1;
        public float BuffValue1;
        public BuffStat BuffStat2;
        public float BuffValue2;
        public BuffStat BuffStat3;
        public float BuffValue3;
        public float PassiveChance;
        public float LifeTime;
        public int Cooldown;
        public float BurstFrequency;
        public float RangeMin;
        public float RangeMax;
        public float BurstDelayMin;
        public float BurstDelayMax;
        public TrajectoryType Trajectory;
        public int BurstSize1;
        public int BurstSize2;
        public float BulletSpeed;
        public BulletType BulletType;
        public string BulletPrefab;
        public int Dispersion;
        public TelegraphType Telegraph;
        public float TelegraphAngle;
        public float TelegraphSize;
        public string TelegraphPrefab;
        public float Damage;
        public int DamageRandom;
        public DamageType DamageType;
        public float Heal;
        public float AoeRange;
        public float AoeDamage;
        /// <summary>
        /// Parsed with UnitType.None as GetEnum's second argument, unlike the other enums.
        /// </summary>
        public UnitType AuraUnitType;

        public int BattleSlot;
        public int Targeting;
        public int Avatar;
        public string HitFx;
        public string ApplyFx;
        public int SupportID;
        /// <summary>
        /// Returns null for a null node. The initializer assignments do not depend on each other.
        /// Each key is spelled like its field, including "SupportID" with a capital D, so the data
        /// tables must use those exact spellings.
        /// </summary>
        public static AbilityModel FromJson(JSONNode data)
        {
            if (data == null) return null;
            return new AbilityModel
            {
                ID = data.GetInt("ID"),
                Class = data.GetEnum<AbilityClass>("Class"),
                TargetType = data.GetEnum<TargetType>("TargetType"),
                AbilityType = data.GetEnum<AbilityType>("AbilityType"),
                BuffType = data.GetEnum<BuffType>("BuffType"),
                RestrictionStat = data.GetEnum<BuffStat>("RestrictionStat"),
                RestrictionCond = data.GetEnum<RestrictionCondition>("RestrictionCond"),
                BuffStat1 = data.GetEnum<BuffStat>("BuffStat1"),
                BuffStat2 = data.GetEnum<BuffStat>("BuffStat2"),
                BuffStat3 = data.GetEnum<BuffStat>("BuffStat3"),
                Trajectory = data.GetEnum<TrajectoryType>("Trajectory"),
                BulletType = data.GetEnum<BulletType>("BulletType"),
                Telegraph = data.GetEnum<TelegraphType>("Telegraph"),
                DamageType = data.GetEnum<DamageType>("DamageType"),
                AuraUnitType = data.GetEnum<UnitType>("AuraUnitType", UnitType.None),
                FxType = data.GetKey("FxType", string.Empty),
                Title = data.GetKey("Title", string.Empty),
                Description = data.GetKey("Description", string.Empty),
                Animation = data.GetKey("Animation", string.Empty),
                Icon = data.GetKey("Icon", string.Empty),
                TelegraphPrefab = data.GetKey("TelegraphPrefab", string.Empty),
                BulletPrefab = data.GetKey("BulletPrefab", string.Empty),
                HitFx = data.GetKey("HitFx", string.Empty),
                ApplyFx = data.GetKey("ApplyFx", string.Empty),
                Level = data.GetInt("Level"),
                Cooldown = data.GetInt("Cooldown"),
                BurstSize1 = data.GetInt("BurstSize1"),
                BurstSize2 = data.GetInt("BurstSize2"),
                Dispersion = data.GetInt("Dispersion"),
                DamageRandom = data.GetInt("DamageRandom"),
                BattleSlot = data.GetInt("BattleSlot"),
                Targeting = data.GetInt("Targeting"),
                Avatar = data.GetInt("Avatar"),
                RestrictionVal = data.GetFloat("RestrictionVal"),
                BuffValue1 = data.GetFloat("BuffValue1"),
                BuffValue2 = data.GetFloat("BuffValue2"),
                BuffValue3 = data.GetFloat("BuffValue3"),
                PassiveChance = data.GetFloat("PassiveChance"),
                LifeTime = data.GetFloat("LifeTime"),
                BurstFrequency = data.GetFloat("BurstFrequency"),
                RangeMin = data.GetFloat("RangeMin"),
                RangeMax = data.GetFloat("RangeMax"),
                BurstDelayMin = data.GetFloat("BurstDelayMin"),
                BurstDelayMax = data.GetFloat("BurstDelayMax"),
                BulletSpeed = data.GetFloat("BulletSpeed"),
                TelegraphAngle = data.GetFloat("TelegraphAngle"),
                TelegraphSize = data.GetFloat("TelegraphSize"),
                Damage = data.GetFloat("Damage"),
                Heal = data.GetFloat("Heal"),
                AoeDamage = data.GetFloat("AoeDamage"),
                AoeRange = data.GetFloat("AoeRange"),

                SupportID = data.GetInt("SupportID"),
            };
        }

        /// <summary>
        /// An Active ability gets frame_self when Telegraph is Self and frame_target for any other
        /// telegraph. Every non-Active AbilityType gets frame_passive whatever its Telegraph.
        /// Example: an Active ability with a non-Self telegraph returns frame_target.
        /// </summary>
        public string GetFrameIcon()
        {
            if (AbilityType == AbilityType.Active)
            {
                return Telegraph == TelegraphType.Self ? "frame_self" : "frame_target";
            }

            return "frame_passive";
        }
    }
}
