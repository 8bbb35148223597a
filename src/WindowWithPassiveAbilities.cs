/*
 * Base class for screens that list a unit's passive abilities. ShowPassiveAbilities fills a pool
 * of AbilityItem clones made from the "btn_passive" template. It uses the static per-unit table
 * when there is no unit instance or the unit is not a hero, and the per-instance list otherwise.
 * It then appends a crit item and hides unused items. Clicks on items go to the virtual OnInfo,
 * which subclasses override.
 */
using System.Collections.Generic;
using StaticData;
using UnityEngine;

class WindowWithPassiveAbilities : GuiScreen
{
    /// <summary>
    /// The pool is reused across calls, and each clone's handler is attached once, when it is
    /// created.
    /// </summary>
    protected readonly List<AbilityItem> PassiveAbilities = new List<AbilityItem>();
    private AbilityItem _passiveSample;

    protected override void OnStart()
    {
        base.OnStart();
        _passiveSample = GetChild<AbilityItem>("btn_passive");
    }

    /// <summary>
    /// Показывает пассивные умения отряда
    /// </summary>
    /// <param name="unit">Модель</param>
    /// <param name="userUnit">Данные юзера об этом отряде</param>
    protected void ShowPassiveAbilities(UnitModel unit, UserData.UserUnit userUnit)
    {
        int showed = 0;
        _passiveSample.gameObject.SetActive(true);
        
        // Active abilities are filtered out here only for heroes, so a non-hero's active abilities
        // are listed as well.
        if (userUnit == null || unit.UnitType != UnitType.Hero)
        {
            var data = DataStorage.UnitAbilities.FindAll(x => x.Unit == unit.ID);
            foreach (var unitAblititiesModel in data)
            {
                var model = DataStorage.Abilities[unitAblititiesModel.Ability];
                if (model.AbilityType == AbilityType.Active && unit.UnitType == UnitType.Hero)
                    continue;
                if (showed >= PassiveAbilities.Count)
                {
                    var item = Helper.Clone<AbilityItem>(_passiveSample.gameObject, null);
                    item.OnInfo += OnInfo;
                    PassiveAbilities.Add(item);
                }
                PassiveAbilities[showed++].Setup(model);
            }
        }
        else
        {
            // The "enemy" tag selects the enemy ability list; any other tag selects the player's
            // hero list.
            var data = _showTag == "enemy" ? DataStorage.EnemyAbilities.FindAll(x => x.UnitIdx == userUnit.Idx)
                : DataStorage.HeroAbilities.FindAll(x => x.UnitIdx == userUnit.Idx);
            foreach (var unitAblititiesModel in data)
            {

                var model = DataStorage.Abilities[unitAblititiesModel.Ability];
                if (model.AbilityType == AbilityType.Active)
                    continue;
                if (showed >= PassiveAbilities.Count)
                {
                    var item = Helper.Clone<AbilityItem>(_passiveSample.gameObject, null);
                    item.OnInfo += OnInfo;
                    PassiveAbilities.Add(item);
                }
                PassiveAbilities[showed++].Setup(model);
            }
        }

        // When crit chance is above zero, a crit item is added after all the abilities.
        if (unit.CritChance > 0.0f)
        {
            if (showed >= PassiveAbilities.Count)
            {
                var item = Helper.Clone<AbilityItem>(_passiveSample.gameObject, null);
                item.OnInfo += OnInfo;
                PassiveAbilities.Add(item);
            }
			PassiveAbilities[showed++].SetupCrit();
        }

        // The template is active only while cloning. Pool items beyond the number shown are
        // hidden.
        _passiveSample.gameObject.SetActive(false);
        while (showed < PassiveAbilities.Count)
            PassiveAbilities[showed++].gameObject.SetActive(false);
    }


    protected virtual void OnInfo(AbilityItem item)
    {
    }
}
