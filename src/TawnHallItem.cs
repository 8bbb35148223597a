/*
 * One building tile in the town hall list. The Building field picks which user building it reads.
 * Setup, called by the window on each show, fills the icon, level, upgrade and lock markers and an
 * optional status text. Update keeps the in-progress marker and countdown current, but returns
 * early until Setup has stored a building.
 */
using System.Linq;
using StaticData;
using UnityEngine;
using UnityEngine.UI;
using UserData;

internal class TawnHallItem : MonoBehaviour
{
    public BuildingType Building;
    private Image _icon;
    private Image _canUpgrade;
    private Image _process;
    private Image _needTawnhall;
    private Image _panel;
    private Text _level;
    private Text _time;
    private Image _logovoShadow;
    private Text _logovo;

    private UserBuilding _building;
    private BuildingModel _model;

    private void Awake()
    {
        if (_icon != null)
            return;
        _icon = gameObject.GetChild<Image>("icon");
        _canUpgrade = gameObject.GetChild<Image>("ico_can_build");
        _process = gameObject.GetChild<Image>("ico_process");
        _needTawnhall = gameObject.GetChild<Image>("ico_town_hall");
        _panel = gameObject.GetChild<Image>("panel");
        _level = gameObject.GetChild<Text>("txt_level");
        _time = gameObject.GetChild<Text>("txt_time");
        _logovoShadow = gameObject.GetChild<Image>("shadow_logovo");
        _logovo = gameObject.GetChild<Text>("txt_logovo");
    }

    public void Setup(Material grayscale)
    {
        _building = UserBuilding.Building(Building);
        _model = _building.Model;
        BuildingModel nextModel = _building.NextModel;
        // Without a current model the tile is left as it was; Update still runs because _building
        // is already set.
        if (_model == null)
            return;

        _icon.sprite = ResourcesStorage.GetSprite("GUI/Buildings/" + _model.Type + "0");
        _panel.gameObject.SetActive(_model.Level > 0);
        _level.text = _model.Level.ToString();
        // Since && binds tighter than ||, this is true while upgrading. Otherwise it needs a next
        // model, enough wood, stone and gold or enough real currency, and fewer busy buildings
        // than workers. With 2 workers and 2 timers running it is false.
        bool canUpgrade = IsUpgrading ||
                          (nextModel != null && (DataStorage.UserRes.HaveResources(nextModel.WoodCost, nextModel.StoneCost, nextModel.GoldCost) || nextModel.RealCost <= DataStorage.UserRes.Real))
                          && DataStorage.UserBuildings.Count(x => x.Timer > 0) < DataStorage.UserRes.Workers;
        // Locked when the next level needs a higher main building level than the current one.
        _needTawnhall.enabled = nextModel != null && nextModel.TawnHallLevel > UserBuilding.Main.Level;

        // Grayed out when a next level exists but can't start, or when the town hall locks it; a
        // maxed building keeps its normal look.
        _icon.material = (nextModel != null && !canUpgrade) || _needTawnhall.enabled ? grayscale : null;
        // The can-build marker is hidden while the town hall lock is shown, even if resources
        // allow it.
        _canUpgrade.enabled = canUpgrade && !_needTawnhall.enabled;

        if (_logovo != null)
        {
            if (nextModel == null)
                _logovo.text = Lang.Get("max_building_level");
            else if (_needTawnhall.enabled)
                _logovo.text = string.Format(Lang.Get("not_enought_tawnhall_level"), nextModel.TawnHallLevel);
            else if (!canUpgrade)
            {
                // The busy count is checked again to tell a lack of workers apart from a lack of
                // resources.
                if (DataStorage.UserBuildings.Count(x => x.Timer > 0) < DataStorage.UserRes.Workers)
                {
                    _logovo.text = Lang.Get("not_enough_resources_buildings");
                }
                else
                {
                    _logovo.text = Lang.Get("not_enough_workers");
                }
            }
            else
                _logovo.text = string.Empty;

            // The shadow behind the status text shows only when some text is set.
            if (_logovoShadow != null)
                _logovoShadow.enabled = !string.IsNullOrEmpty(_logovo.text);
        }
    }

    private void Update()
    {
        if (_building == null)
            return;

        _model = _building.Model;

        // The marker needs a timer strictly in the future, while the text also updates at the
        // exact moment; after that the text keeps its last value.
        _process.gameObject.SetActive(_building.Timer > UnixTimeStamp.TimeStamp);
        if (_building.Timer >= UnixTimeStamp.TimeStamp)
            _time.text = UnixTimeStamp.GetReadableTimeSpan(_building.Timer);
    }


    /// <summary>
    /// TawnHallWindow reads this to choose between the speed-up and upgrade screens.
    /// </summary>
    public bool IsUpgrading
    {
        get { return _building.Timer > UnixTimeStamp.TimeStamp; }
    }
}
