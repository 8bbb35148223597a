/*
 * Rebuilds the tavern shop list each time the window is shown. OnShow sorts every unit by
 * RestrictionValue, filters them, and fills a pool of ShopCell clones made from the template
 * child, reusing pooled cells by index. It then pads the list with empty cells and hides any
 * surplus. Cell clicks come back through the cells' delegates to OnBuy, which checks the inn
 * level, camp capacity and gold before running CmdBuyUnits, or to OnInfo, which switches to the
 * unit info screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StaticData;
using UnityEngine.UI;

class TavernWindow : GuiScreen
{
    /// <summary>
    /// Index i holds the i-th visible cell across showings. Handlers are attached only when a cell
    /// is cloned, so reusing a cell never subscribes twice.
    /// </summary>
    private readonly List<ShopCell> _shopCells = new List<ShopCell>();
    private ShopCell _sampleItem;

    protected override void OnStart()
    {
        base.OnStart();
        _sampleItem = GetComponentInChildren<ShopCell>();
    }

    public override void OnShow()
    {
        base.OnShow();
        // The template is active only while this method runs, so it can be cloned, and is hidden
        // again at the end.
        _sampleItem.gameObject.SetActive(true);
        var data = DataStorage.Units.Values.ToList();
        // The subtraction comparator sorts ascending, so units that unlock at lower building
        // levels come first.
        data.Sort((x, y) => x.RestrictionValue - y.RestrictionValue);
        int shown = 0;
        foreach (UnitModel data1 in data)
        {
            // Units with neither price are skipped, the "units" tag keeps only InnSoldiers, and
            // units tied to an adventure need that adventure's first star.
            if(data1.PriceGold == 0 && data1.PriceCrystals == 0) continue;
            if (_showTag == "units" && data1.ShopType != ShopType.InnSoldiers) continue;
            if (data1.AdventureId > 0) if (!UserData.UserAdventure.Have(data1.AdventureId, AdvStars.First)) continue;
            ShopCell cell;
            if (shown >= _shopCells.Count)
            {
                cell = Helper.Clone(_sampleItem.gameObject).GetComponent<ShopCell>();                
                cell.OnInfo += OnInfo;
                cell.OnBuy += OnBuy;
                _shopCells.Add(cell);
            }
            else
            {
                cell = _shopCells[shown];
            }
            cell.gameObject.SetActive(true);
            cell.SetUnit(data1);
            shown++;
        }

        // Count is max(10, shown rounded up to even). With 7 units, 7 + 1 = 8, so 10 is used and 3
        // empty cells are added; with 13 units, 14 gives 1 empty cell; with 12, none are added.
        for (int count = Math.Max(10, shown + shown % 2), i = shown; i < count; i++)
        {
            ShopCell cell;
            if (shown >= _shopCells.Count)
            {
                // Placeholder cells also get the buy handler, since a later showing may reuse them
                // for units; a null unit hides their buy buttons meanwhile.
                cell = Helper.Clone(_sampleItem.gameObject).GetComponent<ShopCell>();
                cell.OnInfo += OnInfo;
                cell.OnBuy += OnBuy;
                _shopCells.Add(cell);
            }
            else
            {
                cell = _shopCells[shown];
            }
            cell.gameObject.SetActive(true);
            cell.SetUnit(null);
            shown++;
        }

        // Cells not needed this time stay in the pool but are hidden.
        for (int i = shown; i < _shopCells.Count; i++)
            _shopCells[i].gameObject.SetActive(false);

        _sampleItem.gameObject.SetActive(false);
    }

    private void OnBuy(UnitModel unit)
    {
        var tavernLevel = DataStorage.GetBuildingLevelOfType(BuildingType.Inn);
        // Only the Inn level is checked, and only for units whose RestrictionType is NeedInn.
        if (unit.RestrictionType == RestrictionType.NeedInn && tavernLevel < unit.RestrictionValue)
        {
            MessagesController.ShowMessage(string.Format(Lang.Get("inn_restriction_message"), unit.RestrictionValue),3f);
            return;
        }

        if (unit.UnitType != UnitType.Hero)
        {
            var model = UserData.UserBuilding.Camp;
            // Capacity is compared with the user's units minus heroes, so heroes take no camp
            // space. When the camp is full, the first time runs the recruit tutorial instead of
            // the overflow message.
            if (model.CapacityUnits <= DataStorage.UserUnits.Count - HelperDataStorage.GetHeroesCount())
            {
                if(!Tutorial.IsDopTutorComplete(DopTutors.RecruitPirate))
                {
                    Tutorial.Instance.RunDopTutor(DopTutors.RecruitPirate);
                }
                else
                {
                    MessagesController.ShowMessage(Lang.Get("inn_overflow_message"), 3f);
                }
                return;
            }
        }


        // Only the gold price is compared with the user's resources before the purchase command
        // runs.
        if (unit.PriceGold > DataStorage.UserRes.Gold)
        {
            MessagesController.ShowNotEnoughtForPrice(0, 0, unit.PriceGold, 0);
            return;
        }

        new CmdBuyUnits(unit.ID, false).DoIt();
        MessagesController.ShowMessage(string.Format(Lang.Get("inn_buy_unit_complete"), Lang.Get(unit.Title)), 1f);
        GratsWindow.CheckGratsAndShow(SharingType.Unit, unit.ID);

        // The upgrade screen opens after a purchase only when the highest hero level is above 1.
        if (UserData.UserUnit.GetMaxHeroLevel(false) > 1)
        {
           _manager.SwitchScreen("unit_up_buy  " + unit.ID);
        }
    }
    
    private void OnInfo(UnitModel unitModel)
    {
        _manager.SwitchScreen("unit_info  " + unitModel.ID);
    }

    public override void OnBtnClick(Button btn)
    {
        MessagesController.Hide();
        base.OnBtnClick(btn);
    }

    private void Update()
    {
    }
}
