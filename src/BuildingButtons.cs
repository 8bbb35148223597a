using System.Collections.Generic;
using StaticData;
using UnityEngine.UI;

/// <summary>
/// The island's "buildings" panel: the buttons for the selected building (info, upgrade or
/// speed-up, and entering the building), shown while the camera is in building mode.
/// </summary>
class BuildingButtons : GuiScreen
{
    /// <summary>
    /// Model of the selected building; null when none is selected.
    /// </summary>
    public static BuildingModel SelBuildingModel;

    /// <summary>
    /// The screen each building opens when entered; other buildings have no enter button.
    /// </summary>
    private static readonly Dictionary<BuildingType, string> EnterScreens = new Dictionary<BuildingType, string>
    {
        { BuildingType.Inn, "tavern units" },
        { BuildingType.Tavern, "tavern" },
        { BuildingType.Camp, "units" },
        { BuildingType.Armory, "armory" },
        { BuildingType.VooDoo, "voodoo_flaks" }
    };

    private UserData.UserBuilding _building;
    private BuildingButton _info;
    private BuildingButton _upgrade;
    private BuildingButton _speedup;
    private BuildingButton _enter;

    protected override void OnStart()
    {
        base.OnStart();
        _info = GetChild<BuildingButton>("btn_info");
        _upgrade = GetChild<BuildingButton>("btn_upgrade");
        _speedup = GetChild<BuildingButton>("btn_speedup");
        _enter = GetChild<BuildingButton>("btn_enter");
    }

    public void SelectBuildings(UserData.UserBuilding building)
    {
        _building = building;
        SelBuildingModel = building != null ? building.Model : null;
        Refresh();
    }

    public override void OnShow()
    {
        base.OnShow();
        Refresh();
    }

    private void Update()
    {
        // Upgrades start, finish and are sped up while the panel is open, so the buttons follow.
        Refresh();
    }

    private void Refresh()
    {
        if (!_inited)
            return;

        if (_building != null)
            SelBuildingModel = _building.Model;

        var built = _building != null && _building.Model.Level > 0;
        var upgrading = _building != null && _building.Timer > 0;

        Show(_info, _building != null);
        // While an upgrade runs, speed-up takes the upgrade button's place.
        Show(_upgrade, _building != null && !upgrading);
        Show(_speedup, upgrading);
        Show(_enter, built && !upgrading && EnterScreens.ContainsKey(_building.Model.Type));
    }

    /// <summary>
    /// A panel may lack a button it never needs.
    /// </summary>
    private static void Show(BuildingButton button, bool state)
    {
        if (button != null)
            button.Show(state);
    }

    public override void OnBtnClick(Button btn)
    {
        if (_building == null)
        {
            base.OnBtnClick(btn);
            return;
        }

        // "info" and "upgrade" were set up for this building by IslandScreenManager.OnSelectBuilding.
        if (btn.name == "btn_info")
        {
            _manager.SwitchScreen("info");
        }
        else if (btn.name == "btn_upgrade")
        {
            _manager.SwitchScreen("upgrade");
        }
        else if (btn.name == "btn_speedup")
        {
            _manager.SwitchScreen("speed_up  " + (int)_building.Model.Type);
        }
        else if (btn.name == "btn_enter")
        {
            string screen;
            if (EnterScreens.TryGetValue(_building.Model.Type, out screen))
                _manager.SwitchScreen(screen);
        }
        else
        {
            base.OnBtnClick(btn);
        }
    }
}
