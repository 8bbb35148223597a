/*
 * Inventory cell for one user item, which can be equipment, a potion, a pet or nothing. Setup
 * chooses the sprite, glow, level or count label and quality frame by item kind. OnClick clears
 * the new-item badge and reports the cell through OnInfo.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

internal class InventoryItem : ItemWithQuality
{
    private UserData.UserEquip _equip;
    private Image _icon;
    private Image _glow;
    private Image _info;
    private Image _levelBkg;
    private Text _levelVal;
    private Text _countVal;
    private Image _shadow;
    private Image _frame;

    /// <summary>
    /// These three read through _equip, so they need Setup to have been given a non-null item.
    /// </summary>
    public EquipModel Equip
    {
        get { return _equip.Equip; }
    }

    public PotionModel Potion
    {
        get { return _equip.Potion; }
    }

    public PetModel Pet
    {
        get { return _equip.Pet; }
    }

    public UserData.UserEquip UserEquip
    {
        get { return _equip; }
    }

    private void Awake()
    {
        // _icon being set marks the lookups as already done, so a repeat call does nothing.
        if (_icon != null)
        {
            return;
        }

        _icon = Helper.GetChild<Image>(gameObject, "icon");
        _glow = Helper.GetChild<Image>(gameObject, "icon_glow");
        _info = Helper.GetChild<Image>(gameObject, "ico_notification_item");

        _levelBkg = Helper.GetChild<Image>(gameObject, "level");
        _levelVal = Helper.GetChild<Text>(gameObject, "txt_weapon_level");
        _countVal = Helper.GetChild<Text>(gameObject, "txt_val");
        _shadow = Helper.GetChild<Image>(gameObject, "shadow");
        _frame = GetChild<Image>("frame_icon");
        DoAwake();
    }

    /// <summary>
    /// count only matters for potions: a value above StackSize is capped, and a negative value
    /// means the stored Count. With StackSize 5, count 8 shows x5; count -1 with Count 3 shows x3.
    /// </summary>
    public void Setup(UserData.UserEquip equip, int count = 1)
    {
        _equip = equip;
        // Badge and glow are only touched here when the badge child exists; the badge shows only
        // for items flagged IsNew.
        if (_info != null)
        {
            _info.enabled = _equip != null && _equip.IsNew;
            _glow.enabled = _equip != null;
        }

        _icon.enabled = _equip != null;
        _frame.enabled = _equip != null;
        // The shadow is hidden by default and turned back on only for potions.
        _shadow.gameObject.SetActive(false);
        if (_equip != null)
        {
            if (Equip != null)
            {
                _icon.sprite = ResourcesStorage.GetSprite("GUI/Equips/" + Equip.Icon);
                _glow.sprite = ResourcesStorage.GetSprite("GUI/Equips/" + Equip.Icon + "_glow");
                // Glow tint and quality frame both come from the equipment quality; the level
                // label shows the unit level the item requires.
                _glow.color = GetQualityColor(Equip.Quality);
                if (_levelBkg != null)
                {
                    _levelBkg.gameObject.SetActive(true);
                    _levelVal.text = Equip.MinUnitLevel.ToString();
                }

                SetupQuality(Equip.Quality);
            }
            else if (Potion != null)
            {
                if (_info != null)
                {
                    _glow.enabled = false;
                    _icon.enabled = true;
                }

                _shadow.gameObject.SetActive(true);
                _icon.sprite = ResourcesStorage.GetSprite("GUI/Flask/" + Potion.Icon);
                if (count > Potion.StackSize)
                {
                    count = Potion.StackSize;
                }
                else if (count < 0)
                {
                    count = _equip.Count;
                }

                _countVal.text = "x" + count;
                // Potions, pets and empty cells pass -1 instead of a quality.
                SetupQuality(-1);
                if (_levelBkg != null)
                {
                    _levelBkg.gameObject.SetActive(false);
                }
            }
            else if (Pet != null)
            {
                // Pets show the portrait of their current skin and their own level, with no glow.
                var skin = Pet.GetCurSkin();
                _icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + skin.Prefub);
                _glow.enabled = false;
                if (_levelBkg != null)
                {
                    _levelBkg.gameObject.SetActive(true);
                    _levelVal.text = Pet.Level.ToString();
                }

                SetupQuality(-1);
            }
        }
        else
        {
            if (_levelBkg != null)
            {
                _levelBkg.gameObject.SetActive(false);
            }

            SetupQuality(-1);
        }
    }

    public Action<InventoryItem> OnInfo;

    /// <summary>
    /// Does nothing unless a listener is set; otherwise the item stops counting as new before the
    /// listener runs.
    /// </summary>
    public void OnClick()
    {
        if (OnInfo != null)
        {
            if (_equip != null)
            {
                _equip.IsNew = false;
                if (_info != null)
                {
                    _info.enabled = false;
                }
            }

            OnInfo(this);
        }
    }
}
