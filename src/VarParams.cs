/*
 * Renders stat summaries for supports, equipment, abilities, potions, units and crits as a list of
 * ParamLine rows cloned from a child template named "item". Each public setup counts an index up
 * from 0, claims rows in order through GetLine, fills each with a localized label, a value string
 * and an icon key, then hides every pooled row past the last one used. GetValue builds the value
 * part and appends a green difference when a current and a next value differ. Rows persist across
 * calls and are reused, so a row is only created the first time a panel needs that many. Buff rows
 * go through SetupBuffLine, which reads _curAttackSpeed for Damage buffs; the equipment and
 * ability setups assign that field before building rows.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sits on the panel object, which must have a child named "item" for Awake to find as the row
/// template.
/// </summary>
class VarParams : MonoBehaviour
{
    /// <summary>
    /// Row template; it is kept inactive except while GetLine clones it.
    /// </summary>
    private GameObject _sample;
    /// <summary>
    /// Row pool in display order. Entries are never removed, only shown or hidden, so its size is
    /// the largest number of rows any setup has needed so far.
    /// </summary>
    private readonly List<ParamLine> _lines = new List<ParamLine>();
    /// <summary>
    /// Average burst delay that SetupBuffLine divides Damage buffs by. SetupEquip sets it from the
    /// owner's default weapon (1 when there is none) and both ability setups set it to 1; the other
    /// setups leave it as it is.
    /// </summary>
    private float _curAttackSpeed;

    void Awake()
    {
        // Skip the lookup when the template is already set.
        if (_sample != null)
        {
            return;
        }

        _sample = Helper.GetChild<RectTransform>(gameObject, "item").gameObject;
    }

    /// <summary>
    /// Returns row idx, made visible. Assumes idx is at most _lines.Count: a new row is appended at
    /// the end, which equals index idx only because every caller counts up from 0 one step at a
    /// time.
    /// </summary>
    private ParamLine GetLine(int idx)
    {
        if (_lines.Count > idx)
        {
            _lines[idx].Visible = true;
            return _lines[idx];
        }
        // The template is switched on only around the clone, so the copy is taken from an active
        // object while the template itself goes back to hidden.
        _sample.SetActive(true);
        var line = Helper.Clone(_sample);
        var obj = new ParamLine(line);
        _sample.SetActive(false);
        _lines.Add(obj);
        return obj;
    }

    /// <summary>
    /// Hides every pooled row and the template; used for null inputs and by Setup(PetModel).
    /// </summary>
    public void Hide()
    {
        HideLines(0);
        _sample.SetActive(false);
    }

    /// <summary>
    /// Builds the value part of a row. With withCommas false the ": " prefix is dropped, as
    /// SetupShortUnit needs. When the two values differ, nextVal - val follows in a green rich-text
    /// tag: val 5 and nextVal 7 give ": 5" plus Helper.Signed(2) in green. When they are equal only
    /// the first value is shown; signed chooses whether values go through Helper.Signed.
    /// </summary>
    private string GetValue(int val, int nextVal, bool signed, bool withCommas = true)
    {
        var comma = withCommas ? ": " : string.Empty;

        if (signed)
        {
            if (val != nextVal)
            {
                return comma + Helper.Signed(val) + " <color=green>" + Helper.Signed(nextVal - val) + "</color>";
            }
            else
            {
                return comma + Helper.Signed(val);
            }
        }
        else
        {
            if (val != nextVal)
            {
                return comma + val + " <color=green>" + Helper.Signed(nextVal - val) + "</color>";
            }
            else
            {
                return comma + val;
            }
        }
    }

    /// <summary>
    /// Writes one buff row and returns true only when it filled line, so callers claim the next row
    /// only on true. skipNone drops the bare buff-type row for a None stat, onlyValues drops
    /// label-only, None, Targeting and AbilityDamage rows, and onlyNumeric keeps only stats that
    /// show a number. val is the current value and nextVal the compared one.
    /// </summary>
    private bool SetupBuffLine(ParamLine line, StaticData.BuffType type, StaticData.BuffStat stat, float val, float nextVal, bool skipNone, bool onlyValues = false, bool onlyNumeric = false)
    {
        // No buff type means no row, whatever the stat.
        if (type == StaticData.BuffType.None)
        {
            return false;
        }

        // A None stat with onlyNumeric false either names the buff type or returns false; with
        // onlyNumeric true it falls through to the final else, which returns false.
        if (stat == StaticData.BuffStat.None)
        {
            if (!onlyNumeric)
            {
                if (!skipNone && !onlyValues)
                {
                    line.Setup(Lang.Get("buff_type_" + type.ToString().ToLowerInvariant()), "buff_type");
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        // Whole and percent forms of both values; each branch picks the one it shows. For example
        // val 0.25 gives perc 25.
        int intValue = Helper.RoundToInt(val);
        int perc = Helper.RoundToInt(val * 100.0f);

        int intNextValue = Helper.RoundToInt(nextVal);
        int nextPerc = Helper.RoundToInt(nextVal * 100.0f);

        var typeString = string.Empty;
        var text = Lang.Get("buff_stat_" + stat.ToString().ToLowerInvariant());
        // Control-effect stats show only their name with the "buff_type" icon; an Immune buff puts
        // the type name in front of the stat name.
        if (stat == StaticData.BuffStat.Stun ||
            stat == StaticData.BuffStat.Throw ||
            stat == StaticData.BuffStat.Pushing
        )
        {
            if (onlyValues || onlyNumeric)
            {
                return false;
            }
            typeString = "buff_type";
            if (type == StaticData.BuffType.Immune)
            {
                text = Lang.Get("buff_type_" + type.ToString().ToLowerInvariant()) + ": " + text;
            }
        }
        else if (stat == StaticData.BuffStat.CritChance)
        {
            // Chance is stored as a fraction and shown as a signed percent: 0.25 on both sides
            // shows 25 followed by "%".
            typeString = "crit";
            text += GetValue(perc, nextPerc, true) + "%";
        }
        else if (stat == StaticData.BuffStat.Targeting)
        {
            if (onlyValues)
            {
                return false;
            }
            typeString = "overcharge";
            text += GetValue(intValue, intNextValue, true);
        }
        else if (stat == StaticData.BuffStat.AbilityDamage)
        {
            if (onlyValues)
            {
                return false;
            }
            // Scaled by the "UnitsDamageCoef" constant but, unlike Damage, not divided by the
            // attack delay.
            var coef = DataStorage.GetConstant("UnitsDamageCoef", 1);
            typeString = "overcharge";
            text += GetValue(Helper.RoundToInt(intValue * coef), Helper.RoundToInt(intNextValue * coef), true);
        }
        else if (stat == StaticData.BuffStat.Damage)
        {
            // A zero Damage buff on both sides gives no row, so empty slots do not show 0.
            if (intValue == 0 && intNextValue == 0)
            {
                return false;
            }
            var coef = DataStorage.GetConstant("UnitsDamageCoef", 1);
            typeString = "damage";
            // Damage buffs are shown per second of the current weapon: the whole value is divided
            // by _curAttackSpeed and scaled by the coefficient. With val 10, a 0.5 delay and a
            // coefficient of 1 the row shows 20.
            text += GetValue(Helper.RoundToInt(intValue / _curAttackSpeed * coef), Helper.RoundToInt(intNextValue / _curAttackSpeed * coef), true);
        }
        else if (stat == StaticData.BuffStat.Armor)
        {
            typeString = "armor";
            text += GetValue(intValue, intNextValue, true);
        }
        else if (stat == StaticData.BuffStat.HP)
        {
            // As for Damage, a zero HP buff on both sides is skipped.
            if (intValue == 0 && intNextValue == 0)
            {
                return false;
            }
            typeString = "health";
            text += GetValue(intValue, intNextValue, true);
        }
        else if (stat == StaticData.BuffStat.Heal)
        {
            if (intValue == 0 && intNextValue == 0)
            {
                return false;
            }
            var coef = DataStorage.GetConstant("UnitsDamageCoef", 1);
            typeString = "heal";
            text += GetValue(Helper.RoundToInt(intValue * coef), Helper.RoundToInt(intNextValue * coef), true);
        }
        else if (stat == StaticData.BuffStat.AttackSpeed)
        {
            typeString = "attack_speed";
            // A magnitude above 500 marks a full block, shown as a fixed text with no number.
            if (Mathf.Abs(val) > 500.0f)
            {
                text = Lang.Get("block_attack_speed");
            }
            else
            {
                if (Helper.IsEqual(val, nextVal))
                {
                    // Shown as -10 times the delay change, so a negative buff, which shortens the
                    // delay, reads as positive: -0.5 gives 5. IsEqual compares the raw floats, and
                    // the equal case prints one value without GetValue.
                    text += ": " + Helper.Signed(Helper.RoundToInt(-10.0f * val));
                }
                else
                {
                    text += GetValue(Helper.RoundToInt(-10.0f * val), Helper.RoundToInt(-10.0f * nextVal), true);
                }
            }
        }
        else if (stat == StaticData.BuffStat.Speed)
        {
            typeString = "speed";
            // Same blocking threshold as attack speed, with the "block_move" text.
            if (Mathf.Abs(val) > 500.0f)
            {
                text = Lang.Get("block_move");
            }
            else
            {
                if (Helper.IsEqual(val, nextVal))
                {
                    // Speed is shown at ten times its value with the same sign: 0.5 gives 5.
                    text += ": " + Helper.Signed(Helper.RoundToInt(10.0f * val));
                }
                else
                {
                    text += GetValue(Helper.RoundToInt(10.0f * val), Helper.RoundToInt(10.0f * nextVal), true);
                }
            }
        }
        else
        {
            // Any other stat shows only its name with an empty icon key, unless only numeric rows
            // are wanted.
            if (onlyNumeric)
            {
                return false;
            }
        }

        // typeString is the icon key handed to ParamLine.Setup along with the text.
        line.Setup(text, typeString);
        return true;
    }

    /// <summary>
    /// A compact form of SetupBuffLine with no stat label and no comparison: text starts with ": ".
    /// A value equal to zero, or a stat not listed below, leaves line untouched.
    /// </summary>
    private void SetupBuffLineShort(ParamLine line, StaticData.BuffStat stat, float val)
    {
        if (Helper.IsEqual(val, 0.0f))
        {
            return;
        }

        var intValue = Helper.RoundToInt(val);
        int perc = Helper.RoundToInt(val * 100.0f);

        var typeString = string.Empty;
        var text = ": ";
        if (stat == StaticData.BuffStat.CritChance)
        {
            typeString = "crit";
            text += perc + "%";
        }
        else if (stat == StaticData.BuffStat.Damage)
        {
            var coef = DataStorage.GetConstant("UnitsDamageCoef", 1);
            typeString = "damage";
            text += Helper.RoundToInt(intValue * coef);
        }
        else if (stat == StaticData.BuffStat.Armor)
        {
            typeString = "armor";
            text += intValue;
        }
        else if (stat == StaticData.BuffStat.HP)
        {
            typeString = "health";
            text += intValue;
        }
        else if (stat == StaticData.BuffStat.Heal)
        {
            typeString = "heal";
            var coef = DataStorage.GetConstant("UnitsDamageCoef", 1);
            text += Helper.RoundToInt(intValue * coef);
        }
        else if (stat == StaticData.BuffStat.AttackSpeed)
        {
            typeString = "attack_speed";
            // Attack speed is shown as the negated delay in seconds with two decimals: -0.25 gives
            // "0.25" followed by the seconds text.
            text += (-val).ToString("0.00") + Lang.Get("time_seconds");
        }
        else if (stat == StaticData.BuffStat.Speed)
        {
            typeString = "speed";
            text += val.ToString("0.00");
        }

        // Only stats that chose an icon key write to the row.
        if (!string.IsNullOrEmpty(typeString))
        {
            line.Setup(text, typeString);
        }
    }

    /// <summary>
    /// Shows a support's stats without comparison: each value goes in as both current and next, so
    /// no green difference appears.
    /// </summary>
    public void Setup(SupportModel support)
    {
        int idx = 0;
        // Rows are claimed ahead of use: after each filled row the next one is fetched at once, so
        // line is always an unfilled row waiting for the next value. The final charges row uses it
        // without fetching another.
        ParamLine line = GetLine(idx++);

        // Only the first buff slot may show a bare buff-type row; slots 2 and 3 pass skipNone
        // true.
        if (SetupBuffLine(line, support.BuffType, support.BuffStat1, support.BuffValue1, support.BuffValue1, false))
        {
            line = GetLine(idx++);
        }
        if (SetupBuffLine(line, support.BuffType, support.BuffStat2, support.BuffValue2, support.BuffValue2, true))
        {
            line = GetLine(idx++);
        }
        if (SetupBuffLine(line, support.BuffType, support.BuffStat3, support.BuffValue3, support.BuffValue3, true))
        {
            line = GetLine(idx++);
        }

        var coef = DataStorage.GetConstant("UnitsDamageCoef", 1);
        if (support.Damage > 0)
        {
            line.Setup(Lang.Get("params_damage") + ": " + Helper.RoundToInt(support.Damage * coef), "damage");
            line = GetLine(idx++);
        }

        if (support.AoeDamage > 0)
        {
            line.Setup(Lang.Get("params_damage_aoe") + ": " + Helper.RoundToInt(support.AoeDamage * coef), "damage_aoe");
            line = GetLine(idx++);
        }

        if (support.Heal > 0)
        {
            line.Setup(Lang.Get("params_heal") + ": " + Helper.RoundToInt(support.Heal * coef), "add_health");
            line = GetLine(idx++);
        }

        // Cooldown is truncated by the int cast here, while the comparing overload passes it
        // through Helper.RoundToInt.
        line.Setup(Lang.Get("params_cooldown") + ": " + ((int)support.Cooldown) + " " + Lang.Get("time_seconds"), "cooldown");
        line = GetLine(idx++);

        line.Setup(Lang.Get("params_charges") + ": " + support.Capacity, "charges");

        // Same as HideLines(idx): hides rows left over from a longer earlier setup.
        while (idx < _lines.Count)
        {
            _lines[idx++].Visible = false;
        }
    }

    /// <summary>
    /// Same row order as the single-support overload, with nextSupport supplying the green
    /// differences. Buff stats and the positive tests for damage, area damage and heal read support
    /// only, so a value that is zero now but positive in nextSupport gets no row.
    /// </summary>
    public void Setup(SupportModel support, SupportModel nextSupport)
    {
        int idx = 0;
        ParamLine line = GetLine(idx++);

        if (SetupBuffLine(line, support.BuffType, support.BuffStat1, support.BuffValue1, nextSupport.BuffValue1, false))
        {
            line = GetLine(idx++);
        }
        if (SetupBuffLine(line, support.BuffType, support.BuffStat2, support.BuffValue2, nextSupport.BuffValue2, true))
        {
            line = GetLine(idx++);
        }
        if (SetupBuffLine(line, support.BuffType, support.BuffStat3, support.BuffValue3, nextSupport.BuffValue3, true))
        {
            line = GetLine(idx++);
        }

        var coef = DataStorage.GetConstant("UnitsDamageCoef", 1);
        if (support.Damage > 0)
        {
            line.Setup(Lang.Get("params_damage") + GetValue(Helper.RoundToInt(support.Damage * coef), Helper.RoundToInt(nextSupport.Damage * coef), false), "damage");
            line = GetLine(idx++);
        }

        if (support.AoeDamage > 0)
        {
            line.Setup(Lang.Get("params_damage_aoe") + GetValue(Helper.RoundToInt(support.AoeDamage * coef), Helper.RoundToInt(nextSupport.AoeDamage * coef), false), "damage_aoe");
            line = GetLine(idx++);
        }

        if (support.Heal > 0)
        {
            line.Setup(Lang.Get("params_heal") + GetValue(Helper.RoundToInt(support.Heal * coef), Helper.RoundToInt(nextSupport.Heal * coef), false), "add_health");
            line = GetLine(idx++);
        }

        // Both cooldowns become whole numbers before GetValue, so the difference is in whole
        // seconds.
        line.Setup(Lang.Get("params_cooldown") + GetValue(Helper.RoundToInt(support.Cooldown), Helper.RoundToInt(nextSupport.Cooldown), false) + " " + Lang.Get("time_seconds"), "cooldown");
        line = GetLine(idx++);

        line.Setup(Lang.Get("params_charges") + GetValue(support.Capacity, nextSupport.Capacity, false), "charges");

        while (idx < _lines.Count)
        {
            _lines[idx++].Visible = false;
        }
    }

    /// <summary>
    /// Shows an equipment item's buffs and its upgrade bonus; a null equip hides every row.
    /// </summary>
    public void SetupEquip(EquipModel equip, StaticData.UnitModel owner)
    {
        int idx = 0;

        if (equip != null)
        {
            StaticData.WeaponModel stats = null;
            // Both hand cases skip the lookup when owner is null.
            if (owner != null && equip.Type == StaticData.EquipType.OffHand)
            {
                stats = DataStorage.Weapons[owner.DefaultOffHand];
            }
            else if (owner != null)
            {
                stats = DataStorage.Weapons[owner.DefaultMainHand];
            }

            if (stats != null)
            {
                // Attack delay here is the average of the weapon's burst delay range: 0.4 and 0.8
                // give 0.6, which both the Damage buff rows and the DPS row below divide by.
                _curAttackSpeed = 0.5f * (stats.BurstDelayMin + stats.BurstDelayMax);
            }
            else
            {
                _curAttackSpeed = 1.0f;
            }

            // After the buff rows, line is either fresh or the last row still waiting to be
            // filled. It is filled only for hand and armour items. For other types it is given
            // back, so HideLines hides it.
            ParamLine line = GetLine(idx++);

            // Each filled buff row claims the next one; the second slot passes skipNone true.
            if (SetupBuffLine(line, equip.BuffType, equip.BafStat1, equip.BuffValue1, equip.BuffValue1, false))
            {
                line = GetLine(idx++);
            }
            if (SetupBuffLine(line, equip.BuffType, equip.BuffStat2, equip.BuffValue2, equip.BuffValue2, true))
            {
                line = GetLine(idx++);
            }

            if (equip.Type == StaticData.EquipType.MainHand || equip.Type == StaticData.EquipType.OffHand)
            {
                var coef = DataStorage.GetConstant("UnitsDamageCoef", 1);
                // The upgrade is turned into damage per second: Upgrade 12, coefficient 1 and a
                // 0.6 delay give 20.
                int damage = Helper.RoundToInt(equip.Upgrade * coef / _curAttackSpeed);
                line.Setup(Lang.Get("unit_params_dps") + ": " + Helper.Signed(damage), "damage");
            }
            else if (equip.Type == StaticData.EquipType.Armor)
            {
                // Armour shows the upgrade as a signed defence bonus with no delay scaling.
                line.Setup(Lang.Get("params_defence") + ": " + Helper.Signed(equip.Upgrade), "armor");
            }
            else
            {
                idx--;
            }
        }

        HideLines(idx);
    }

    /// <summary>
    /// Compares prevEquip with equip: prevEquip supplies the current values and equip the next
    /// ones, so the green difference is equip minus prevEquip. Buff stats, buff type and item kind
    /// come from equip only, and prevEquip is read whenever equip is non-null.
    /// </summary>
    public void SetupEquip(EquipModel equip, EquipModel prevEquip, StaticData.UnitModel owner)
    {
        int idx = 0;

        if (equip != null)
        {
            StaticData.WeaponModel stats = null;
            // Same weapon choice as the single-item overload: the off-hand default for off-hand
            // items, the main-hand default otherwise, none without an owner.
            if (owner != null && equip.Type == StaticData.EquipType.OffHand)
            {
                stats = DataStorage.Weapons[owner.DefaultOffHand];
            }
            else if (owner != null)
            {
                stats = DataStorage.Weapons[owner.DefaultMainHand];
            }

            if (stats != null)
            {
                _curAttackSpeed = 0.5f * (stats.BurstDelayMin + stats.BurstDelayMax);
            }
            else
            {
                _curAttackSpeed = 1.0f;
            }

            ParamLine line = GetLine(idx++);

            if (SetupBuffLine(line, equip.BuffType, equip.BafStat1, prevEquip.BuffValue1, equip.BuffValue1, false))
            {
                line = GetLine(idx++);
            }
            if (SetupBuffLine(line, equip.BuffType, equip.BuffStat2, prevEquip.BuffValue2, equip.BuffValue2, true))
            {
                line = GetLine(idx++);
            }

            if (equip.Type == StaticData.EquipType.MainHand || equip.Type == StaticData.EquipType.OffHand)
            {
                var coef = DataStorage.GetConstant("UnitsDamageCoef", 1);
                int damage = Helper.RoundToInt(equip.Upgrade * coef / _curAttackSpeed);
                // Both damages use the same delay from the owner's weapon, so the difference
                // reflects only the change in upgrade.
                int prevDamage = Helper.RoundToInt(prevEquip.Upgrade * coef / _curAttackSpeed);
                line.Setup(Lang.Get("unit_params_dps") + GetValue(prevDamage, damage, true), "damage");
            }
            else if (equip.Type == StaticData.EquipType.Armor)
            {
                line.Setup(Lang.Get("params_defence") + GetValue(prevEquip.Upgrade, equip.Upgrade, true), "armor");
            }
            else
            {
                idx--;
            }
        }

        HideLines(idx);
    }

    /// <summary>
    /// Hides rows from idx to the end of the pool, keeping them for reuse; the template is left as
    /// it is.
    /// </summary>
    private void HideLines(int idx)
    {
        while (idx < _lines.Count)
        {
            _lines[idx++].Visible = false;
        }
    }

    /// <summary>
    /// Lists an ability's class, numeric buffs, lifetime, cooldown or trigger chance, burst size
    /// and damage values, all without comparison.
    /// </summary>
    public void SetupAbility(StaticData.AbilityModel ability, StaticData.UnitModel owner)
    {
        if (ability == null)
        {
            Hide();
            return;
        }

        // Damage buffs on abilities are not spread over a weapon delay.
        _curAttackSpeed = 1.0f;

        int idx = 0;
        ParamLine line = GetLine(idx++);

        // The class row takes the first matching case: aura buff, passive ability types, a spawned
        // support, targeted cast, area cast, self cast, then a fallback key.
        if (ability.BuffType == StaticData.BuffType.Aura)
        {
            line.Setup(Lang.Get("params_ability_class") + ": " + Lang.Get("ability_class_Aura"), "ability_class");
        }
        else if (ability.AbilityType == StaticData.AbilityType.Defence ||
            ability.AbilityType == StaticData.AbilityType.Start)
        {
            line.Setup(Lang.Get("params_ability_class") + ": " + Lang.Get("ability_class_passive"), "ability_class");
        }
        else if (ability.SupportID > 0)
        {
            line.Setup(Lang.Get("params_ability_class") + ": " + Lang.Get("support_type_spawn"), "ability_class");
        }
        else if (ability.Class == StaticData.AbilityClass.CurrentTargetCast || ability.Class == StaticData.AbilityClass.TargetCast)
        {
            line.Setup(Lang.Get("params_ability_class") + ": " + Lang.Get("ability_class_CurrentTargetCast"), "ability_class");
        }
        else if (ability.Class == StaticData.AbilityClass.AreaCast)
        {
            line.Setup(Lang.Get("params_ability_class") + ": " + Lang.Get("ability_class_area"), "ability_class");
        }
        else if (ability.Class == StaticData.AbilityClass.SelfCast)
        {
            line.Setup(Lang.Get("params_ability_class") + ": " + Lang.Get("ability_class_SelfCast"), "ability_class");
        }
        else
        {
            line.Setup(Lang.Get("params_ability_class") + ": " + Lang.Get("####_####"), "ability_class");
        }        

        // As in Setup(SupportModel), line stays one claimed row ahead of the last filled one.
        line = GetLine(idx++);
        bool anyStats = false;
        // onlyNumeric true: only stats that show a number get a row, and a None stat never names
        // the buff type.
        if (SetupBuffLine(line, ability.BuffType, ability.BuffStat1, ability.BuffValue1, ability.BuffValue1, false, false, true))
        {
            anyStats = true;
            line = GetLine(idx++);
        }
        if (SetupBuffLine(line, ability.BuffType, ability.BuffStat2, ability.BuffValue2, ability.BuffValue2, true, false, true))
        {
            anyStats = true;
            line = GetLine(idx++);
        }
        if (SetupBuffLine(line, ability.BuffType, ability.BuffStat3, ability.BuffValue3, ability.BuffValue3, true, false, true))
        {
            anyStats = true;
            line = GetLine(idx++);
        }

        var lt = Helper.RoundToInt(ability.LifeTime);
        // Lifetime appears only when some buff row was shown and the whole-second lifetime lies
        // between 2 and 899.
        if (anyStats && lt > 1 && lt < 900)
        {
            line.Setup(Lang.Get("params_lifetime") + GetValue(lt, lt, false) + Lang.Get("time_seconds"), "timer");
        }
        else
        {
            // Gives back the pre-claimed row; the rows below claim their own row just before
            // filling it, so the next GetLine returns this same index.
            idx--;
        }

        // A positive cooldown wins; otherwise a chance below 1 is shown as a percent, e.g. 0.25
        // gives 25%. With no cooldown and a chance of 1 or more, neither row appears.
        if (ability.Cooldown > 0)
        {
            line = GetLine(idx++);
            line.Setup(Lang.Get("params_cooldown") + GetValue(ability.Cooldown, ability.Cooldown, false) + Lang.Get("time_seconds"), "cooldown");
        }
        else if (ability.PassiveChance < 1.0f)
        {
            line = GetLine(idx++);
            var perc = Helper.RoundToInt(ability.PassiveChance * 100);
            line.Setup(Lang.Get("params_chance") + GetValue(perc, perc, false) + "%", "chance");
        }

        // Burst size is listed only for bursts of more than one.
        if (ability.BurstSize1 > 1)
        {
            line = GetLine(idx++);
            line.Setup(Lang.Get("params_burstsize") + GetValue(ability.BurstSize1, ability.BurstSize1, false), "charges");
        }

        // Direct damage, area damage and healing each get a row only when positive, scaled by the
        // coefficient.
        var coef = DataStorage.GetConstant("UnitsDamageCoef", 1);
        if (ability.Damage > 0.0f)
        {
            line = GetLine(idx++);
            line.Setup(Lang.Get("params_damage") + ": " + Helper.RoundToInt(ability.Damage * coef), "damage");
        }

        if (ability.AoeDamage > 0.0f)
        {
            line = GetLine(idx++);
            line.Setup(Lang.Get("params_damage_aoe") + ": " + Helper.RoundToInt(ability.AoeDamage * coef), "damage_aoe");
        }

        if (ability.Heal > 0.0f)
        {
            line = GetLine(idx++);
            line.Setup(Lang.Get("params_heal") + ": " + Helper.RoundToInt(ability.Heal * coef), "add_health");
        }

        HideLines(idx);
    }

    /// <summary>
    /// Like SetupAbility, but the class row shows only the class name and each row compares with
    /// next. With next null the ability's own values fill both sides, so no differences appear.
    /// Only CurrentTargetCast gets the targeted label here; TargetCast falls to the fallback key.
    /// </summary>
    public void SetupAbilityShort(StaticData.AbilityModel ability, StaticData.AbilityModel next)
    {
        if (ability == null)
        {
            Hide();
            return;
        }

        int idx = 0;
        ParamLine line = GetLine(idx++);
        _curAttackSpeed = 1.0f;

        if (ability.BuffType == StaticData.BuffType.Aura)
        {
            line.Setup(Lang.Get("ability_class_Aura"), "ability_class");
        }
        else if (ability.AbilityType == StaticData.AbilityType.Defence ||
            ability.AbilityType == StaticData.AbilityType.Start)
        {
            line.Setup(Lang.Get("ability_class_passive"), "ability_class");
        }
        else if (ability.SupportID > 0)
        {
            line.Setup(Lang.Get("support_type_spawn"), "ability_class");
        }
        else if (ability.Class == StaticData.AbilityClass.CurrentTargetCast)
        {
            line.Setup(Lang.Get("ability_class_CurrentTargetCast"), "ability_class");
        }
        else if (ability.Class == StaticData.AbilityClass.AreaCast)
        {
            line.Setup(Lang.Get("ability_class_area"), "ability_class");
        }
        else if (ability.Class == StaticData.AbilityClass.SelfCast)
        {
            line.Setup(Lang.Get("ability_class_SelfCast"), "ability_class");
        }
        else
        {
            line.Setup(Lang.Get("####_####"), "ability_class");
        }

        bool anyStats = false;

        // Unlike SetupAbility, rows are claimed just before filling, and a row is claimed whenever
        // the buff value is nonzero. Every slot passes skipNone false.
        if (!Helper.IsEqual(ability.BuffValue1, 0.0f))
        {
            anyStats = true;
            line = GetLine(idx++);
            SetupBuffLine(line, ability.BuffType, ability.BuffStat1, ability.BuffValue1, next != null ? next.BuffValue1 : ability.BuffValue1, false, false, true);
        }

        if (!Helper.IsEqual(ability.BuffValue2, 0.0f))
        {
            anyStats = true;
            line = GetLine(idx++);
            SetupBuffLine(line, ability.BuffType, ability.BuffStat2, ability.BuffValue2, next != null ? next.BuffValue2 : ability.BuffValue2, false, false, true);
        }

        if (!Helper.IsEqual(ability.BuffValue3, 0.0f))
        {
            anyStats = true;
            line = GetLine(idx++);
            SetupBuffLine(line, ability.BuffType, ability.BuffStat3, ability.BuffValue3, next != null ? next.BuffValue3 : ability.BuffValue3, false, false, true);
        }

        var lt = Helper.RoundToInt(ability.LifeTime);
        // Without next, the next lifetime equals the current one, so no difference shows.
        var nextlt = next != null ? Helper.RoundToInt(next.LifeTime) : lt;

        // Same 2 to 899 second window as SetupAbility.
        if (anyStats && lt > 1 && lt < 900)
        {
            line = GetLine(idx++);
            line.Setup(Lang.Get("params_lifetime") + GetValue(lt, nextlt, false) + Lang.Get("time_seconds"), "timer");
        }

        // Which row appears is decided by ability alone; next only supplies the compared value.
        if (ability.Cooldown > 0)
        {
            line = GetLine(idx++);
            line.Setup(Lang.Get("params_cooldown") + GetValue(ability.Cooldown, next != null ? next.Cooldown : ability.Cooldown, false) + Lang.Get("time_seconds"), "cooldown");
        }
        else if (ability.PassiveChance < 1.0f)
        {
            line = GetLine(idx++);
            var perc = Helper.RoundToInt(ability.PassiveChance * 100);
            var nextPerc = next != null ? Helper.RoundToInt(next.PassiveChance * 100) : perc;
            line.Setup(Lang.Get("params_chance") + GetValue(perc, nextPerc, false) + "%", "chance");
        }

        if (ability.BurstSize1 > 1)
        {
            line = GetLine(idx++);
            line.Setup(Lang.Get("params_burstsize") + GetValue(ability.BurstSize1, next != null ? next.BurstSize1 : ability.BurstSize1, false), "charges");
        }

        var coef = DataStorage.GetConstant("UnitsDamageCoef", 1);
        if (ability.Damage > 0.0f)
        {
            line = GetLine(idx++);
            line.Setup(Lang.Get("params_damage") + GetValue(Helper.RoundToInt(ability.Damage * coef), next != null ? Helper.RoundToInt(next.Damage * coef) : Helper.RoundToInt(ability.Damage * coef), false), "damage");
        }

        if (ability.AoeDamage > 0.0f)
        {
            line = GetLine(idx++);
            line.Setup(Lang.Get("params_damage_aoe") + GetValue(Helper.RoundToInt(ability.AoeDamage * coef), next != null ? Helper.RoundToInt(next.AoeDamage * coef) : Helper.RoundToInt(ability.AoeDamage * coef), false), "damage_aoe");
        }

        if (ability.Heal > 0.0f)
        {
            line = GetLine(idx++);
            line.Setup(Lang.Get("params_heal") + GetValue(Helper.RoundToInt(ability.Heal * coef), next != null ? Helper.RoundToInt(next.Heal * coef) : Helper.RoundToInt(ability.Heal * coef), false), "add_health");
        }

        HideLines(idx);
    }

    /// <summary>
    /// Shows a potion's single effect; experience and energy potions both use the "xp" icon key.
    /// </summary>
    public void Setup(PotionModel potion)
    {
        if (potion == null)
        {
            Hide();
            return;
        }

        int idx = 0;
        ParamLine line = GetLine(idx++);

        // The value goes through Helper.Signed before being shown.
        if (potion.Type == StaticData.PotionType.Exp)
        {
            line.Setup(Lang.Get("params_potion_exp") + ": " + Helper.Signed(potion.Value), "xp");
        }
        else if (potion.Type == StaticData.PotionType.Energy)
        {
            line.Setup(Lang.Get("params_potion_energy") + ": " + Helper.Signed(potion.Value), "xp");
        }

        // idx is 1 here, so everything after the first row is hidden.
        HideLines(idx);
    }

    /// <summary>
    /// Sum of equip's buff values for stat across both buff slots, each passed through
    /// Helper.RoundToInt first; a null item counts as 0. Slots of HP 10 and HP 5 give 15.
    /// </summary>
    private int GetBuffStatVal(EquipModel equip, StaticData.BuffStat stat)
    {
        if (equip == null)
        {
            return 0;
        }

        int res = 0;

        if (equip.BafStat1 == stat)
        {
            res += Helper.RoundToInt(equip.BuffValue1);
        }

        if (equip.BuffStat2 == stat)
        {
            res += Helper.RoundToInt(equip.BuffValue2);
        }

        return res;
    }

    /// <summary>
    /// Float version of GetBuffStatVal that keeps fractional values, such as attack-delay changes,
    /// unrounded.
    /// </summary>
    private float GetBuffStatValF(EquipModel equip, StaticData.BuffStat stat)
    {
        if (equip == null)
        {
            return 0;
        }

        float res = 0;

        if (equip.BafStat1 == stat)
        {
            res += equip.BuffValue1;
        }

        if (equip.BuffStat2 == stat)
        {
            res += equip.BuffValue2;
        }

        return res;
    }

    /// <summary>
    /// Builds the localized damage-type name; a Weapon damage type is replaced by the weapon's own
    /// type first, so weapon must be non-null in that case.
    /// </summary>
    private string GetDamageType(StaticData.DamageType dmgType, StaticData.WeaponModel weapon)
    {
        if (dmgType == StaticData.DamageType.Weapon)
        {
            dmgType = weapon.DamageType;
        }
        return Lang.Get("dmg_type_" + dmgType);
    }

    /// <summary>
    /// Compares a unit's base stats (current side) with its stats including equipped items (next
    /// side). Buffs from main hand, off hand and cloth are summed per stat; a null userUnit or
    /// empty slots add nothing, so both sides match.
    /// </summary>
    public void Setup(StaticData.UnitModel unit, UserData.UserUnit userUnit)
    {
        var mainHand = unit.DefaultMainHand > 0 ? DataStorage.Weapons[unit.DefaultMainHand] : null;
        var offHand = unit.DefaultOffHand > 0 ? DataStorage.Weapons[unit.DefaultOffHand] : null;
        
        EquipModel mainEquip = null;
        if (userUnit != null && userUnit.MainHand > 0)
        {
            mainEquip = DataStorage.Equip[userUnit.MainHand];
        }

        // The off-hand item is only looked up when the unit has a default off-hand weapon.
        EquipModel offEquip = null;
        if (offHand != null && userUnit != null && userUnit.OffHand > 0)
        {
            offEquip = DataStorage.Equip[userUnit.OffHand];
        }

        EquipModel cloth = null;
        if (userUnit != null && userUnit.Cloth > 0)
        {
            cloth = DataStorage.Equip[userUnit.Cloth];
        }

        int idx = 0;
        var line = GetLine(idx++);
        
        var intHp = GetBuffStatVal(mainEquip, StaticData.BuffStat.HP) + 
            GetBuffStatVal(offEquip, StaticData.BuffStat.HP) +
            GetBuffStatVal(cloth, StaticData.BuffStat.HP);

        line.Setup(Lang.Get("unit_params_health") + GetValue(unit.HP, unit.HP + intHp, false), "health");

        line = GetLine(idx++);
        
        var intArmor = GetBuffStatVal(mainEquip, StaticData.BuffStat.Armor) + 
            GetBuffStatVal(offEquip, StaticData.BuffStat.Armor) +
            GetBuffStatVal(cloth, StaticData.BuffStat.Armor);

        // Cloth adds its upgrade to armour on top of its buffs.
        if (cloth != null)
        {
            intArmor += cloth.Upgrade;
        }

        line.Setup(Lang.Get("unit_params_armor") + GetValue(unit.Armor, unit.Armor + intArmor, false), "armor");

        var coef = DataStorage.GetConstant("UnitsDamageCoef", 1);
        if (mainHand != null)
        {
            // The delay includes every item's AttackSpeed buff and is used on both sides, so base
            // and equipped DPS share it: a 0.8 to 1.2 range averages 1.0, and a -0.2 buff makes it
            // 0.8.
            var avgSpeed = 0.5f * (mainHand.BurstDelayMin + mainHand.BurstDelayMax);

            avgSpeed += GetBuffStatValF(mainEquip, StaticData.BuffStat.AttackSpeed) + 
                GetBuffStatValF(offEquip, StaticData.BuffStat.AttackSpeed) +
                GetBuffStatValF(cloth, StaticData.BuffStat.AttackSpeed);
            
            line = GetLine(idx++);
            
            // Damage bonus is the Damage buffs of all three items plus the main-hand item's
            // upgrade. Weapon damage 20, bonus 5, coefficient 1 and delay 1.0 show 20 with a
            // difference of 5.
            var intDamage = GetBuffStatVal(mainEquip, StaticData.BuffStat.Damage) + 
                GetBuffStatVal(offEquip, StaticData.BuffStat.Damage) +
                GetBuffStatVal(cloth, StaticData.BuffStat.Damage);
            if (mainEquip != null)
            {
                intDamage += mainEquip.Upgrade;
            }

            var str = Lang.Get("unit_params_dps") + GetValue(Helper.RoundToInt(mainHand.Damage * coef / avgSpeed), Helper.RoundToInt((mainHand.Damage + intDamage) * coef / avgSpeed), false);
            line.Setup(str, "dps");

            if (mainHand.AoEDamage > 0)
            {
                line = GetLine(idx++);

                // The area row adds the Damage buffs but not the item upgrade.
                var intDamage2 = GetBuffStatVal(mainEquip, StaticData.BuffStat.Damage) + 
                    GetBuffStatVal(offEquip, StaticData.BuffStat.Damage) +
                    GetBuffStatVal(cloth, StaticData.BuffStat.Damage);

                line.Setup(Lang.Get("params_damage_aoe") + GetValue(Helper.RoundToInt(mainHand.AoEDamage * coef / avgSpeed), Helper.RoundToInt((mainHand.AoEDamage + intDamage2) * coef / avgSpeed), false), "damage_aoe");
            }
        }

        // Off-hand rows repeat the main-hand calculation with the off-hand weapon and item, under
        // the "_off" icon keys.
        if (offHand != null)
        {
            var avgSpeed = 0.5f * (offHand.BurstDelayMin + offHand.BurstDelayMax);

            avgSpeed += GetBuffStatValF(mainEquip, StaticData.BuffStat.AttackSpeed) +
                GetBuffStatValF(offEquip, StaticData.BuffStat.AttackSpeed) +
                GetBuffStatValF(cloth, StaticData.BuffStat.AttackSpeed);
            
            line = GetLine(idx++);
            
            var intDamage = GetBuffStatVal(mainEquip, StaticData.BuffStat.Damage) + 
                GetBuffStatVal(offEquip, StaticData.BuffStat.Damage) +
                GetBuffStatVal(cloth, StaticData.BuffStat.Damage);
            if (offEquip != null)
            {
                intDamage += offEquip.Upgrade;
            }

            var str = Lang.Get("unit_params_dps") + GetValue(Helper.RoundToInt(offHand.Damage * coef / avgSpeed), Helper.RoundToInt((offHand.Damage + intDamage) * coef / avgSpeed), false);
            line.Setup(str, "dps_off");

            if (offHand.AoEDamage > 0)
            {
                line = GetLine(idx++);

                var intDamage2 = GetBuffStatVal(mainEquip, StaticData.BuffStat.Damage) + 
                    GetBuffStatVal(offEquip, StaticData.BuffStat.Damage) +
                    GetBuffStatVal(cloth, StaticData.BuffStat.Damage);

                line.Setup(Lang.Get("params_damage_aoe") + GetValue(Helper.RoundToInt(offHand.AoEDamage * coef / avgSpeed), Helper.RoundToInt((offHand.AoEDamage + intDamage2) * coef / avgSpeed), false), "damage_aoe_off");
            }
        }

        HideLines(idx);
    }

    /// <summary>
    /// Compares a unit with its next form. Health and armour rows always appear; each weapon's DPS
    /// uses that weapon's own average delay.
    /// </summary>
    public void Setup(StaticData.UnitModel unit, StaticData.UnitModel nextUnit)
    {
        var mainHand = unit.DefaultMainHand > 0 ? DataStorage.Weapons[unit.DefaultMainHand] : null;
        var nextMainHand = nextUnit.DefaultMainHand > 0 ? DataStorage.Weapons[nextUnit.DefaultMainHand] : null;

        var offHand = unit.DefaultOffHand > 0 ? DataStorage.Weapons[unit.DefaultOffHand] : null;
        var nextOffHand = nextUnit.DefaultOffHand > 0 ? DataStorage.Weapons[nextUnit.DefaultOffHand] : null;
        int idx = 0;
        var line = GetLine(idx++);

        line.Setup(Lang.Get("unit_params_health") + GetValue(unit.HP, nextUnit.HP, false), "health");

        line = GetLine(idx++);

        line.Setup(Lang.Get("unit_params_armor") + GetValue(unit.Armor, nextUnit.Armor, false), "armor");

        var coef = DataStorage.GetConstant("UnitsDamageCoef", 1);

        // Main-hand rows need a main-hand weapon on both units.
        if (mainHand != null && nextMainHand != null)
        {
            var avgSpeed = 0.5f * (mainHand.BurstDelayMin + mainHand.BurstDelayMax);

            var avgNextSpeed = 0.5f * (nextMainHand.BurstDelayMin + nextMainHand.BurstDelayMax);
            
            line = GetLine(idx++);

            var str = Lang.Get("unit_params_dps") + GetValue(Helper.RoundToInt(mainHand.Damage * coef / avgSpeed), Helper.RoundToInt(nextMainHand.Damage * coef / avgNextSpeed), false);
            line.Setup(str, "dps");

            if (mainHand.AoEDamage > 0)
            {
                line = GetLine(idx++);

                line.Setup(Lang.Get("params_damage_aoe") + GetValue(Helper.RoundToInt(mainHand.AoEDamage * coef / avgSpeed), Helper.RoundToInt(nextMainHand.AoEDamage * coef / avgNextSpeed), false), "damage_aoe");
            }
        }
                
        // Off-hand rows appear when either unit has an off-hand weapon; a missing one counts as 0
        // damage over a delay of 1, so gaining or losing a weapon shows as a difference from or to
        // 0.
        if (offHand != null || nextOffHand != null)
        {
            var avgSpeed = offHand != null ? 0.5f * (offHand.BurstDelayMin + offHand.BurstDelayMax) : 1.0f;
            var avgNextSpeed = nextOffHand != null ? 0.5f * (nextOffHand.BurstDelayMin + nextOffHand.BurstDelayMax) : 1.0f;
            
            line = GetLine(idx++);

            var str = Lang.Get("unit_params_dps") + GetValue(Helper.RoundToInt((offHand != null ? offHand.Damage * coef : 0.0f) / avgSpeed), Helper.RoundToInt((nextOffHand != null ? nextOffHand.Damage * coef : 0.0f) / avgNextSpeed), false);
            line.Setup(str, "dps_off");

            // && binds tighter than ||, so this reads as either unit having off-hand area damage.
            if (offHand != null && offHand.AoEDamage > 0 || nextOffHand != null && nextOffHand.AoEDamage > 0)
            {
                line = GetLine(idx++);

                line.Setup(Lang.Get("params_damage_aoe") + GetValue(Helper.RoundToInt((offHand != null ? offHand.AoEDamage * coef : 0.0f) / avgSpeed), Helper.RoundToInt((nextOffHand != null ? nextOffHand.AoEDamage * coef : 0.0f) / avgNextSpeed), false), "damage_aoe_off");
            }
        }

        HideLines(idx);
    }

    /// <summary>
    /// Value-only rows with no labels or differences: withCommas false and equal values make
    /// GetValue return just the number. incHp adds the health row first; armour always follows.
    /// </summary>
    public void SetupShortUnit(StaticData.UnitModel unit, bool incHp)
    {
        var mainHand = unit.DefaultMainHand > 0 ? DataStorage.Weapons[unit.DefaultMainHand] : null;
        var offHand = unit.DefaultOffHand > 0 ? DataStorage.Weapons[unit.DefaultOffHand] : null;

        int idx = 0;
        var line = GetLine(idx++);

        if (incHp)
        {
            line.Setup(GetValue(unit.HP, unit.HP, false, false), "health");
            line = GetLine(idx++);
        }

        line.Setup(GetValue(unit.Armor, unit.Armor, false, false), "armor");

        var coef = DataStorage.GetConstant("UnitsDamageCoef", 1);
        if (mainHand != null)
        {
            var avgSpeed = 0.5f * (mainHand.BurstDelayMin + mainHand.BurstDelayMax);

            line = GetLine(idx++);
            line.Setup(GetValue(Helper.RoundToInt(mainHand.Damage * coef / avgSpeed), Helper.RoundToInt(mainHand.Damage * coef / avgSpeed), false, false), "dps");

            if (mainHand.AoEDamage > 0)
            {
                line = GetLine(idx++);
                line.Setup(GetValue(Helper.RoundToInt(mainHand.AoEDamage * coef / avgSpeed), Helper.RoundToInt(mainHand.AoEDamage * coef / avgSpeed), false, false), "damage_aoe");
            }
        }

        if (offHand != null)
        {
            var avgSpeed = 0.5f * (offHand.BurstDelayMin + offHand.BurstDelayMax);
            
            line = GetLine(idx++);
            line.Setup(GetValue(Helper.RoundToInt(offHand.Damage * coef / avgSpeed), Helper.RoundToInt(offHand.Damage * coef / avgSpeed), false, false), "dps_off");

            if (offHand.AoEDamage > 0)
            {
                line = GetLine(idx++);
                line.Setup(GetValue(Helper.RoundToInt(offHand.AoEDamage * coef / avgSpeed), Helper.RoundToInt(offHand.AoEDamage * coef / avgSpeed), false, false), "damage_aoe_off");
            }
        }

        HideLines(idx);
    }

    /// <summary>
    /// Pets show no parameters; the model is not read.
    /// </summary>
    public void Setup(PetModel pet)
    {
        Hide();
    }

    /// <summary>
    /// Shows a crit chance and a crit multiplier as percents: chance 0.25 gives 25% and factor 1.5
    /// gives 150%.
    /// </summary>
    public void SetupCrit(float chance, float factor)
    {
        int idx = 0;
        var line = GetLine(idx++);

        var perc = Helper.RoundToInt(chance * 100);
        line.Setup(Lang.Get("params_chance") + ": " + perc + "%", "chance");

        line = GetLine(idx++);

        line.Setup(Lang.Get("params_crit_factor") + ": " + Helper.RoundToInt(factor * 100) + "%", "crit");
        
        // idx is 2 here, so only rows after the two crit rows are hidden.
        HideLines(idx);
    }
}
