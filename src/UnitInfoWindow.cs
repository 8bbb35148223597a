/*
 * Shows details for one unit: a catalog UnitModel looked up by the show parameter, or an enemy
 * UserUnit when the tag is "enemy". OnShow switches the scene to flat white ambient light, turns
 * the first directional light to zero intensity after saving its colour and intensity, and on the
 * adventures scene saves the camera spline time. The general branch of OnBtnClick restores all of
 * these before passing the click to the base class. Refresh fills the texts, equipment slots,
 * stats block and the equipment, active and passive ability lists. The 3D unit picture is
 * requested once, in the first Update after showing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StaticData;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Camera = UnityEngine.Camera;

class UnitInfoWindow : WindowWithPassiveAbilities
{
    /// <summary>
    /// This stays null in catalog view; only the enemy path sets it.
    /// </summary>
    private UserData.UserUnit _userUnit;
    private UnitModel _unit;
    private Text _desc;
    private Text _name;
    private VarParams _unitParams;
    private EquipItem _mainHand;
    private EquipItem _offHand;
    private EquipItem _armor;
    private Text _level;
    private Button _unitType;

    /// <summary>
    /// Three active ability slots, indexed by each ability's BattleSlot.
    /// </summary>
    private readonly AbilityItem[] _heroAbil = new AbilityItem[3];
    private GameObject _equipAbilSample;
    private readonly List<AbilityItem> _equipAbilItems = new List<AbilityItem>();
    /// <summary>
    /// The spline time, light colour and light intensity are saved in OnShow and restored when the
    /// window is left.
    /// </summary>
    private float _lastSplineTime;
    private Color _lightColor;
    private float _lightIntencity;

    public GameObject Equip;
    public GameObject Abilities;
    private ButtonAnims _share;
	private Image _bkgAct;
	private string _nameFormat;
    /// <summary>
    /// OnShow sets this flag and Update clears it after one use.
    /// </summary>
    private bool _waitUnitPic;

    protected override void OnStart()
    {
        base.OnStart();
        _desc = GetChild<Text>("txt_desc");
        _name = GetChild<Text>("txt_unit_name");
        // The label's design-time text is kept as a format string: {0} takes the unit title and
        // {1} the localized type title.
        _nameFormat = _name.text;
        _level = GetChild<Text>("txt_level");
        _unitParams = GetChild<VarParams>("params");
        _mainHand = GetChild<EquipItem>("btn_eq_item0");
        _offHand = GetChild<EquipItem>("btn_eq_item1");
        _armor = GetChild<EquipItem>("btn_eq_item2");
        _unitType = GetChild<Button>("btn_ability_crew");
        for (int i = 0; i < 3; i++)
        {
            var abilityItem = GetChild<AbilityItem>("btn_ability" + i);
            abilityItem.OnInfo += OnInfo;
            _heroAbil[i] = abilityItem;
        }

        // The template stays hidden; AddEquipAbilItem clones it on demand.
        _equipAbilSample = GetChild<AbilityItem>("btn_ability").gameObject;
        _equipAbilSample.SetActive(false);
        GetChild<RawImage>("big_pic").texture = ScreenManager.Instance.Unit2Texture.GetTexture();
        _share = GetChild<ButtonAnims>("btn_share");
		_bkgAct = GetChild<Image>("bkg_act");
    }

    public override void OnShow()
    {
        base.OnShow();
        ScreenManager.Instance.Unit2Texture.gameObject.SetActive(true);
        _waitUnitPic = true;

        // The scene name is compared case-insensitively. The camera time is saved here so it can
        // be restored when the window closes.
        if (SceneManager.GetActiveScene().name.ToLowerInvariant() == "adventures")
        {
            _lastSplineTime = Camera.main.GetComponent<CameraIsland>().GetSplineTime();
            GetComponent<DayTimeSettings>().Apply(0.0f, true);
        }
        RenderSettings.ambientIntensity = 1;
        RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
        RenderSettings.ambientLight = Color.white;
        // Only the first directional light is changed. If there is none, the saved values keep
        // what they held before.
        var ls = Light.GetLights(LightType.Directional, 0);
        if (ls.Length > 0)
        {
            _lightColor = ls[0].color;
            _lightIntencity = ls[0].intensity;
            ls[0].color = Color.white;
            ls[0].intensity = 0;
        }
        
        if (_showTag == "enemy")
        {
            // In enemy mode the show parameter is matched against the unit Idx; otherwise it is
            // used as a key into the Units table.
            _userUnit = DataStorage.EnemyUnits.FirstOrDefault(x => x.Idx == _showParam);
            if (_userUnit != null) _unit = _userUnit.Model;
        }
        else
        {
            _userUnit = null;
            _unit = DataStorage.Units[_showParam];
        }

        _share.gameObject.SetActive(!DataLoader.WebGl);
        Refresh();
    }

    public override void OnHide()
    {
        base.OnHide();
        MessagesController.Hide();
    }

    private void Refresh()
    {
        _unitParams.gameObject.SetActive(true);
        // The stats block is switched on even when there is no unit to show.
        if (_unit == null) return;

		// The background depends on faction: act3 for Egyptian, act2 for Robot, act1 for any
		// other.
		if (_unit.Fraction == Fraction.Egyptian)
			_bkgAct.sprite = ResourcesStorage.GetSprite("GUI/Bkg/bkg_act3");
		else if(_unit.Fraction == Fraction.Robot)
			_bkgAct.sprite = ResourcesStorage.GetSprite("GUI/Bkg/bkg_act2");
		else
			_bkgAct.sprite = ResourcesStorage.GetSprite("GUI/Bkg/bkg_act1");

        // Equipment slots are only set up when there is a unit instance, and an id of 0 means an
        // empty slot. Non-heroes get empty off-hand and armor setups, and those two slots are
        // hidden.
        if (_userUnit != null)
        {
            _mainHand.Setup(_unit, _userUnit.MainHand > 0 ? DataStorage.Equip[_userUnit.MainHand] : null, null, StaticData.EquipType.MainHand);
            if (_unit.UnitType == UnitType.Hero)
            {
                _offHand.Setup(_unit, null, _userUnit.Pet > 0 ? DataStorage.Pets[_userUnit.Pet] : null, StaticData.EquipType.Pet);
                _armor.Setup(_unit, _userUnit.Cloth > 0 ? DataStorage.Equip[_userUnit.Cloth] : null, null, StaticData.EquipType.Armor);
            }
            else
            {
                _offHand.Setup(_unit, null, null, StaticData.EquipType.Pet);
                _armor.Setup(_unit, null, null, StaticData.EquipType.Armor);
            }
            _offHand.Visible = _unit.UnitType == UnitType.Hero;
            _armor.Visible = _unit.UnitType == UnitType.Hero;
        }

        _desc.text = Lang.Get(_unit.Description);
        _name.text = string.Format(_nameFormat, Lang.Get(_unit.Title), Lang.Get("Title_" + _unit.UnitType));
        _unitParams.Setup(_unit, _userUnit);
        // ShowEquipAbilities reads the slot models set above, so it must run after them. In
        // catalog view every equipment ability item is hidden.
        ShowEquipAbilities(_userUnit != null);
        ShowPassiveAbilities(_unit, _userUnit);
        Equip.SetActive(_userUnit != null);
        // For heroes, this value is overwritten below depending on whether any active ability was
        // found.
        Abilities.SetActive(_unit.UnitType == UnitType.Hero);

        _unitType.gameObject.SetActive(_unit.UnitType != UnitType.Hero);
        _level.text = _unit.Level.ToString();
        if (_unit.UnitType == UnitType.Hero)
        {
            // All three slots are hidden first. Each active ability then reveals the slot at its
            // BattleSlot, so slots with no ability stay hidden.
            foreach (var abilityItem in _heroAbil)
                abilityItem.Visible = false;
            var abilities = 0;
            if (_userUnit == null)
            {
                // Catalog heroes take abilities from the static per-unit table; enemy heroes take
                // them from the per-instance list keyed by Idx.
                var data = DataStorage.UnitAbilities.FindAll(x => x.Unit == _unit.ID);
                foreach (var unitAblititiesModel in data)
                {
                    var model = DataStorage.Abilities[unitAblititiesModel.Ability];
                    if (model.AbilityType != AbilityType.Active)
                        continue;
                    
                    _heroAbil[model.BattleSlot].Visible = true;
                    _heroAbil[model.BattleSlot].Setup(model);
                    abilities++;
                }
            }
            else
            {
                var data = _showTag == "enemy" ? DataStorage.EnemyAbilities.FindAll(x => x.UnitIdx == _userUnit.Idx)
                    : DataStorage.HeroAbilities.FindAll(x => x.UnitIdx == _userUnit.Idx);
                foreach (var unitAblititiesModel in data)
                {
                    var model = DataStorage.Abilities[unitAblititiesModel.Ability];
                    if (model.AbilityType != AbilityType.Active)
                        continue;
                    _heroAbil[model.BattleSlot].Visible = true;
                    _heroAbil[model.BattleSlot].Setup(model);
                    abilities++;
                }
            }
            Abilities.SetActive(abilities > 0);
        }
        else
            _unitType.image.sprite = ResourcesStorage.GetSprite("GUI/Shields/" + _unit.UnitType + "1");
    }

    /// <summary>
    /// The template is active only while it is cloned, then hidden again; each clone is wired to
    /// OnEquipAbilInfo once and kept in the pool.
    /// </summary>
    private void AddEquipAbilItem()
    {
        _equipAbilSample.SetActive(true);
        var item = Helper.Clone<AbilityItem>(_equipAbilSample, null);
        item.OnInfo += OnEquipAbilInfo;
        _equipAbilSample.SetActive(false);
        _equipAbilItems.Add(item);
    }

    private void OnEquipAbilInfo(AbilityItem abilityItem)
    {
        PopupInfo.AbilityOwner = _unit;
        _manager.SwitchScreen("popup_info Ability " + abilityItem.Model.ID);
    }

    /// <summary>
    /// Slots are filled in a fixed order (main hand, off hand, armor), counting only items with
    /// AbilityId &gt; 0. Items are cloned on demand and leftovers are hidden. Example: if only the
    /// armor has an ability, it goes into item 0.
    /// </summary>
    private void ShowEquipAbilities(bool val)
    {
        int shownItems = 0;
        if (val)
        {
            if (_mainHand.Model != null && _mainHand.Model.AbilityId > 0)
            {
                if (shownItems >= _equipAbilItems.Count) AddEquipAbilItem();
                _equipAbilItems[shownItems].gameObject.SetActive(true);
                _equipAbilItems[shownItems++].Setup(DataStorage.Abilities[_mainHand.Model.AbilityId]);
            }

            if (_offHand.Model != null && _offHand.Model.AbilityId > 0)
            {
                if (shownItems >= _equipAbilItems.Count) AddEquipAbilItem();
                _equipAbilItems[shownItems].gameObject.SetActive(true);
                _equipAbilItems[shownItems++].Setup(DataStorage.Abilities[_offHand.Model.AbilityId]);
            }

            if (_armor.Model != null && _armor.Model.AbilityId > 0)
            {
                if (shownItems >= _equipAbilItems.Count) AddEquipAbilItem();
                _equipAbilItems[shownItems].gameObject.SetActive(true);
                _equipAbilItems[shownItems++].Setup(DataStorage.Abilities[_armor.Model.AbilityId]);
            }
        }

        for (; shownItems < _equipAbilItems.Count; shownItems++)
            _equipAbilItems[shownItems].gameObject.SetActive(false);
    }

    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_ability_crew")
        {
            OnUnitTypeClick();
        }
        else if (btn.name.StartsWith("btn_eq_item"))
        {
            // The index taken from the button name selects the slot: 0 opens main-hand equipment
            // info, 1 opens pet info, 2 opens armor info, and an empty slot does nothing.
            int idx = Helper.Parse(btn.name);
            if (idx == 0)
            {
                if (_mainHand.Model != null)
                    _manager.SwitchScreen("popup_info Equip " + _mainHand.Model.ID);
            }
            if (idx == 1)
            {
                if (_offHand.Pet != null)
                    _manager.SwitchScreen("popup_info Pet " + _offHand.Pet.ID);
            }
            if (idx == 2)
            {
                if (_armor.Model != null)
                    _manager.SwitchScreen("popup_info Equip " + _armor.Model.ID);
            }
        }

        else if (btn.name == "btn_hide_inventory")
        {
        }
        else if (btn.name == "btn_share")
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                Helper.ShareScreen("Rise of Pirates");
                Helper.AnaliticsEvent("other", "sharigUnitInfo");
            }
        }
        else
        {
            // Any other button counts as leaving the window. It restores the saved light and, on
            // adventures, the spline time with Trilight ambient. The 3D unit is hidden unless the
            // button is btn_ability_up.
            var ls = Light.GetLights(LightType.Directional, 0);
            if (ls.Length > 0)
            {
                ls[0].color = _lightColor;
                ls[0].intensity = _lightIntencity;
            }
            if (SceneManager.GetActiveScene().name.ToLowerInvariant() == "adventures")
            {
                Camera.main.GetComponent<CameraIsland>().SetSplineTime(_lastSplineTime);
                RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Trilight;
            }

            if (btn.name != "btn_ability_up")
                _manager.Unit2Texture.HideUnit();
            base.OnBtnClick(btn);
        }
    }

    public void OnUnitTypeClick()
    {
        _manager.SwitchScreen("popup_info UnitType " + (int) _unit.UnitType);
    }
    
    protected override void OnInfo(AbilityItem item)
    {
        PopupInfo.AbilityOwner = _unit;
        // An item without a model opens the popup with ability id -1.
        if (item.Model != null) _manager.SwitchScreen("popup_info Ability " + item.Model.ID);
        else _manager.SwitchScreen("popup_info Ability -1");
    }

    private void Update()
    {
        // The picture is shown one frame after OnShow, once per showing, using the unit fields set
        // there.
        if (_waitUnitPic)
        {
            _waitUnitPic = false;
            _manager.Unit2Texture.ShowUnit(_unit, _userUnit, false);
        }
    }
}
