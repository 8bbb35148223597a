/*
 * Shows the player's non-hero units as a grid of cloned cells, pads the grid with empty cells, and
 * opens a unit's info screen when a cell reports info.
 */
using System;

using System.Linq;
using System.Collections.Generic;

using UnityEngine.UI;

using StaticData;

class UnitsWindow : GuiScreen
{
    /// <summary>
    /// Cells are cloned on demand and reused on later shows; cells beyond the current need are
    /// deactivated, not destroyed.
    /// </summary>
    readonly List<UnitItem> _cells = new List<UnitItem>();

    UnitItem _sampleItem;

    ScrollRect _scroller;

    protected override void OnStart()
    {
        base.OnStart();

        _sampleItem = GetChild<UnitItem>("item");
        _scroller = GetChild<ScrollRect>("scroller");
    }

    /// <summary>
    /// New cells start empty and send their info event to OnInfo.
    /// </summary>
    void CreateCellItem()
    {
        var item = Helper.Clone(_sampleItem.gameObject).GetComponent<UnitItem>();
        item.OnInfo += OnInfo;

        _cells.Add(item);

        item.SetUnit(null, null);
    }

    public override void OnShow()
    {
        base.OnShow();

        _scroller.horizontalNormalizedPosition = 0.0f;

        // Sorts the shared UserUnits list in place: level descending, then Avatar descending, then
        // Idx ascending.
        DataStorage.UserUnits.Sort((x, y) =>
        {
            var m0 = x.Model;
            var m1 = y.Model;

            if (m1.Level == m0.Level)
            {
                return m1.Avatar == m0.Avatar ?
                    x.Idx - y.Idx : m1.Avatar - m0.Avatar;
            }

            return m1.Level - m0.Level;
        });

        _sampleItem.gameObject.SetActive(true);

        var idx = 0;

        foreach (var unit in DataStorage.UserUnits)
        {
            var model = unit.Model;

            if (model.UnitType == UnitType.Hero) continue;

            if (idx >= _cells.Count) CreateCellItem();

            var ri = _cells[idx];
            ri.gameObject.SetActive(true);
            ++idx;
            
            ri.SetUnit(unit, model);
        }

        // Pads to at least 8 cells and to an even count: 3 units give max(8, 4) = 8 cells, 11
        // units give 12.
        var amount = Math.Max(8, idx + (idx % 2));
        for (var i = idx; i < amount; ++i)
        {
            if (idx >= _cells.Count) CreateCellItem();

            var ri = _cells[idx];
            ri.gameObject.SetActive(true);
            ++idx;

            ri.SetUnit(null, null);
        }

        _sampleItem.gameObject.SetActive(false);

        // Cells left over from a longer earlier list are hidden.
        while (idx < _cells.Count)
        {
            var ri = _cells[idx++];

            ri.gameObject.SetActive(false);            
        }
    }
    
    void OnInfo(UserData.UserUnit unit)
    {
        // A null unit, as set on padding cells, opens nothing.
        if (unit != null)
        {
            _manager.SwitchScreen("unit_info_user  " + unit.Idx);
        }
    }
}
