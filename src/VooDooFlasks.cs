/*
 * Screen that lists units ready for a VooDoo upgrade and experience potion flasks. OnStart caches
 * the item templates and the potion list, and OnShow rebuilds both lists each time the screen
 * opens. Clicks either open a popup chosen by the flask's state or switch to the unit upgrade
 * screen. The buy button checks free inventory slots and the Real balance before sending
 * CmdBuyExpPotions and rebuilding the screen through OnShow.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

class VooDooFlasks : GuiScreen
{
    IconItem _sampleUnit;
    readonly List<IconItem> _units = new List<IconItem>();
    /// <summary>
    /// Maps each shown unit icon to its user unit for OnUnitClick; it is cleared and refilled on
    /// every OnShow.
    /// </summary>
    readonly Dictionary<IconItem, UserData.UserUnit> _item2unit = new Dictionary<IconItem, UserData.UserUnit>();

    FlaskItem _sampleFlask;
    readonly List<FlaskItem> _flasks = new List<FlaskItem>();
    List<PotionModel> _pots;
    /// <summary>
    /// Flask whose popup is open; OnShow reopens it after rebuilding, while unit clicks and using a
    /// potion clear it.
    /// </summary>
    FlaskItem _curFlask;
    
    protected override void OnStart()
    {
        base.OnStart();
        _sampleUnit = GetChild<IconItem>("unit");
        _sampleFlask = GetChild<FlaskItem>("flask");
        _pots = Potions.Get(StaticData.PotionType.Exp, true);
    }

    public override void OnShow()
    {
        base.OnShow();

        var units = DataStorage.UserUnits.ToList();
        // Sorts in descending order, with hero levels multiplied by 10000, so a level 1 hero
        // (10000) comes before any non-hero below level 10000.
        units.Sort(
            (x, y) =>
                {
                    var xLvl = y.Model.Level;
                    if (y.Model.UnitType == StaticData.UnitType.Hero) xLvl *= 10000;
                    var yLvl = x.Model.Level;
                    if (x.Model.UnitType == StaticData.UnitType.Hero) yLvl *= 10000;
                    return xLvl - yLvl;
                });
        
        Helper.ResizePool(_units, _sampleUnit, units.Count, OnCreateUnitItem);
        Helper.ResizePool(_units, _sampleUnit, 0, OnCreateUnitItem);
        _item2unit.Clear();

        _sampleUnit.Visible = true;
        int index = 0;
        foreach (var unit in units)
        {
            var currentModel = unit.Model;
            var nextLevelModel = DataStorage.Units.Values.FirstOrDefault(x => x.Avatar == currentModel.Avatar && x.Level == currentModel.Level + 1);

            // A unit is listed only when its level is a multiple of 10, its exp has reached
            // ExpLevel, and a next-level model with the same Avatar exists.
            var isMax = currentModel.Level%10 == 0 && unit.Exp >= currentModel.ExpLevel && nextLevelModel != null;
            if (!isMax)
                continue;

            _units[index].Visible = true;
            _units[index].Setup(unit.Model);
            _item2unit[_units[index]] = unit;
            _units[index].name = "crew_unit_up";
            index++;
        }
        _sampleUnit.Visible = false;

        // Drops potions from earlier acts that the user holds none of; _pots is changed in place,
        // so these stay out for later shows on this instance.
        _pots.RemoveAll( x => x.Act < DataStorage.UserProgress.Act &&  ( UserData.UserEquip.FindPotion(x.ID) == null ||  UserData.UserEquip.FindPotion(x.ID).Count == 0 ) );

        Helper.ResizePool(_flasks, _sampleFlask, _pots.Count, OnCreateFlaskItem);
        for (int i = 0; i < _pots.Count; i++)
        {
            _flasks[i].Setup(_pots[i]);
        }

        HideNodes();
        if (_curFlask != null)
            OnFlaskClick(_curFlask);
        
        // Starts the VooDooHouse extra tutorial when HaveDopTutors is false and that tutorial is
        // not yet complete.
        if (!Tutorial.Instance.HaveDopTutors && !Tutorial.IsDopTutorComplete(DopTutors.VooDooHouse))
            Tutorial.Instance.RunDopTutor(DopTutors.VooDooHouse);
    }
    
    void HideNodes()
    {
        GetNode("btn_hide_popup").SetActive(false);
        GetNode("popup_all").SetActive(false);
        GetNode("popup_buy_info").SetActive(false);
        GetNode("popup_info_use").SetActive(false);
        GetNode("popup_info").SetActive(false);
    }
    
    void OnCreateUnitItem(IconItem item)
    {
        item.SetOnClick<IconItem>(OnUnitClick);
    }

    void OnCreateFlaskItem(FlaskItem item)
    {
        item.SetOnClick<FlaskItem>(OnFlaskClick);
    }

    void OnFlaskClick(FlaskItem item)
    {
        _curFlask = item;

        var node = GetNode("popup_all"); 

        // Popup choice: no equip and locked gives popup_info; equip and locked, or a potion from
        // an earlier act, gives popup_info_use; otherwise no equip gives popup_buy_info, and owned
        // potions keep popup_all.
        var isLocked = item.IsLocked; 

        var hasEquip = item.Equip != null && item.Equip.Count > 0;
        
        if (!hasEquip && isLocked)
        {
             node = GetNode("popup_info");
        }
        else if ( (hasEquip && isLocked) || item.Potion.Act < DataStorage.UserProgress.Act)
        {
            node = GetNode("popup_info_use");
        }
        else if (!hasEquip )
        {
            node = GetNode("popup_buy_info");
            
        }
        

        GetNode("btn_hide_popup").SetActive(true);

        node.SetActive(true);
        node.transform.position = item.transform.position;
        var pos = Camera.main.WorldToScreenPoint(item.transform.position);
        // Mirrors the popup horizontally when the flask is in the right half of the screen and
        // vertically when it is in the upper half; giving body the same scale cancels the flip for
        // it when it is a direct child, since (-1)*(-1) = 1.
        var x = pos.x < Screen.width*0.5f ? 1 : -1;
        var y = pos.y < Screen.height*0.5f ? -1 : 1;
        node.transform.localScale = new Vector3(x, y, 1);
        Helper.GetChild<Image>(node, "body").transform.localScale = new Vector3(x, y, 1); 

        var pot = item.Potion;
        if (pot != null)
        {
            Helper.GetChild<Text>(node, "txt_val_expa").text = pot.Value + " xp";
            // Earlier-act potions show only the title; otherwise the caption shows buys so far
            // against ShopLimit, or 0/3 when the user has no such potion.
            if (item.Potion.Act < DataStorage.UserProgress.Act)
            {
                Helper.GetChild<Text>(node, "txt_caption").text = Lang.Get(pot.Title);
            }
            else if(item.UserPotion != null )
            {
                Helper.GetChild<Text>(node, "txt_caption").text = Lang.Get(pot.Title) + " " + item.UserPotion.BuyCount + "/" + pot.ShopLimit;
            }
            else{
            Helper.GetChild<Text>(node, "txt_caption").text = Lang.Get(pot.Title) + " 0/3";
            }
            if (!isLocked && item.Potion.Act >= DataStorage.UserProgress.Act)
            {
                Helper.GetChild<Text>(node, "txt_buy_real").text = pot.Price.ToString();
            }
        }
    }

    public override void OnHide()
    {
        base.OnHide();
        MessagesController.Hide();
    }
    
    void OnUnitClick(IconItem item)
    {
        _curFlask = null;
        var unit = _item2unit[item];
        var model = unit.Model;
        var nextUnitLvlData = DataStorage.Units.Values.FirstOrDefault(x => x.Avatar == model.Avatar && x.Level == model.Level + 1);

        // The upgrade screen opens when a next level exists and it either needs no VooDoo or needs
        // a level the VooDoo building has reached, e.g. restriction 3 with VooDoo level 3.
        if ((nextUnitLvlData != null &&
            (nextUnitLvlData.RestrictionType != StaticData.RestrictionType.NeedVooDoo
            || nextUnitLvlData.RestrictionValue <= UserData.UserBuilding.VooDoo.Level)))
        {
            _manager.SwitchScreen("voodoo_up  " + unit.Idx);
        }
        else
        {
            MessagesController.ShowMessage(Lang.Get("upgrade_unit_need_voodoo"), 3);
        }
    }
    
    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_hide_popup")
        {
            HideNodes();
        }
        else if (btn.name == "btn_info")
        {
            _manager.SwitchScreen("popup_info Potion " + _curFlask.Potion.ID);
        }
        else if (btn.name == "btn_buy")
        {
            var potion = _curFlask.Potion;

            var freeSpace = DataStorage.UserRes.Inventory - DataStorage.CountUnequipedItems();
            int pricePotionCount = 1;
            int currentSlotStackSize = 0;

            var equip = UserData.UserEquip.FindPotion(potion.ID);
            if (equip != null)
                currentSlotStackSize = equip.Count;

            // Counts stacks by ceiling division before and after adding one potion; with StackSize
            // 5, holding 5 takes 1 slot and 6 take 2, so one free slot is needed, while holding 3
            // needs none.
            var prev = currentSlotStackSize/potion.StackSize + (currentSlotStackSize%potion.StackSize == 0 ? 0 : 1);
            currentSlotStackSize += pricePotionCount;
            var now = currentSlotStackSize/potion.StackSize + (currentSlotStackSize%potion.StackSize == 0 ? 0 : 1);
            
            var cost = potion.Price*pricePotionCount;
            // Missing slots open the inventory resize screen before the Real price is checked.
            if (freeSpace < now - prev)
            {
                _manager.SwitchScreen("inventory_resize");
            }
            else if (cost > DataStorage.UserRes.Real)
            {
                MessagesController.ShowNotEnoughtForPrice(0, 0, 0, cost);
            }
            else
            {
                new CmdBuyExpPotions(potion, pricePotionCount).DoIt();
                HideNodes();
                OnShow();
            }
    }
        else if (btn.name == "btn_use")
        {
            // Opens unit selection for the held potion's ID and closes the popup.
            _manager.SwitchScreen("voodoo_units  " + _curFlask.Equip.Potion.ID);
            HideNodes();
            _curFlask = null;
        }
        else
        {
            base.OnBtnClick(btn);
        }
    }
}
