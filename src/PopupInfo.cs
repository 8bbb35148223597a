/// <summary>
/// Info popup whose content depends on the show tag, with _showParam as the id: abilities,
/// equipment, supports, unit classes, potions, feed or pets. Each Show method fills the shared
/// name, description and params widgets and switches the avatar, summon and ability buttons on or
/// off. Equipment can also fill a second "equiped" panel with the gear the player's unit already
/// wears. The ability and summon buttons open further popups built from models that the last Show
/// call stored.
/// </summary>
internal class PopupInfo : GuiScreen {
    /// <summary>
    /// Unit whose stats feed ability and crit parameters. Callers or ShowEquip set it; for an
    /// ability or crit popup, and for a weapon comparison, it has to be non-null.
    /// </summary>
    public static StaticData.UnitModel AbilityOwner;

    private UnityEngine.UI.Text _txtName;
    private UnityEngine.UI.Text _txtDesc;
    private VarParams _params;
    private CrewItem _avatar;
    private CrewItem _summon;
    private UnityEngine.UI.Image _ability;

    private StaticData.AbilityModel _equipAbility;
    private StaticData.UnitModel _summonUnit;

    private UnityEngine.UI.Text _txtName2;
    private UnityEngine.UI.Text _txtDesc2;
    private VarParams _params2;
    private CrewItem _avatar2;
    private CrewItem _summon2;
    private UnityEngine.UI.Image _ability2;

    private StaticData.AbilityModel _equipAbility2;
    private StaticData.UnitModel _summonUnit2;

    private UnityEngine.UI.Image _classInfo;

    protected override void OnStart() {
        base.OnStart();

        // The comparison panel's widgets are looked up inside its own node, because they reuse
        // names such as txt_name; the panel then starts hidden.
        UnityEngine.GameObject eq = GetNode("equiped");
        _txtName2 = Helper.GetChild<UnityEngine.UI.Text>(eq, "txt_name");
        _txtDesc2 = Helper.GetChild<UnityEngine.UI.Text>(eq, "txt_desc");
        _params2 = Helper.GetChild<VarParams>(eq, "params");
        _avatar2 = Helper.GetChild<CrewItem>(eq, "avatar");
        _summon2 = Helper.GetChild<CrewItem>(eq, "btn_summon2");
        _ability2 = Helper.GetChild<UnityEngine.UI.Image>(eq, "btn_ability2");
        eq.SetActive(false);

        _txtName = GetChild<UnityEngine.UI.Text>("txt_name");
        _txtDesc = GetChild<UnityEngine.UI.Text>("txt_desc");
        _params = GetChild<VarParams>("params");
        _avatar = GetChild<CrewItem>("avatar");
        _summon = GetChild<CrewItem>("btn_summon");
        _ability = GetChild<UnityEngine.UI.Image>("btn_ability");
        _classInfo = GetChild<UnityEngine.UI.Image>("ico_bonus_class");
    }

    public override void OnShow() {
        base.OnShow();
        // Reset on every show: the comparison panel and class icon are hidden, and each Show
        // method turns on only what it needs. An unknown tag closes the popup.
        GetNode("equiped").SetActive(false);
        _classInfo.gameObject.SetActive(false);
        switch (_showTag) {
            case "Ability":
                ShowAbility();
                break;
            case "Equip":
                ShowEquip();
                break;
            case "Support":
                ShowSupport();
                break;
            case "UnitType":
                ShowUnitType();
                break;
            case "Potion":
                ShowPotion();
                break;
            case "Feed":
                ShowFeed();
                break;
            case "Pet":
                ShowPet();
                break;
            default:
                _manager.MoveScreenBack();
                break;
        }
    }

