using System.Collections.Generic;
using System.Linq;
using StaticData;
using UnityEngine.UI;

/// <summary>
/// Hero picker, opened as "choice_captain logovo" from the island menu or "choice_captain ship" from
/// the ship's captain slot: the owned heroes, which can be made captain of the first ship, then the
/// heroes for hire. Buying is done by the cards themselves.
/// </summary>
class ChoiceCapitan : GuiScreen
{
    private readonly List<CaptainItem> _items = new List<CaptainItem>();
    private CaptainItem _sampleItem;

    protected override void OnStart()
    {
        base.OnStart();
        _sampleItem = GetChild<CaptainItem>("item");
        _sampleItem.gameObject.SetActive(false);
    }

    public override void OnShow()
    {
        base.OnShow();
        Refresh();
    }

    private bool FromShip
    {
        get { return _showTag == "ship"; }
    }

    private void Refresh()
    {
        var owned = DataStorage.UserUnits.Where(x => x.Model.UnitType == UnitType.Hero).ToList();
        // For hire: the first level of each hero the player doesn't have, as ChoiseHero offers
        // them, with a price and, like the tavern, its adventure done if it names one.
        var forHire = DataStorage.Units.Values.Where(x => x.UnitType == UnitType.Hero && x.Level == 1
                && (x.PriceGold > 0 || x.PriceCrystals > 0)
                && owned.All(u => u.Model.Avatar != x.Avatar)
                && (x.AdventureId == 0 || UserData.UserAdventure.Have(x.AdventureId, AdvStars.First)))
            .OrderBy(x => x.Avatar).ToList();

        // The sample is active only while cloning, so the clones start active.
        _sampleItem.gameObject.SetActive(true);
        var count = owned.Count + forHire.Count;
        while (_items.Count < count)
        {
            var item = Helper.Clone<CaptainItem>(_sampleItem.gameObject, _sampleItem.transform.parent);
            item.OnInfo += OnInfo;
            item.OnShip += OnShip;
            item.OnCrew += OnCrew;
            item.OnLevelup += OnLevelup;
            _items.Add(item);
        }
        _sampleItem.gameObject.SetActive(false);

        var i = 0;
        foreach (var unit in owned)
        {
            _items[i].gameObject.SetActive(true);
            _items[i++].Setup(unit, !FromShip);
        }
        foreach (var model in forHire)
        {
            _items[i].gameObject.SetActive(true);
            _items[i++].Setup(model);
        }
        // Cards left over from a longer list are hidden, not destroyed.
        for (; i < _items.Count; i++)
            _items[i].gameObject.SetActive(false);
    }

    private void OnInfo(CaptainItem item)
    {
        if (item.UserUnit != null)
            _manager.SwitchScreen("unit_info_user  " + item.UserUnit.Idx);
        else
            _manager.SwitchScreen("unit_info  " + item.Unit.ID);
    }

    /// <summary>
    /// Makes the hero captain of the first ship; the old captain goes to the reserve.
    /// </summary>
    private void OnShip(UserData.UserUnit unit)
    {
        if (unit == null)
            return;
        new CmdShipCrew(unit, DataStorage.UserShips[0]).DoIt();
        if (FromShip)
            _manager.MoveScreenBack();
        else
            Refresh();
    }

    /// <summary>
    /// The captain's card leads to its ship's crew.
    /// </summary>
    private void OnCrew(UserData.UserUnit unit)
    {
        if (FromShip)
            _manager.MoveScreenBack();
        else
            _manager.SwitchScreen("map_ship");
    }

    private void OnLevelup(UserData.UserUnit unit)
    {
        _manager.SwitchScreen("ability_up  " + unit.Idx);
    }
}
