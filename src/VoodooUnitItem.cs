/*
 * Unit icon for the voodoo screen. It shows a hero or crew frame, the experience bar and value,
 * the level, and a marker when the unit is ready to level up. The IconItem base handles the shared
 * icon through Setup(model) and OnAwake. ShowUpExp replays the experience effect, or the level-up
 * effect when the marker is visible.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

internal class VoodooUnitItem : IconItem
{
    private UserData.UserUnit _userUnit;
    private Image _expBar;
    private Text _expVal;
    private Text _level;
    private Image _hero;
    private Image _crew;
    private Image _upExpa;
    private Image _upLevel;
    private Image _lvlUpReady;

    public UserData.UserUnit UserUnit
    {
        get { return _userUnit; }
    }

    protected override void OnAwake()
    {
        base.OnAwake();
        _expBar = GetChild<Image>("pb_expa");
        _expVal = GetChild<Text>("expa_level");
        _level = GetChild<Text>("txt_level");
        _crew = GetChild<Image>("frame_crew");
        _hero = GetChild<Image>("frame_hero");
        _upExpa = GetChild<Image>("pb_ExpaUp");
        _upLevel = GetChild<Image>("pb_LevelUp");
        _lvlUpReady = GetChild<Image>("UnitUp");
    }

    public void Setup(UserData.UserUnit unit)
    {
        _userUnit = unit;
        var model = _userUnit.Model;
        Setup(_userUnit.Model);
        _hero.gameObject.SetActive(model.UnitType == StaticData.UnitType.Hero);
        _crew.gameObject.SetActive(model.UnitType != StaticData.UnitType.Hero);
        _expVal.text = _userUnit.Exp + "/" + model.ExpLevel;
        // The cast keeps the fraction, so 150 of 300 experience fills the bar to 0.5.
        _expBar.fillAmount = (float)_userUnit.Exp/model.ExpLevel;
        _level.text = _userUnit.Model.Level.ToString();

        var nextLevel = DataStorage.Units.Values.FirstOrDefault(x => x.Avatar == model.Avatar && x.Level == model.Level + 1);
        // A unit is ready only at a level that is a multiple of 10, with full experience and a
        // next level of the same Avatar in Units. Level 20 with full experience qualifies, but
        // level 19 does not.
        var levelUpReady = model.Level%10 == 0 && _userUnit.Exp >= model.ExpLevel && nextLevel != null;
        _upLevel.gameObject.SetActive(false);
        _lvlUpReady.gameObject.SetActive(levelUpReady);
        _upExpa.gameObject.SetActive(false);
    }

    public bool IsImproveVis()
    {
        return _lvlUpReady.gameObject.activeSelf;
    }

    public void ShowUpExp()
    {
        if (!IsImproveVis())
        {
            // Turning the object off and back on restarts whatever it runs when enabled.
            _upExpa.gameObject.SetActive(false);
            _upExpa.gameObject.SetActive(true);
        }
        else
        {
            _upLevel.gameObject.SetActive(false);
            _upLevel.gameObject.SetActive(true);
        }
    }
}
