/*
 * Shows one user unit in detail: name, level and experience bar, stats, main hand, armor and pet
 * slots, passive, equipment and active abilities, plus a selectable crew list and an equipment
 * picker. OnShow works out which unit to show from the show tag and parameter, and for an equip or
 * pet link it opens the picker on the matching slot. ShowCrew and Refresh then fill the panels.
 * Using a picker entry runs CmdUnitEquip, closes the picker and refreshes. While the screen is
 * open, OnShow overrides scene lighting and saves the old values, which are restored with the
 * adventure camera position when a closing button is clicked.
 */
using System;
using System.Linq;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using System.Collections.Generic;

using UnityEngine.Rendering;

using StaticData;

class UserUnitInfoWnd : GuiScreen
{
    /// <summary>
    /// Pools are grown from a sample object by Helper.ResizePool and are filled from index 0 up to
    /// the count passed.
    /// </summary>
    protected readonly List<AbilityItem> _passivePool = new List<AbilityItem>();

    protected readonly List<AbilityItem> _equipedPool = new List<AbilityItem>();

    protected readonly List<CrewItem> _crewPool = new List<CrewItem>();

    /// <summary>
    /// Fixed buttons btn_ability0..2 for a hero's active abilities, indexed by each ability's
    /// BattleSlot.
    /// </summary>
    protected readonly AbilityItem[] _heroAbil = new AbilityItem[3];

    AbilityItem _passiveSample;
    AbilityItem _equipedSample;
    CrewItem _crewSample;
     
    Text _desc;
    Text _name;        
    VarParams _unitParams;

    EquipItem _mainHand;
    EquipItem _pet;
    EquipItem _armor;

    Text _points;
    Text _level;
    Image _expa;
    Text _expaVal;

    Button _btnAbilityUp;
    Button _delButton;
    Button _unitType;

    ButtonAnims _share;    
    Image _bkgAct;

    InfoEquipItem _curEquip;
    InfoEquipItem _sampleEquip;

    /// <summary>
    /// Slot shown in the equip picker; EquipType.None means the picker is closed, and OnShow checks
    /// this before resetting the panels.
    /// </summary>
    EquipType _slot;

    ScrollRect _equipScroller;
    ScrollRect _crewScroller;

    /// <summary>
    /// Adventure camera spline position saved in OnShow and restored when the screen closes.
    /// </summary>
    float _lastSplineTime;

    /// <summary>
    /// Set whenever the unit changes so that Update redraws the unit picture on the next frame.
    /// </summary>
    bool _waitUnitPic;

    /// <summary>
    /// First directional light's values, saved in OnShow before they are overwritten and restored
    /// on close.
    /// </summary>
    Color _lightColor;
    float _lightIntencity;

    protected readonly List<InfoEquipItem> _poolEquips = new List<InfoEquipItem>();
    
    protected override void OnStart()
    {
        base.OnStart();

        _passiveSample = GetChild<AbilityItem>("btn_passive");
        _equipedSample = GetChild<AbilityItem>("btn_eq_ability");
        _crewSample = GetChild<CrewItem>("crew_item");
        _desc = GetChild<Text>("txt_desc");
        _name = GetChild<Text>("txt_unit_name");
        _points = GetChild<Text>("txt_lv_up_points");
        _level = GetChild<Text>("txt_unit_level");
        _expa = GetChild<Image>("expa");
        _expaVal = GetChild<Text>("txt_expa_val");
        _unitParams = GetChild<VarParams>("unit_params");

        _btnAbilityUp = GetChild<Button>("btn_ability_up");
        
        _mainHand = GetChild<EquipItem>("btn_eq_item0");
        _mainHand.OnSelect += OnEquipClick;

        _armor = GetChild<EquipItem>("btn_eq_item1");
        _armor.OnSelect += OnEquipClick;

        _pet = GetChild<EquipItem>("btn_eq_item2");
        _pet.OnSelect += OnEquipClick;

        _unitType = GetChild<Button>("btn_ability_crew");
        _delButton = GetChild<Button>("btn_delete");

        _curEquip = GetChild<InfoEquipItem>("main_equip");
        _curEquip.OnUse += OnEquip;
        _sampleEquip = GetChild<InfoEquipItem>("item_equip");

        // Hero active ability buttons are looked up once here; Refresh resets their visibility
        // each time.
        for (byte i = 0; i < 3; ++i)
        {
            var item = GetChild<AbilityItem>("btn_ability" + i);
            item.OnInfo += OnAbilInfo;
            _heroAbil[i] = item;
        }

        _btnAbilityUp.gameObject.SetActive(false);

        GetChild<RawImage>("big_pic").texture = ScreenManager.Instance.Unit2Texture.GetTexture();

        _share = GetChild<ButtonAnims>("btn_share");
        _bkgAct = GetChild<Image>("bkg_act");

        _equipScroller = GetChild<ScrollRect>("scroller_items_equip");
        _crewScroller = GetChild<ScrollRect>("scroller_crew");
    }