    private void ShowAbility() {
        // A param of -1 means crit information rather than an ability id.
        if (_showParam == -1) {
            _txtName.text = Lang.Get("crit_chance");
            _txtDesc.text = Lang.Get("Desc_crit_chance");
            _params.SetupCrit(AbilityOwner.CritChance, AbilityOwner.CritFactor);
        } else {
            StaticData.AbilityModel m = DataStorage.Abilities[_showParam];
            _txtDesc.text = Lang.Get(m.Description);
            _txtName.text = Lang.Get(m.Title);
            _params.SetupAbility(m, AbilityOwner);
        }
        
        _avatar.gameObject.SetActive(false);
        _summon.gameObject.SetActive(false);
        _ability.gameObject.SetActive(false);
    }

    private void ShowEquip() {
        EquipModel eq = DataStorage.Equip[_showParam];
        _txtName.text = Lang.Get(eq.Title);
        _txtDesc.text = Lang.Get(eq.Description);

        // Armor gets no avatar and no owner unit. A weapon gets the unit found for it, which is
        // shown as the avatar and stored in AbilityOwner.
        _avatar.gameObject.SetActive(eq.Type != StaticData.EquipType.Armor);
        if (eq.Type == StaticData.EquipType.Armor) {
            _params.SetupEquip(eq, null);
        } else {
            StaticData.UnitModel u = StaticData.UnitModel.FindUnitForWeapon(eq);
            _params.SetupEquip(eq, u);
            _avatar.SetIcon(eq.UnitIcon);
            AbilityOwner = u;
        }
        
        _ability.gameObject.SetActive(eq.AbilityId > 0);
        if (eq.AbilityId > 0) {
            _equipAbility = DataStorage.Abilities[eq.AbilityId];                        
            _ability.sprite = ResourcesStorage.GetSprite("GUI/Abilities/" + _equipAbility.Icon);
        }
        _summon.gameObject.SetActive(false);

        // For armor, the captain's gear is compared. For weapons, the first user unit with the
        // same avatar is used. Armor with no captain shows no comparison.
        UserData.UserUnit uu = eq.Type == StaticData.EquipType.Armor ? DataStorage.UserShips[0].GetCaptain() : null;
        // For a weapon, the first user unit whose Avatar matches AbilityOwner's Avatar is the one
        // compared.
        if (uu == null && eq.Type != StaticData.EquipType.Armor) {
            for (int i = 0; i < DataStorage.UserUnits.Count; ++i) {
                if (DataStorage.UserUnits[i].Model.Avatar == AbilityOwner.Avatar) {
                    uu = DataStorage.UserUnits[i];
                    break;
                }
            }
        }
        // eqIdx stays 0 when no unit was found or its slot is empty, and then no comparison is
        // shown.
        int eqIdx = 0;
        if (uu != null) {
            if (eq.Type == StaticData.EquipType.MainHand) {
                eqIdx = uu.MainHand;
            } else if (eq.Type == StaticData.EquipType.OffHand) {
                eqIdx = uu.OffHand;
            } else if (eq.Type == StaticData.EquipType.Armor) {
                eqIdx = uu.Cloth;
            }
        }
        
        if (eqIdx > 0) {
            GetNode("equiped").SetActive(true);
            // eq now points to the worn item, so the rest of this block describes it rather than
            // the item being inspected.
            eq = DataStorage.Equip[eqIdx];
            _txtName2.text = Lang.Get(DataStorage.Equip[eqIdx].Title);
            _txtDesc2.text = Lang.Get(DataStorage.Equip[eqIdx].Description);

            _avatar2.Setup(uu.Model, 0);            
            _params2.SetupEquip(eq, uu.Model);
            _ability2.gameObject.SetActive(eq.AbilityId > 0);
            if (eq.AbilityId > 0) {
                _equipAbility2 = DataStorage.Abilities[eq.AbilityId];
                _ability2.sprite = ResourcesStorage.GetSprite("GUI/Abilities/" + _equipAbility2.Icon);
            }
            _summon2.gameObject.SetActive(false);            
        }
    }
        
