/*
 * Fills a block of stat texts for a unit. Health, armor, size and attack type are read directly
 * from the model. Damage is estimated per second from the default weapons, weighted by crit chance
 * and factor. When a unit instance has equipped cloth or main hand, the upgrade is added to the
 * figure and also shown in green.
 */
using StaticData;
using UnityEngine;
using UnityEngine.UI;

class UnitParamsBlock : MonoBehaviour
{
    private Text _desc;
    private Text _hp;
    private Text _damage;
    private Text _size;
    private Text _armor;
    private Text _weapon;
    private Text _dist;

    private void Awake()
    {
        // A non-null description field means the lookups have already run, so this runs once.
        if (_desc != null)
            return;

        _desc = Helper.GetChild<Text>(gameObject, "txt_desc");
        _hp = Helper.GetChild<Text>(gameObject, "txt_hp_val");
        _damage = Helper.GetChild<Text>(gameObject, "txt_damage_val");
        _size = Helper.GetChild<Text>(gameObject, "txt_size_val");
        _armor = Helper.GetChild<Text>(gameObject, "txt_type_val");
        _weapon = Helper.GetChild<Text>(gameObject, "txt_target_val");
        _dist = Helper.GetChild<Text>(gameObject, "txt_dist_val");
    }

    public void Setup(UnitModel unit, UserData.UserUnit userUnit)
    {
        _desc.text = Lang.Get(unit.Description);
        _hp.text = unit.HP.ToString();
            // With no default main hand, an empty WeaponModel is used, and its default values
            // drive range and damage.
            var main = unit.DefaultMainHand > 0 ? DataStorage.Weapons[unit.DefaultMainHand] : new WeaponModel();
        if (userUnit != null && (userUnit.Cloth != 0))
        {
            EquipModel equip = DataStorage.Equip[userUnit.Cloth];
            // Shows the total armor with the cloth's upgrade in green, for example "5 (+2)" for
            // base 3 and upgrade 2.
            _armor.text = string.Format("{0}<color=green> (+{1})</color>", unit.Armor + equip.Upgrade, equip.Upgrade);
        }
        else
           _armor.text = Lang.Get(unit.Armor.ToString());
        // A MaxDistance above 2 counts as ranged.
        _dist.text = Lang.Get(main.MaxDistance > 2 ? "range" : "melee");
        var mainBurst = (main.BurstDelayMin + main.BurstDelayMax)/2.0f;
        var mainDmg = main.Damage;
        // This is expected damage per hit divided by the average burst delay. Example: Damage 10
        // with delays 1 and 3 gives an average of 2; crit chance 0.2 and factor 2 give 10*0.8 +
        // 20*0.2 = 12 per hit, so 6 per second.
        var baseDmg = (1 / mainBurst) * (float)(mainDmg * (1.0f - unit.CritChance) +
            mainDmg * unit.CritFactor * unit.CritChance);
        if (unit.DefaultOffHand > 0)
        {
            var offhand = DataStorage.Weapons[unit.DefaultOffHand];
            // The off-hand is counted when its MaxDistance exceeds the main hand's MinDistance.
            // The added term reuses the main hand's delay and damage, with no crit weighting.
            if (offhand.MaxDistance > main.MinDistance)
            {
                mainBurst = (main.BurstDelayMin + main.BurstDelayMax) / 2.0f;
                mainDmg = main.Damage;
                baseDmg += (1 / mainBurst) * (float)(mainDmg);
            }
        }

        if (userUnit != null && (userUnit.MainHand != 0))
        {
            EquipModel equip = DataStorage.Equip[userUnit.MainHand];
            // The equipment Upgrade is treated as extra damage per hit, weighted by the same crit
            // and delay. Each part is rounded separately by adding 0.5 and truncating. Example:
            // base 6.4 gives 6; upgrade 3 gives 3*1.2/2 = 1.8, which rounds to 2; the text is "8
            // (+2)".
            int damage = equip.Upgrade;
            var buffDmg = (1 / mainBurst) * (float)(damage * (1.0f - unit.CritChance) +
                damage * unit.CritFactor * unit.CritChance);
            int realDamage = (int)(baseDmg + 0.5f);
            int buff = (int)(buffDmg + 0.5f);
            _damage.text = string.Format("{0}<color=green> (+{1})</color>", realDamage + buff, buff);
        }
        else
            _damage.text = ((int)(baseDmg + 0.5f)).ToString();
        _size.text = Lang.Get("size" + unit.Size);
        _weapon.text = Lang.Get(unit.MainHandType.ToString());
    }
}