    /// <summary>
    /// Opens the equip picker for the clicked slot. The top item shows what the unit wears now, or
    /// null for an empty slot, and the pool below lists inventory candidates that exclude the ID
    /// already worn.
    /// </summary>
    void OnEquipClick(EquipItem item)
    {
        _slot = item.Slot;

        _equipScroller.verticalNormalizedPosition = 1.0f;

        GetNode("equip").SetActive(true);
        GetNode("unit").SetActive(false);

        _curEquip.Setup(item.Model != null ? UserData.UserEquip.FindWear(item.Model.ID) : item.Pet != null ? UserData.UserEquip.FindPet(item.Pet.ID) : null, _unit, item.Slot);

        // Main hand candidates must also match the unit's MainHandType; armor is matched only by
        // slot type.
        if (item.Slot != EquipType.Pet)
        {
            var protect = item.Model != null ? item.Model.ID : 0;

            var equips = item.Slot == EquipType.MainHand
                // если ищем MainHand, то мы должны учитывать тип WeaponType
                ? DataStorage.Inventory.Where(x => x.Equip != null && x.Equip.Type == item.Slot && x.Equip.WeaponType == _unit.Model.MainHandType && x.Equip.ID != protect).ToList()
                : DataStorage.Inventory.Where(x => x.Equip != null && x.Equip.Type == item.Slot && x.Equip.ID != protect).ToList();

            // Entries with no unworn copy left are dropped.
            equips.RemoveAll(x => DataStorage.CountUnequipedWear(x.Equip.ID) <= 0);

            // Higher MinUnitLevel comes first, then higher Quality: items at levels 10 and 5 put
            // the 10 first, and two items at level 5 are ordered by Quality descending.
            equips.Sort((x0, x1) => x0.Equip.MinUnitLevel == x1.Equip.MinUnitLevel
                ? x1.Equip.Quality - x0.Equip.Quality
                : x1.Equip.MinUnitLevel - x0.Equip.MinUnitLevel);

            // Entries created by ResizePool get OnEquip wired through OnCreateInfoEquip.
            Helper.ResizePool(_poolEquips, _sampleEquip, equips.Count, OnCreateInfoEquip);

            for (int i = 0; i < equips.Count; ++i)
            {
                _poolEquips[i].Setup(equips[i], _unit, item.Slot);
            }
        }
        else
        {
            var protect = item.Pet != null ? item.Pet.ID : 0;

            // Pets are filtered only by excluding the worn one and are sorted by MinUnitLevel
            // descending.
            var equips = DataStorage.Inventory.Where(x => x.Pet != null && x.Pet.ID != protect).ToList();
            equips.Sort((x0, x1) => x1.Pet.MinUnitLevel - x0.Pet.MinUnitLevel);

            Helper.ResizePool(_poolEquips, _sampleEquip, equips.Count, OnCreateInfoEquip);

            for (int i = 0; i < equips.Count; ++i)
            {
                _poolEquips[i].Setup(equips[i], _unit, item.Slot);
            }
        }
    }

    void OnCreateInfoEquip(InfoEquipItem item)
    {
        item.OnUse += OnEquip;
    }

