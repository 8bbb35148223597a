/*
 * Static weapon definition parsed from JSON, covering burst timing, range, trajectory, damage,
 * sound, display and projectile settings.
 */
using utils;

namespace StaticData {
    public class WeaponModel {
        public int ID;
        public float BurstDelayMin = 1;
        public float BurstDelayMax = 2;
        /// <summary>
        /// Burst counts default to 0 and the burst delay range to 1 to 2, matching FromJson's
        /// fallbacks.
        /// </summary>
        public int BurstMin = 0;
        public int BurstMax = 0;
        public float MinDistance = 0;
        /// <summary>
        /// The distance range defaults to 0 to 0.5, both here and in FromJson.
        /// </summary>
        public float MaxDistance = 0.5f;
        public TrajectoryType TrajectoryType = TrajectoryType.Direct;
        public ShotType ShotType = ShotType.Direct;
        public DamageType DamageType = DamageType.Pierce;
        /// <summary>
        /// FromJson does not use this initializer: a node without Type gets WeaponType.None.
        /// </summary>
        public WeaponType Type = WeaponType.Sword;
        /// <summary>
        /// There is no initializer, so a new WeaponModel has Damage 0, while FromJson gives a node
        /// without Damage the value 1.
        /// </summary>
        public int Damage;
        public int AoEDamage = 0;
        public int AoEDamageRandom = 0;
        public int DamageRandom = 0;
        public string ShotSound = string.Empty;
        /// <summary>
        /// Icon and Title start as null on a new instance, while FromJson sets them to empty
        /// strings when they are absent.
        /// </summary>
        public string Icon;
        public string EffectType = string.Empty;
        public string Title;
        public float Dispersion = 0;
        public float BulletSpeed = 0;
        public float AoERange = 0;

        public static WeaponModel FromJson(JSONNode data) {
            if (data == null) {
                return null;
            }
            // Every key is optional; enum keys are read through GetEnum with the listed fallback.
            return new WeaponModel {
                ID = data.GetInt("ID", 0),
                BurstDelayMin = data.GetFloat("BurstDelayMin", 1),
                BurstDelayMax = data.GetFloat("BurstDelayMax", 2),
                BurstMin = data.GetInt("BurstMin", 0),
                BurstMax = data.GetInt("BurstMax", 0),
                MinDistance = data.GetFloat("MinDistance", 0),
                MaxDistance = data.GetFloat("MaxDistance", 0.5f),
                TrajectoryType = data.GetEnum("TrajectoryType", TrajectoryType.Direct),
                ShotType = data.GetEnum("ShotType", ShotType.Direct),
                DamageType = data.GetEnum("DamageType", DamageType.Pierce),
                Type = data.GetEnum("Type", WeaponType.None),
                Damage = data.GetInt("Damage", 1),
                AoEDamage = data.GetInt("AoEDamage", 0),
                AoEDamageRandom = data.GetInt("AoEDamageRandom", 0),
                DamageRandom = data.GetInt("DamageRandom", 0),
                ShotSound = data.GetKey("ShotSound", string.Empty),
                Icon = data.GetKey("Icon", string.Empty),
                EffectType = data.GetKey("EffectType", string.Empty),
                Title = data.GetKey("Title", string.Empty),
                Dispersion = data.GetFloat("Dispersion", 0),
                BulletSpeed = data.GetFloat("BulletSpeed", 0),
                AoERange = data.GetFloat("AoERange", 0)
            };
        }
    }
}
