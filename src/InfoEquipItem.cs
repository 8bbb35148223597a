/*
 * Detail panel for one equipment slot of a unit, showing an equipped item, a pet or an empty slot
 * with its name, stats, ability and an equip button. Setup picks the branch and fills the children
 * looked up in Awake. Both the normal and the gray equip buttons raise OnUse with this panel.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

internal class InfoEquipItem : ExtMonoBeh
{
    private QualityView _bkg;
    private EquipItem _item;
    private VarParams _params;
    private Text _name;
    private AbilityItem _ability;
    private Button _btnUse;
    private EquipModel _equip;
    private PetModel _pet;
    private Image _emptyNode;
    private EquipItem _itemEmpty;
    private ButtonAnims _btnEqGray;

    private void Awake()
    {
        _bkg = GetChild<QualityView>("quallity");
        _item = GetChild<EquipItem>("eq_item");
        _params = GetChild<VarParams>("params");
        _name = GetChild<Text>("txt_name");
        _ability = GetChild<AbilityItem>("btn_ability");
        _btnUse = GetChild<Button>("btn_equip");
        _emptyNode = GetChild<Image>("empty");
        _itemEmpty = GetChild<EquipItem>("empty_item");
        _btnUse.onClick.AddListener(OnEquipClick);
        // Opens the ability popup by passing the ability ID inside the screen name string.
        _ability.OnInfo += item => ScreenManager.Instance.SwitchScreen("popup_info Ability " + item.Model.ID, null, null);

        // The gray button is optional; when present it raises OnUse as well.
        _btnEqGray = GetChild<ButtonAnims>("btn_equip_disable");
        if (_btnEqGray != null)
        {
            _btnEqGray.onClick.AddListener(OnEquipClick);
        }
    }

    /// <summary>
    /// Invoked without a null check, so it must be assigned before either equip button is clicked.
    /// </summary>
    public UnityAction<InfoEquipItem> OnUse;

    private void OnEquipClick()
    {
        OnUse(this);
    }

    /// <summary>
    /// owner must be non-null, since each branch reads owner.Model. An item with both Equip and Pet
    /// set takes the equipment branch.
    /// </summary>
    public void Setup(UserData.UserEquip equip, UserData.UserUnit owner, StaticData.EquipType slot)
    {
        _equip = equip != null ? equip.Equip : null;
        _pet = equip != null ? equip.Pet : null;
        if (_emptyNode != null)
        {
            _emptyNode.gameObject.SetActive(false);
        }

        Owner = owner;
        if (_equip != null)
        {
            // The localized quality string is a format that receives the localized item title.
            var quality = "item_quality" + _equip.Quality;
            _name.text = string.Format(Lang.Get(quality), Lang.Get(_equip.Title));
            _params.SetupEquip(_equip, owner.Model);
            _item.Setup(owner.Model, equip, slot);
            if (_bkg != null)
            {
                _bkg.Setup(_equip.Quality);
            }

            // An AbilityId of zero or less means no ability, and the ability button is hidden.
            _ability.Visible = _equip.AbilityId > 0;
            if (_equip.AbilityId > 0)
            {
                _ability.Setup(DataStorage.Abilities[_equip.AbilityId]);
            }

            _btnUse.gameObject.SetActive(true);
        }
        else if (_pet != null)
        {
            _name.text = Lang.Get(_pet.Title);
            _params.Setup(_pet);
            _item.Setup(owner.Model, equip, slot);
            if (_bkg != null)
            {
                _bkg.Setup(0);
            }

            // Only the first ability listed for this pet is shown.
            var abs = DataStorage.PetAbilities.Where(x => x.Pet == _pet.ID).ToList();
            _ability.Visible = abs.Count > 0;
            if (abs.Count > 0)
            {
                _ability.Setup(DataStorage.Abilities[abs[0].Ability]);
            }

            _btnUse.gameObject.SetActive(true);
        }
        else
        {
            _name.text = string.Empty;
            _params.Hide();
            // Both slot items are set up with no item so they show the bare slot.
            _item.Setup(owner.Model, null, slot);
            _ability.Visible = false;
            _btnUse.gameObject.SetActive(false);
            if (_emptyNode != null)
            {
                _emptyNode.gameObject.SetActive(true);
                _itemEmpty.Setup(owner.Model, null, slot);
            }
        }

        // если нужно показать серую кнопку
        if (_btnEqGray != null)
        {
            // Reads the item back through the EquipItem just set up; when the unit level it
            // requires is above the owner's level, the use button is replaced by the gray one.
            // Both checks run only when that EquipItem's Equip member is set.
            _btnEqGray.gameObject.SetActive(false);
            if (Equip.Equip != null && Equip.Model != null && Equip.Model.MinUnitLevel > owner.Model.Level)
            {
                _btnUse.gameObject.SetActive(false);
                _btnEqGray.gameObject.SetActive(true);
            }

            if (Equip.Equip != null && Equip.Pet != null && Equip.Pet.MinUnitLevel > owner.Model.Level)
            {
                _btnUse.gameObject.SetActive(false);
                _btnEqGray.gameObject.SetActive(true);
            }
        }
    }

    public EquipItem Equip
    {
        get { return _item; }
    }

    public UserData.UserUnit Owner { get; private set; }
}