    /// <summary>
    /// A click on the top item unequips it; a click on a candidate equips that candidate.
    /// Unequipping a non-pet item needs inventory room, so when unequipped items already reach
    /// UserRes.Inventory, the inventory resize screen opens and nothing changes.
    /// </summary>
    void OnEquip(InfoEquipItem item)
    {
        if (_curEquip == item)
        {
            if (item.Equip.Slot != EquipType.Pet && DataStorage.CountUnequipedItems() >= DataStorage.UserRes.Inventory)
            {
                _manager.SwitchScreen("inventory_resize");
            }
            else
            {
                HideEquip();

                // A null item takes the slot off; Refresh and UpdateEquip then redraw the stats
                // and the unit model.
                new CmdUnitEquip(item.Owner, null, (int)item.Equip.Slot).DoIt();
                
                Refresh();

                _manager.Unit2Texture.UpdateEquip();
            }

        }
        else
        {
            // A candidate whose MinUnitLevel is above the unit's level is refused with a 3-second
            // message, and the picker stays open.
            if (item.Equip.Equip != null && item.Equip.Model != null && item.Equip.Model.MinUnitLevel > _unit.Model.Level)
            {
                MessagesController.ShowMessage(Lang.Get("not_enought_unit_level"), 3.0f);
                return;
            }

            if (item.Equip.Equip != null && item.Equip.Pet != null && item.Equip.Pet.MinUnitLevel > _unit.Model.Level)
            {
                MessagesController.ShowMessage(Lang.Get("not_enought_unit_level"), 3.0f);
                return;
            }

            // Equipping clears the item's new mark before the command runs.
            item.Equip.IsNew = false;

            HideEquip();

            new CmdUnitEquip(item.Owner, item.Equip.Equip, (int)item.Equip.Slot).DoIt();

            Refresh();

            _manager.Unit2Texture.UpdateEquip();
        }
    }

    /// <summary>
    /// While _showTag is "-", the incoming tag and parameter are dropped, so the unit Idx resolved
    /// from an equip or pet link in OnShow is not overwritten.
    /// </summary>
    public override void SetupShowingParams(string showTag, int param)
    {        
        if (_showTag != "-")
            base.SetupShowingParams(showTag, param);
    }

    UserData.UserUnit _unit;

    public override void OnShow()
    {
        base.OnShow();

        // An open picker (_slot not None) is left as it was when the screen shows again.
        if (_slot == EquipType.None)
        {
            GetNode("equip").SetActive(false);
            GetNode("unit").SetActive(true);
        }

        ScreenManager.Instance.Unit2Texture.gameObject.SetActive(true);
        
        // The picture is drawn in Update, after _unit has been resolved below.
        _waitUnitPic = true;

        // In the adventures scene the camera spline time is saved and DayTimeSettings are applied;
        // the spline time is put back on close.
        if (SceneManager.GetActiveScene().name.ToLowerInvariant() == "adventures")
        {
            _lastSplineTime = Camera.main.GetComponent<CameraIsland>().GetSplineTime();
            GetComponent<DayTimeSettings>().Apply();
        }

        // Ambient is set to flat white and the first directional light to white at intensity 0,
        // after its previous color and intensity are stored.
        RenderSettings.ambientIntensity = 1.0f;
        RenderSettings.ambientMode = AmbientMode.Flat;
        RenderSettings.ambientLight = Color.white;

        var dl = Light.GetLights(LightType.Directional, 0);
        if (dl.Length > 0)
        {
            _lightColor = dl[0].color;
            _lightIntencity = dl[0].intensity;

            dl[0].color = Color.white;
            dl[0].intensity = 0.0f;
        }

        EquipModel showEq = null;
        PetModel showPet = null;

        // An equip link carries an Equip ID in _showParam, which is then replaced by the Idx of
        // the unit to show it on: armor goes to the first ship's captain, a main hand item to the
        // first unit with a matching MainHandType, and other types go back a screen.
        if (_showTag == "equip")
        {
            // Marking the tag "-" handles the link once and makes SetupShowingParams ignore later
            // parameters.
            _showTag = "-";

            showEq = DataStorage.Equip[_showParam];

            if (showEq.Type == EquipType.Armor)
            {
                _showParam = DataStorage.UserShips[0].GetCaptain().Idx;
            }
            else if (showEq.Type == EquipType.MainHand)
            {
                var unitForEquip = DataStorage.UserUnits.FirstOrDefault(x => x.Model.MainHandType == showEq.WeaponType);
                if (unitForEquip != null)
                {
                    _showParam = unitForEquip.Idx;
                }
                else
                {
                    _manager.MoveScreenBack();
                }
            }
            else
            {
                _manager.MoveScreenBack();
            }
        }
        else if (_showTag == "pet")
        {
            // A pet link is shown on the first ship's captain.
            _showTag = "-";

            showPet = DataStorage.Pets[_showParam];

            _showParam = DataStorage.UserShips[0].GetCaptain().Idx;
        }

        // _unit is looked up while null or after an equip or pet link, so otherwise a unit chosen
        // earlier stays selected on later shows.
        if (_unit == null || showEq != null || showPet != null)
            _unit = DataStorage.UserUnits.FirstOrDefault(x => x.Idx == _showParam) ?? _unit;

        // With no unit resolved, no panel is filled.
        if (_unit == null) return;           

        ShowCrew();
        Refresh();
        
        // After Refresh, the picker opens on the slot of the linked item.
        if (showEq != null)
        {
            if (showEq.Type == EquipType.Armor)
            {
                OnEquipClick(_armor);
            }
            else
            {
                OnEquipClick(_mainHand);
            }
        }

        if (showPet != null)
        {
            OnEquipClick(_pet);
        }
    }
       
