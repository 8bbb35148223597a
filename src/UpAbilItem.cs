/*
 * One row of a hero's ability list. It shows the ability's name and icon, its parameters next to
 * the following level, the level text and an upgrade button. Setup stores the ability model and
 * the hero, then Refresh redraws everything from them. An upgrade click swaps _model for the next
 * level of the same Avatar, runs CmdUnitUpAbils for the hero, redraws and raises OnChange. Levels
 * of one ability share an Avatar and differ only in Level.
 */
using System;
using System.Linq;
using StaticData;
using UnityEngine;
using UnityEngine.UI;

internal class UpAbilItem : ExtMonoBeh
{
    private AbilityModel _model;
    private UserData.UserUnit _hero;
    private Button _btnUp;
    private Button _btnDisUp;
    private Text _name;
    private Text _price;
    private Text _disPrice;
    private Text _level;
    private Text _maxLevel;
    private Image _icon;
    private VarParams _params;
    private Image _glowActive;
    private Image _glowPassive;

    public Action OnChange;
    public Action<AbilityModel> OnInfo;

    private void Awake()
    {
        _btnUp = Helper.GetChild<Button>(gameObject, "btn_up");
        _btnUp.onClick.AddListener(OnUpClick);
        _btnDisUp = GetChild<Button>("btn_up_disable");
        _name = Helper.GetChild<Text>(gameObject, "txt_name");
        _price = Helper.GetChild<Text>(_btnUp.gameObject, "txt_price");
        _disPrice = Helper.GetChild<Text>(_btnDisUp.gameObject, "txt_price");
        _level = Helper.GetChild<Text>(gameObject, "txt_level");
        _maxLevel = Helper.GetChild<Text>(gameObject, "txt_leve_max");
        _icon = Helper.GetChild<Image>(gameObject, "icon_abil");
        _params = Helper.GetChild<VarParams>(gameObject, "params");
        _glowActive = GetChild<Image>("glow_active");
        _glowPassive = GetChild<Image>("glow_passive");
    }

    private void OnUpClick()
    {
        if(_hero != null)
        {
            // The next level is taken before the command runs, so Refresh draws the upgraded
            // model.
            var next = DataStorage.Abilities.Values.FirstOrDefault(x => x.Avatar == _model.Avatar && x.Level == _model.Level + 1);
            _model = next;
            new CmdUnitUpAbils(_hero, Avatar).DoIt();
        }
        Refresh();
        if (OnChange != null)
            OnChange();
    }

    public int Avatar
    {
        get { return _model.Avatar; }
    }

    /// <summary>
    /// Integer division makes levels 1 and 2 cost 1, and levels 3 and 4 cost 2.
    /// </summary>
    public int Price
    {
        get { return (_model.Level-1)/2 + 1; }
    }

    public void Setup(AbilityModel abil, UserData.UserUnit hero)
    {
        _model = abil;
        _hero = hero;
        Refresh();
    }

    /// <summary>
    /// Refresh reads _hero.Talents, so Setup needs a hero.
    /// </summary>
    public void Refresh()
    {
        _name.text = Lang.Get(_model.Title);
        _icon.sprite = ResourcesStorage.GetSprite("GUI/Abilities/" + _model.Icon);
        // The cost of the next upgrade is 1 + Level/2 in integer division. Level 1 costs 1, and
        // levels 2 and 3 cost 2.
        var nextPrice = 1 + _model.Level / 2;
        // The active button's price is blank when the hero's Talents cannot cover it. The disabled
        // button always shows the price.
        _price.text = nextPrice <= _hero.Talents ? nextPrice.ToString() : string.Empty;
        _disPrice.text = nextPrice.ToString();
        // maxLevel ends as the highest Level among all abilities with this Avatar.
        var maxLevel = _model.Level;
        var all = DataStorage.Abilities.Values.Where(x => x.Avatar == _model.Avatar);
        foreach(var abil in all)
        {
            if (abil.Level > maxLevel)
                maxLevel = abil.Level;
        }
        // The next level is passed for comparison. At the top level there is none, so it is null.
        _params.SetupAbilityShort(_model, DataStorage.Abilities.Values.FirstOrDefault(x => x.Avatar == _model.Avatar && x.Level == _model.Level + 1));
        _level.text = string.Format(Lang.Get("ability_level"), _model.Level);
        _maxLevel.text = string.Format(Lang.Get("ability_level_max"), _model.Level);

        _level.gameObject.SetActive(_model.Level != maxLevel);
        _maxLevel.gameObject.SetActive(_model.Level == maxLevel);
        // Upgrading needs enough talents and a higher level to exist. Otherwise the disabled
        // button takes its place.
        _btnUp.gameObject.SetActive(nextPrice <= _hero.Talents && maxLevel > _model.Level);
        _btnDisUp.gameObject.SetActive(!_btnUp.gameObject.activeSelf);
        _glowActive.gameObject.SetActive(_model.AbilityType == AbilityType.Active);
        _glowPassive.gameObject.SetActive(_model.AbilityType != AbilityType.Active);
    }

    public void OnInfoClick()
    {
        if (OnInfo != null)
            OnInfo(_model);
    }
}
