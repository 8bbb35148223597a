/*
 * Shows a hero's abilities that have more than one level, plus a button to reset the hero's
 * talents for a price. OnShow finds the hero by the show parameter, shows its talent points, sets
 * the reset price and button state, then fills a pool of UpAbilItem rows cloned from a sample.
 * Each row calls OnChangeAbility to refresh all rows and the reset state, or OnInfo to open an
 * ability popup. OnInfo sets _skipOnShow so the next OnShow updates only the points text. Any
 * button click clears that flag again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StaticData;
using UnityEngine;
using UnityEngine.UI;
using UserData;

internal class UpgradeAbils : GuiScreen
{
    /// <summary>
    /// Pooled rows in display order. Rows are added only when needed and later hidden, never
    /// removed.
    /// </summary>
    private readonly List<UpAbilItem> _items = new List<UpAbilItem>();
    private UserUnit _hero;
    private GameObject _sample;
    private Text _points;
    private Text _resetPrice;
    private ButtonAnims _resetBtn;
    private ButtonAnims _disResetBtn;
    private bool _skipOnShow;

    protected override void OnStart()
    {
        base.OnStart();

        _sample = GetChild<UpAbilItem>("item").gameObject;
        _points = GetChild<Text>("txt_points");

        _resetBtn = GetChild<ButtonAnims>("btn_reset");
        _resetPrice = _resetBtn.gameObject.GetChild<Text>("txt_real");
        _disResetBtn = GetChild<ButtonAnims>("btn_reset_disable");
    }

    public override void OnShow()
    {
        base.OnShow();

        _hero = DataStorage.UserUnits.Find(x => x.Idx == _showParam);

        var model = _hero.Model;
        _points.text = _hero.Talents.ToString();

        if (_skipOnShow)
        {
            return;
        }
            
            // Reset rule. At level 4, if Talents - BoughtTalents is 15 or more, reset is disabled
            // and the price reads 0. Otherwise the price is 3 times the TalentsResetPricePerLevel
            // constant.
            if (_hero.Talents - _hero.BoughtTalents >= (model.Level - 1) * 5)
            {
                _resetPrice.text = "0";
                _resetBtn.gameObject.SetActive(false);
                _disResetBtn.gameObject.SetActive(true);
            }
            else
            {
                _resetPrice.text = (DataStorage.GetConstant("TalentsResetPricePerLevel", 1) * (model.Level - 1)).ToString();
                _resetBtn.gameObject.SetActive(true);
                _disResetBtn.gameObject.SetActive(false);
            }

        


        _sample.SetActive(true);
        var idx = 0;

        var abilities = DataStorage.HeroAbilities.FindAll(x => x.UnitIdx == _hero.Idx);
        // Sorts ascending by the ability's Avatar value, so abilities sharing an avatar sit next
        // to each other.
        abilities.Sort((x, y) => DataStorage.Abilities[x.Ability].Avatar - DataStorage.Abilities[y.Ability].Avatar);

        foreach (var heroAbl in abilities)
        {
            var aModel = DataStorage.Abilities[heroAbl.Ability];

            // Counts every ability with this avatar, not only this hero's. Avatars with a single
            // entry get no row.
            var level = DataStorage.Abilities.Values.Count(x => x.Avatar == aModel.Avatar);

            if (level < 2)
            {
                continue;
            }

            // A clone's events are subscribed once, when it is created, so reused rows are not
            // subscribed again.
            if (idx >= _items.Count)
            {
                var btn = Helper.Clone<UpAbilItem>(_sample.gameObject, null);
                btn.OnChange += OnChangeAbility;
                btn.OnInfo   += OnInfo;
                _items.Add(btn);
            }

            _items[idx].gameObject.SetActive(true);
            _items[idx++].Setup(aModel, _hero);
        }


        _sample.SetActive(false);
        // Hides rows left over from an earlier show that had more abilities.
        while (idx < _items.Count)
        {
            _items[idx++].gameObject.SetActive(false);
        }
    }

    private void OnChangeAbility()
    {
        foreach (var item in _items)
        {
            item.Refresh();
        }

        _points.text = _hero.Talents.ToString();

        var model = _hero.Model;

        // Same rule and price as in OnShow, kept in step after a row changes talents.
        if (_hero.Talents - _hero.BoughtTalents >= (model.Level - 1) * 5)
        {
            _resetPrice.text = "0";
            _resetBtn.gameObject.SetActive(false);
            _disResetBtn.gameObject.SetActive(true);
        }
        else
        {
            _resetPrice.text = (DataStorage.GetConstant("TalentsResetPricePerLevel", 1) * (model.Level - 1)).ToString();
            _resetBtn.gameObject.SetActive(true);
            _disResetBtn.gameObject.SetActive(false);
        }
    }

    public override void OnBtnClick(Button btn)
    {
        _skipOnShow = false;

        if (btn.name == "btn_reset")
        {
            // The price is parsed back from the displayed text, so it is the value set by the last
            // OnShow or OnChangeAbility. A price of 0 does nothing.
            var price = Helper.Parse(_resetPrice.text);
            if (price > DataStorage.UserRes.Real)
            {
                MessagesController.ShowNotEnoughtForPrice(0, 0, 0, price);
            }
            else
            {
                if (price > 0)
                {
                    MessagesController.ShowConfirm(Lang.Get("CONFIRM_RESET_HERO"), ConfirmUpSkull, null, true, string.Empty);
                }
            }
        }
        else
        {
            base.OnBtnClick(btn);
        }
    }

    public void ConfirmUpSkull()
    {
        new CmdUnitResetAbils(_hero).DoIt();
        // _skipOnShow was cleared by the click, so this rebuilds the rows and the reset state
        // after the reset.
        OnShow();
    }

    private void OnInfo(AbilityModel model)
    {
        _skipOnShow = true;
        _manager.SwitchScreen("popup_info Ability " + model.ID, null, null);
    }
}