    /// <summary>
    /// Counts the abilities first so the pool can be resized, then fills the pool in the same
    /// order; both passes must skip the same entries or the fill would run past the pool or leave
    /// stale items. Heroes read HeroAbilities by unit Idx and skip Active abilities, which Refresh
    /// puts on _heroAbil; other units read UnitAbilities by model ID.
    /// </summary>
    protected void ShowPassiveAbilities()
    {   
        var amount = 0;

        if (_unit.Model.UnitType == UnitType.Hero)
        {
            var unitAbils = DataStorage.HeroAbilities.FindAll(x => x.UnitIdx == _unit.Idx);

            foreach (var unitAbility in unitAbils)
            {
                var model = DataStorage.Abilities[unitAbility.Ability];

                if (_unit.Model.UnitType == UnitType.Hero && model.AbilityType == AbilityType.Active) continue;

                ++amount;
            }
        }
        else
        {
            var unitAbils = DataStorage.UnitAbilities.FindAll(x => x.Unit == _unit.Model.ID);

            foreach (var unitAbility in unitAbils)
            {
                var model = DataStorage.Abilities[unitAbility.Ability];

                if (_unit.Model.UnitType == UnitType.Hero && model.AbilityType == AbilityType.Active) continue;

                ++amount;
            }
        }

        // A positive CritChance adds one more item, which is filled last with SetupCrit.
        if (_unit.Model.CritChance > 0.0f)
        {
            ++amount;
        }

        Helper.ResizePool(_passivePool, _passiveSample, amount, item => item.OnInfo += OnAbilInfo);
        var currentItem = 0;

        if (_unit.Model.UnitType == UnitType.Hero)
        {
            var unitAbils = DataStorage.HeroAbilities.FindAll(x => x.UnitIdx == _unit.Idx);

            foreach (var unitAbility in unitAbils)
            {                    
                var model = DataStorage.Abilities[unitAbility.Ability];

                if (_unit.Model.UnitType == UnitType.Hero && model.AbilityType == AbilityType.Active) continue;

                _passivePool[currentItem].Setup(model);

                ++currentItem;
            }
        }
        else
        {
            var unitAbils = DataStorage.UnitAbilities.FindAll(x => x.Unit == _unit.Model.ID);

            foreach (var unitAbility in unitAbils)
            {                    
                var model = DataStorage.Abilities[unitAbility.Ability];

                if (_unit.Model.UnitType == UnitType.Hero && model.AbilityType == AbilityType.Active) continue;

                _passivePool[currentItem].Setup(model);

                ++currentItem;
            }
        }

        if (_unit.Model.CritChance > 0.0f)
        {
            _passivePool[currentItem].SetupCrit();
        }
    }

