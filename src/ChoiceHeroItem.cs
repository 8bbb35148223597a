/*
 * Fills a hero choice card with HP, armor and a damage-per-second figure taken from the unit's
 * default main-hand weapon.
 */
using UnityEngine;
using UnityEngine.UI;

class ChoiceHeroItem : ExtMonoBeh
{
    private Text _hp;
    private Text _armor;
    private Text _damage;

    void Awake()
    {
        _hp = this.GetChild<Text>("txt_hp_val");
        _armor = this.GetChild<Text>("txt_armor_val");
        _damage = this.GetChild<Text>("txt_dps_val");
    }

    public void Setup(StaticData.UnitModel unit)
    {
        var weapon = unit.DefaultMainHand > 0 ?  DataStorage.Weapons[unit.DefaultMainHand] : null;
        
        _hp.text = unit.HP.ToString();
        _armor.text = unit.Armor.ToString();

        float k = DataStorage.GetConstant("UnitsDamageCoef", 1);
        if (weapon != null)
        {
            // DPS is damage times UnitsDamageCoef over the mean burst delay: damage 20, k 1 and
            // delays 0.4 and 0.6 give 20 / 0.5 = 40. Without a weapon, the damage label is left
            // unchanged.
            float time = 0.5f * (weapon.BurstDelayMin + weapon.BurstDelayMax);
            _damage.text = Helper.RoundToInt(weapon.Damage * k / time).ToString();
        }

    }
}