    private void ShowSupport() {
        SupportModel sp = DataStorage.Supports[_showParam];
        _txtName.text = Lang.Get(sp.Title);
        _txtDesc.text = Lang.Get(sp.Description);
        _params.Setup(sp);

        // The summon button appears only for supports that spawn a unit, and shows that unit with
        // its spawn count.
        _summon.gameObject.SetActive(sp.SpawnId > 0);
        if (sp.SpawnId > 0) {
            _summonUnit = DataStorage.Units[sp.SpawnId];
            _summon.Setup(_summonUnit, sp.SpawnCount);
        }

        _avatar.gameObject.SetActive(false);

        _ability.gameObject.SetActive(false);
    }
    
    private void ShowUnitType() {
        // _showParam is cast straight to the enum, and the text keys are Title_ and Desc_ followed
        // by the enum name.
        StaticData.UnitType val = (StaticData.UnitType)_showParam;
        _txtName.text = Lang.Get("Title_" + val);
        _txtDesc.text = Lang.Get("Desc_" + val);

        _classInfo.gameObject.SetActive(true);
        
        _params.Hide();

        _avatar.SetIcon(ResourcesStorage.GetSprite("GUI/Shields/" + val + "1"));
        
        _avatar.gameObject.SetActive(true);
        _summon.gameObject.SetActive(false);
        _ability.gameObject.SetActive(false);
    }
        
    private void ShowPotion() {
        PotionModel m = DataStorage.Potions[_showParam];
        _txtDesc.text = Lang.Get(m.Description);
        _txtName.text = Lang.Get(m.Title);

        _params.Setup(m);

        _avatar.gameObject.SetActive(false);
        _summon.gameObject.SetActive(false);
        _ability.gameObject.SetActive(false);
    }

    private void ShowFeed() {
        _txtName.text = Lang.Get("feed_title");
        _txtDesc.text = Lang.Get("feed_desc");

        _params.Hide();

        _avatar.gameObject.SetActive(false);
        _summon.gameObject.SetActive(false);
        _ability.gameObject.SetActive(false);
    }

    private void ShowPet() {
        PetModel pet = DataStorage.Pets[_showParam];
        _txtName.text = Lang.Get(pet.Title);
        _txtDesc.text = Lang.Get(pet.Description);

        _avatar.gameObject.SetActive(true);

        _params.Setup(pet);
        _avatar.Setup(pet);

        // When a pet has several abilities, only the first one found goes on the ability button.
        System.Collections.Generic.List<PetAbilityModel> abilities = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(DataStorage.PetAbilities, x => x.Pet == pet.ID));
        _ability.gameObject.SetActive(abilities.Count > 0);
        if (abilities.Count > 0) {
            _equipAbility = DataStorage.Abilities[abilities[0].Ability];
            _ability.sprite = ResourcesStorage.GetSprite("GUI/Abilities/" + _equipAbility.Icon);
        }        
        _summon.gameObject.SetActive(false);

    }

    public override void OnBtnClick(UnityEngine.UI.Button btn) {
        if (btn.name == "btn_ability") {
            // Uses the ability stored by the last ShowEquip or ShowPet call; the button is active
            // only when such an ability was set.
            _manager.SwitchScreen("popup_info Ability " + _equipAbility.ID);
        } else if (btn.name == "btn_ability2") {
            _manager.SwitchScreen("popup_info Ability " + _equipAbility2.ID);
        } else if (btn.name == "btn_summon") {
            // This popup closes before the unit info opens, so going back does not return here.
            _manager.MoveScreenBack();
            _manager.SwitchScreen("unit_info  " + _summon.UnitModel.ID);
        } else if (btn.name == "btn_summon2") {
            _manager.MoveScreenBack();
            _manager.SwitchScreen("unit_info  " + _summon2.UnitModel.ID);
        } else {
            base.OnBtnClick(btn);
        }
    }
}