    /// <summary>
    /// Reads the Visible flags and models set earlier in Refresh, so hidden slots such as a
    /// non-hero's armor add nothing; the weapon ability is placed before the armor ability.
    /// </summary>
    void ShowEquipAbilities()
    {
        var showGun = _mainHand.Visible && _mainHand.Model != null && _mainHand.Model.AbilityId > 0;
        var showArmor = _armor.Visible && _armor.Model != null && _armor.Model.AbilityId > 0;

        var amount = 0;

        if (showGun) amount += 1;
        if (showArmor) amount += 1;

        Helper.ResizePool(_equipedPool, _equipedSample, amount, item => item.OnInfo += OnAbilInfo);

        var currentItem = 0;
        
        if (showGun)
        {
            _equipedPool[currentItem++].Setup(DataStorage.Abilities[_mainHand.Model.AbilityId]);
        }

        if (showArmor)
        {
            _equipedPool[currentItem++].Setup(DataStorage.Abilities[_armor.Model.AbilityId]);
        }
    }
    
    /// <summary>
    /// Redraws every unit panel from _unit, which must not be null. The equip slots are set up
    /// before ShowEquipAbilities reads them.
    /// </summary>
    void Refresh()
    {
        _btnAbilityUp.gameObject.SetActive(_unit.Model.UnitType == UnitType.Hero);

        if (_points != null)
            _points.text = _unit.Talents.ToString();

        _name.text = Lang.Get(_unit.Model.Title);

        _share.gameObject.SetActive(!DataLoader.WebGl && _unit.Model.UnitType == UnitType.Hero);

        if (_unit.Model.Fraction == Fraction.Egyptian)
        {
            _bkgAct.sprite = ResourcesStorage.GetSprite("GUI/Bkg/bkg_act3");
        }
        else if (_unit.Model.Fraction == Fraction.Robot)
        {
            _bkgAct.sprite = ResourcesStorage.GetSprite("GUI/Bkg/bkg_act2");
        }
        else
        {
            _bkgAct.sprite = ResourcesStorage.GetSprite("GUI/Bkg/bkg_act1");
        }

        // A zero MainHand, Pet or Cloth value means an empty slot and passes null instead of a
        // lookup.
        _mainHand.Setup(_unit.Model, _unit.MainHand > 0 ? DataStorage.Equip[_unit.MainHand] : null, null, EquipType.MainHand);
            
        // Pet and armor slots are set up only for heroes; for other units those slots are just
        // hidden.
        if (_unit.Model.UnitType == UnitType.Hero)
        {
            _pet.Setup(_unit.Model, null, _unit.Pet > 0 ? DataStorage.Pets[_unit.Pet] : null, EquipType.Pet);
            _armor.Setup(_unit.Model, _unit.Cloth > 0 ? DataStorage.Equip[_unit.Cloth] : null, null, EquipType.Armor);
        }

        _pet.Visible = _unit.Model.UnitType == UnitType.Hero;
        _armor.Visible = _unit.Model.UnitType == UnitType.Hero;

        _desc.text = Lang.Get(_unit.Model.Description);
        _unitParams.Setup(_unit.Model, _unit);

        ShowEquipAbilities();
        ShowPassiveAbilities();

        _unitType.gameObject.SetActive(_unit.Model.UnitType != UnitType.Hero);
        _delButton.gameObject.SetActive(_unit.Model.UnitType != UnitType.Hero);
        _level.text = _unit.Model.Level.ToString();
        // The bar fill is Exp divided by ExpLevel: 30 of 120 gives 0.25.
        _expa.fillAmount = (float)_unit.Exp / (float)_unit.Model.ExpLevel;
        _expaVal.text = _unit.Exp + "/" + _unit.Model.ExpLevel;


        // All three active slots are hidden first, then shown only for the abilities the hero has.
        for (var i = 0; i < 3; ++i)
            _heroAbil[i].Visible = false;

        if (_unit.Model.UnitType == UnitType.Hero)
        {            
            // With an "enemy" tag, the abilities come from EnemyAbilities instead of
            // HeroAbilities.
            var unitAbils = _showTag == "enemy"
                ? DataStorage.EnemyAbilities.FindAll(x => x.UnitIdx == _unit.Idx)
                : DataStorage.HeroAbilities.FindAll(x => x.UnitIdx == _unit.Idx);

            foreach (var unitAbility in unitAbils)
            {
                var model = DataStorage.Abilities[unitAbility.Ability];

                if (model.AbilityType != AbilityType.Active) continue;                

                // BattleSlot must be 0 to 2 to fit the three buttons.
                _heroAbil[model.BattleSlot].Visible = true;
                _heroAbil[model.BattleSlot].Setup(model);
            }
        }
        else
        {
            // Non-heroes show a shield sprite named after the unit type followed by "1".
            _unitType.image.sprite = ResourcesStorage.GetSprite("GUI/Shields/" + _unit.Model.UnitType + "1"); 
        }
    }

