/*
 * Slot icon for a unit's equipment. It shows an equip with its quality glow and level requirement,
 * a pet with its level, or an empty-slot placeholder chosen by slot type. The model-based Setup
 * does the drawing; the UserEquip overload calls it, then records the owned item and its new-item
 * marker. Clicks go to OnSelect, and IsOn toggles a checkmark that every Setup clears.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UserData;

internal class EquipItem : ItemWithQuality
{
    private UserEquip _equip;
    private EquipModel _model;
    private PetModel _pet;
    private Image _icon;
    private Image _glow;
    private Image _checkmark;
    private Image _levelBkg;
    private Text _levelVal;
    private Image _icoNotification;
    public UnityAction<EquipItem> OnSelect;
    private StaticData.EquipType _slot;

    public bool IsNew
    {
        get
        {
            // Only owned items carry the new flag. For a bare model or an empty slot it reads
            // false, and writes are ignored.
            return _equip != null && _equip.IsNew;
        }
        set
        {
            if (_equip != null)
                _equip.IsNew = value;
        }
    }

    private void Awake()
    {
        // Returns early when the children were already found, so a repeated call keeps the first
        // lookup.
        if (_icon != null)
            return;
        _icon = Helper.GetChild<Image>(gameObject, "icon");
        _glow = Helper.GetChild<Image>(gameObject, "icon_glow");
        _checkmark = Helper.GetChild<Image>(gameObject, "checkmark");
        _levelBkg = Helper.GetChild<Image>(gameObject, "level");
        _levelVal = Helper.GetChild<Text>(gameObject, "txt_weapon_level");
        _icoNotification = Helper.GetChild<Image>(gameObject, "ico_notification_item");
        if (_icoNotification != null)
            _icoNotification.enabled = false;
        DoAwake();
    }

    public void Setup(StaticData.UnitModel unit, UserEquip equip, StaticData.EquipType slot)
    {
        // The drawing overload resets _equip and _model to null, so they must be assigned after it
        // returns, not before.
        Setup(unit, equip != null ? equip.Equip : null, equip != null ? equip.Pet : null, slot);
        _equip = equip;
        _model = _equip != null ? _equip.Equip : null;
        _pet = _equip != null ? _equip.Pet : null;
        // The notification dot reflects the owned item's new flag; the drawing overload has
        // already hidden it.
        if (_icoNotification != null && _equip != null)
            _icoNotification.enabled = _equip.IsNew;
    }

    private void SetupEquip(EquipModel equip)
    {
        _model = equip;
        _icon.sprite = ResourcesStorage.GetSprite("GUI/Equips/" + equip.Icon);
        SetupQuality(equip.Quality);
        if (_glow != null)
        {
            _glow.enabled = true;
            // The glow sprite is the equip icon name with "_glow" appended, tinted by the equip's
            // quality.
            _glow.sprite = ResourcesStorage.GetSprite("GUI/Equips/" + equip.Icon + "_glow");
            _glow.color = GetQualityColor(equip.Quality);
        }
        if (_levelBkg != null)
        {
            _levelBkg.gameObject.SetActive(true);
            // For equips the badge shows the minimum unit level required, while pets show their
            // own level.
            _levelVal.text = equip.MinUnitLevel.ToString();
        }
    }

    private void SetupPet(PetModel pet)
    {
        _pet = pet;
        var skin = pet.GetCurSkin();
        _icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + skin.Prefub);
        SetupQuality(-1);
        if (_glow != null)
            _glow.enabled = false;
        if (_levelBkg != null)
        {
            _levelBkg.gameObject.SetActive(true);
            _levelVal.text = pet.Level.ToString();
        }
    }

    public void Setup(StaticData.UnitModel unit, EquipModel equip, PetModel pet, StaticData.EquipType slot)
    {
        _equip = null;
        _model = null;
        _pet = pet;
        _slot = slot;

        if (_icoNotification != null)
            _icoNotification.enabled = false;

        // An equip takes priority over a pet when both are given. With neither, the placeholder
        // depends on the slot: the unit's main-hand or off-hand type name, a pet icon, or armor
        // for every other slot.
        if (equip != null)
            SetupEquip(equip);
        else if (pet != null)
            SetupPet(pet);
        else
        {
            if (slot == StaticData.EquipType.MainHand)
                _icon.sprite = ResourcesStorage.GetSprite("GUI/Equips/" + unit.MainHandType);
            else
                if (slot == StaticData.EquipType.OffHand)
                    _icon.sprite = ResourcesStorage.GetSprite("GUI/Equips/" + unit.OffHandType);
                else if(slot == StaticData.EquipType.Pet)
                    _icon.sprite = ResourcesStorage.GetSprite("GUI/Equips/Pet");
                else
                    _icon.sprite = ResourcesStorage.GetSprite("GUI/Equips/Armor");
            SetupQuality(-1);
            if (_glow != null)
                _glow.enabled = false;
            if (_levelBkg != null)
                _levelBkg.gameObject.SetActive(false);
        }
        if (_checkmark != null)
            _checkmark.enabled = false;
    }

    public void OnClick()
    {
        // OnSelect must be assigned before a click reaches here.
        OnSelect(this);
    }

    public UserEquip Equip
    {
        get
        {
            return _equip;
        }
    }

    public EquipModel Model
    {
        get
        {
            return _model;
        }
    }

    public PetModel Pet
    {
        get
        {
            return _pet;
        }
    }

    public StaticData.EquipType Slot
    {
        get
        {
            return _slot;
        }
    }

    public bool IsOn
    {
        get
        {
            // IsOn reads and writes the checkmark image directly, so the prefab must contain a
            // "checkmark" child.
            return _checkmark.enabled;
        }
        set
        {
            _checkmark.enabled = value;
        }
    }
}
