/*
 * Lists the player's units so a potion, chosen by _showParam, can be given to one of them. On the
 * first show after a hide, the units are sorted and the pooled items are resized and filled. Later
 * shows only refresh the items in place. A click either opens the upgrade screen, when the item
 * shows its improve state, or drinks the current flask's potion onto the unit.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

internal class VooDooUnits : GuiScreen
{
    private readonly List<VoodooUnitItem> _pool = new List<VoodooUnitItem>();
    /// <summary>
    /// Set after a sort and cleared on hide; repeated shows without a hide refresh the pooled items
    /// in their existing order.
    /// </summary>
    private bool _skipSorting;
    private Text _caption;
    private Text _flaskBonus;
    private FlaskItem _curFlask;
    private VoodooUnitItem _sample;

    protected override void OnStart()
    {
        base.OnStart();
        _caption = GetChild<Text>("txt_flask");
        _flaskBonus = GetChild<Text>("txt_val_expa");
        _curFlask = GetChild<FlaskItem>("flask");
        _sample = GetChild<VoodooUnitItem>("crew");
    }

    public override void OnHide()
    {
        base.OnHide();
        MessagesController.Hide();
        _skipSorting = false;
    }

    public override void OnShow()
    {
        base.OnShow();
        // _showParam is used as the key into DataStorage.Potions.
        PotionModel potionModel = DataStorage.Potions[_showParam];
        _curFlask.Setup(potionModel);
        _caption.text = Lang.Get(potionModel.Title);
        _flaskBonus.text = potionModel.Value + " xp";
        if (!_skipSorting)
        {
            List<UserData.UserUnit> list = DataStorage.UserUnits.ToList();
            // Heroes have their level multiplied by 10000 and the result is y minus x, so the
            // order is descending. For example, a level 3 hero (30000) comes before a level 40
            // non-hero (40).
            list.Sort((x, y) =>
            {
                var yLvl = y.Model.Level;
                if (y.Model.UnitType == StaticData.UnitType.Hero)
                    yLvl *= 10000;
                var xLvl = x.Model.Level;
                if (x.Model.UnitType == StaticData.UnitType.Hero)
                    xLvl *= 10000;
                return yLvl - xLvl;
            });
            // OnCreateUnitItem is handed to the pool resize and attaches the click handler to each
            // item it is called for.
            Helper.ResizePool(_pool, _sample, list.Count, OnCreateUnitItem);
            int num = 0;
            foreach (UserData.UserUnit userUnit in list)
            {
                _pool[num].Setup(userUnit);
                num++;
            }

            _skipSorting = true;
            return;
        }

        // Reuses each item's own stored unit, so data changes show up but the order stays as first
        // sorted.
        foreach (var poolItem in _pool)
        {
            poolItem.Setup(poolItem.UserUnit);
        }
    }

    private void OnCreateUnitItem(VoodooUnitItem item)
    {
        item.SetOnClick<VoodooUnitItem>(OnUnitClick);
    }

    private void OnUnitClick(VoodooUnitItem item)
    {
        StaticData.UnitModel model = item.UserUnit.Model;
        // The next model is the one with the same Avatar and exactly one level higher; null means
        // no further level exists.
        StaticData.UnitModel nextModel = DataStorage.Units.Values.FirstOrDefault(x => x.Avatar == model.Avatar && x.Level == model.Level + 1);
        if (item.IsImproveVis())
        {
            // Upgrading needs a next level, and when that level carries a NeedVooDoo restriction,
            // the VooDoo building level must be at least its value. The unit's Idx is passed as
            // the screen argument.
            if (nextModel != null &&
                (nextModel.RestrictionType != StaticData.RestrictionType.NeedVooDoo ||
                nextModel.RestrictionValue <= UserData.UserBuilding.VooDoo.Level))
            {
                _manager.SwitchScreen("voodoo_up  " + item.UserUnit.Idx);
            }
            else
                MessagesController.ShowMessage(Lang.Get("upgrade_unit_need_voodoo"), 3f);
        }
        else
        {
            // A potion is drunk only when the flask has a non-empty Equip list.
            if (_curFlask.Equip != null && _curFlask.Equip.Count > 0)
            {
                // Drinking is skipped for a unit at a multiple-of-ten level with full experience
                // and no next model. For example, level 20 with Exp at or above ExpLevel and no
                // level 21 model.
                if (model.Level%10 == 0 && item.UserUnit.Exp >= model.ExpLevel && nextModel == null)
                    return;
                new CmdDrinkPotion(item.UserUnit, _curFlask.Potion).DoIt();
                // After drinking, the item, its experience effect and the flask are refreshed,
                // then the hero level and armory supports are recomputed.
                item.Setup(item.UserUnit);
                item.ShowUpExp();
                _curFlask.Setup(_curFlask.Potion);
                UserData.UserUnit.GetMaxHeroLevel(true);
                CmdBuildingUpgrade.AddNewUserSupports(UserData.UserBuilding.Armory.Level);
            }
        }
    }
}