    /// <summary>
    /// Puts heroes first, then orders by Avatar descending, then Level descending, then Idx
    /// descending: two non-heroes with equal Avatar at levels 3 and 5 put the level 5 unit first.
    /// </summary>
    int CompareUnits(UserData.UserUnit unit0, UserData.UserUnit unit1)
    {
        if (unit0.Model.UnitType == UnitType.Hero && unit1.Model.UnitType != UnitType.Hero)
        {
            return -1;
        }
        
        if (unit0.Model.UnitType != UnitType.Hero && unit1.Model.UnitType == UnitType.Hero)
        {
            return 1;
        }

        if (unit0.Model.Avatar == unit1.Model.Avatar)
        {
            if (unit1.Model.Level == unit0.Model.Level)
                return unit1.Idx - unit0.Idx;

            return unit1.Model.Level - unit0.Model.Level;
        }

        return unit1.Model.Avatar - unit0.Model.Avatar;
    }

    /// <summary>
    /// Sorts the shared UserUnits list in place so that crew pool indexes match list indexes; the
    /// selected unit's item gets ShowGlow(false).
    /// </summary>
    void ShowCrew()
    {
        DataStorage.UserUnits.Sort(CompareUnits);

        Helper.ResizePool(_crewPool, _crewSample, DataStorage.UserUnits.Count, OnCreateCrew);

        for (var i = 0; i < DataStorage.UserUnits.Count; ++i)
        {
            _crewPool[i].Setup(DataStorage.UserUnits[i]);

            if (DataStorage.UserUnits[i] == _unit)
            {
                _crewPool[i].ShowGlow(false);
            }
        }
    }

    void OnCreateCrew(CrewItem item)
    {
        item.OnChangeState += OnSelectUnit;
    }

    /// <summary>
    /// Switches the shown unit. If the picker is open, it reopens on the same slot for the new
    /// unit, or closes when that slot is hidden, as armor and pet are for non-heroes.
    /// </summary>
    void OnSelectUnit(CrewItem crewItem)
    {
        _unit = crewItem.Unit;

        _waitUnitPic = true;

        // Refresh runs first so that the Visible checks below see the new unit.
        Refresh();
        ShowCrew();

        if (GetNode("equip").activeSelf)
        {
            if (_slot == EquipType.MainHand)
            {
                OnEquipClick(_mainHand);
            }
            else if (_slot == EquipType.Armor)
            {
                if (!_armor.Visible)
                {
                    HideEquip();
                }
                else
                {
                    OnEquipClick(_armor);
                }
            }
            else
            {
                if (!_pet.Visible)
                {
                    HideEquip();
                }
                else
                {
                    OnEquipClick(_pet);
                }
            }


        }        
    }

    public override void OnHide()
    {
        base.OnHide();
        MessagesController.Hide();
    }

