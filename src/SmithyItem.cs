/*
 * A smithy slot that either shows a real EquipModel or an empty placeholder for an equip type. For
 * an EquipModel it shows the icon, the quality glow, the name, the info mark and the minimum unit
 * level. The placeholder is drawn from the weapon type's icon. The quality colour and framing come
 * from the ItemWithQuality base through GetQualityColor and SetupQuality. OnSelect reports the
 * slot through OnInfo only while it holds an equip.
 */
using System;
using StaticData;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;
using Text = UnityEngine.UI.Text;

internal class SmithyItem : ItemWithQuality
{
    private Image _icon;
    private Image _glow;
    private Image _info;
    private Text _name;
    private Toggle _toggle;

    public Action<SmithyItem> OnInfo;

    private EquipModel _equip;
    private EquipType _type;
    private GameObject _levelBkg;
    private Text _levelVal;

    private void Awake()
    {
        // Once the children are cached, a repeated Awake returns at once and skips DoAwake.
        if (_icon != null)
            return;
        _icon = GetChild<Image>("icon");
        _glow = GetChild<Image>("icon_glow");

        _info = GetChild<Image>("info");
        _name = GetChild<Text>("txt_name");

        _toggle = GetComponent<Toggle>();
        _levelBkg = GetChild<Image>("level").gameObject;
        _levelVal = GetChild<Text>("txt_weapon_level");
        DoAwake();
    }

    public EquipModel Equip
    {
        get { return _equip; }
    }

    public EquipType Type
    {
        get { return _type; }
    }

    public bool IsOn
    {
        get { return _toggle.isOn; }
        set { _toggle.isOn = value; }
    }

    public void Setup(EquipModel model)
    {
        _equip = model;
        _type = _equip.Type;
        if (_name != null)
            _name.text = Lang.Get(_equip.Title);
        // The glow sprite is the equip icon name plus "_glow", tinted with the quality colour.
        _icon.sprite = ResourcesStorage.GetSprite("GUI/Equips/" + _equip.Icon);
        _glow.enabled = true;
        _glow.sprite = ResourcesStorage.GetSprite("GUI/Equips/" + _equip.Icon + "_glow");
        _glow.color = GetQualityColor(_equip.Quality);

        if (_info != null)
            _info.enabled = true;
        if (_toggle != null)
            _toggle.interactable = true;
        SetupQuality(_equip.Quality);

        _levelBkg.SetActive(true);
        // The level badge shows the minimum unit level the equip requires.
        _levelVal.text = _equip.MinUnitLevel.ToString();
    }

    /// <summary>
    /// Placeholder mode. It clears _equip, so OnSelect does nothing. It also makes the toggle
    /// non-interactable, hides the glow, info and level badge, and passes -1 as the quality.
    /// </summary>
    public void Setup(EquipType type, WeaponType weaponType)
    {
        _equip = null;
        _type = type;
        if (_name != null)
            _name.text = string.Empty;
        // The icon path is built from the WeaponType enum's name appended to GUI/Equips/.
        _icon.sprite = ResourcesStorage.GetSprite("GUI/Equips/" + weaponType);
        _glow.enabled = false;

        if (_info != null)
            _info.enabled = false;
        if (_toggle != null)
            _toggle.interactable = false;
        _levelBkg.SetActive(false);
        SetupQuality(-1);
    }

    public void OnSelect()
    {
        if (OnInfo != null && _equip != null)
            OnInfo(this);
    }
}