    /// <summary>
    /// The unit model is stored in PopupInfo.AbilityOwner before the popup opens; an item without a
    /// model sends ID -1.
    /// </summary>
    void OnAbilInfo(AbilityItem item)
    {
        PopupInfo.AbilityOwner = _unit.Model;

        if (item.Model != null)
            _manager.SwitchScreen("popup_info Ability " + item.Model.ID);
        else
            _manager.SwitchScreen("popup_info Ability -1");
    }

    void Update()
    {   
        // The unit is drawn here rather than at selection time, one frame after _waitUnitPic is
        // set.
        if (_waitUnitPic)     
        {
            _waitUnitPic = false;
            
            _manager.Unit2Texture.ShowUnit(_unit.Model, _unit);
        }

        // While _showParam is positive, the crew list stays scrolled to the selected unit until
        // the first mouse press; index 2 of 10 units gives 1 - 0.2 = 0.8.
        if (_showParam > 0)
        {
            var unit = _crewPool.Find(x => x.Unit == _unit);            
            var idx = _crewPool.IndexOf(unit);

            _crewScroller.verticalNormalizedPosition = 1.0f - idx / (float)DataStorage.UserUnits.Count;

            if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))
            {
                _showParam = 0;
            }
        }
    }

    public override void OnBtnClick(Button btn)
    {
        // Equip slot clicks reach OnEquipClick through OnSelect, so their branch here is empty.
        if (btn.name == "btn_ability_crew")
        {
            _manager.SwitchScreen("popup_info UnitType " + (int)_unit.Model.UnitType);
        }
        else if (btn.name.StartsWith("btn_eq_item"))
        {
        }
        else if (btn.name == "btn_delete")
        {            
            MessagesController.ShowConfirm(Lang.Get("dismiss_confirm"), () =>
            {
                    // The selected unit's crew index is read before the fire command shrinks the
                    // list. Afterwards the same index is selected, or the previous one if the unit
                    // was last: deleting index 4 of 5 leaves 4 units and selects index 3.
                    var unitIdx = _crewPool.IndexOf(_crewPool.Find(x => x.Unit == _unit));

                    new CmdUnitFire(_unit).DoIt();

                    Refresh();
                    ShowCrew();

                    OnSelectUnit(_crewPool[unitIdx < DataStorage.UserUnits.Count ? unitIdx : unitIdx - 1]);
            });
        }
        else if (btn.name == "btn_share")
        {
            // share command
            if (Application.platform == RuntimePlatform.Android)
            {
                // Sharing runs only on Android; on other platforms this button does nothing.
                Helper.ShareScreen("Rise of Pirates");
                Helper.AnaliticsEvent("other", "sharigUnitInfo");
            }
        }
        else if (btn.name == "btn_ability_up")
        {   
        }
        else if (btn.name == "btn_close_equip")
        {
            HideEquip();
        }
        else if (!btn.name.StartsWith("btn_ability"))
        {   
            // Any other button outside the btn_ability group closes the picker and restores the
            // saved directional light, then the camera spline time and Trilight ambient in the
            // adventures scene, before the base handler runs.
            HideEquip();

            var dl = Light.GetLights(LightType.Directional, 0);
            if (dl.Length > 0)
            {
                dl[0].color = _lightColor;
                dl[0].intensity = _lightIntencity;
            }

            if (SceneManager.GetActiveScene().name.ToLowerInvariant() == "adventures")
            {
                Camera.main.GetComponent<CameraIsland>().SetSplineTime(_lastSplineTime);
                RenderSettings.ambientMode = AmbientMode.Trilight;
            }
            
            base.OnBtnClick(btn);
        }
    }

    /// <summary>
    /// Resets _slot to None so that the next OnShow opens on the unit panel.
    /// </summary>
    void HideEquip()
    {
        GetNode("equip").SetActive(false);
        GetNode("unit").SetActive(true);
        _slot = EquipType.None;
    }

    /// <summary>
    /// Opens the ability upgrade screen for the current unit, if one is set.
    /// </summary>
    public void OnLevelup()
    {
        if (_unit != null)
        {
            _manager.SwitchScreen("ability_up  " + _unit.Idx);
        }
    }
}
