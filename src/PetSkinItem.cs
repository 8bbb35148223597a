/*
 * Selectable pet skin tile showing the skin's portrait and level, grayed out unless the player
 * owns it, with a checkmark for the chosen one.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

internal class PetSkinItem : ExtMonoBeh
{
    private Image _icon;
    private Text _level;
    private Image _checkmark;
    private Material _grayscale;

    public PetSkinModel Skin { get; private set; }

    private void Awake()
    {
        _icon = this.GetChild<Image>("icon");
        _level = this.GetChild<Text>("txt_level");
        _checkmark = this.GetChild<Image>("checkmark");
        var btn = base.GetComponent<Button>();
        if (btn == null)
        {
            btn = base.GetComponentInChildren<Button>();
        }

        btn.onClick.AddListener(OnClick);
        // The icon's starting material is kept as the gray material and put back for unowned
        // skins.
        _grayscale = _icon.material;
    }

    public UnityEngine.Events.UnityAction<PetSkinItem> OnCheck;

    private void OnClick()
    {
        // Clicks on an already checked tile are ignored.
        if (!_checkmark.enabled && OnCheck != null)
        {
            OnCheck(this);
        }
    }

    public void Setup(PetSkinModel model)
    {
        _icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + model.Prefub);
        _level.text = model.Level.ToString();
        _checkmark.enabled = false;
        Skin = model;
        // A skin counts as owned when the player's skin list has an entry whose Pet equals this
        // skin's Avatar and whose Skin equals its ID; owned skins get the default material.
        _icon.material = DataStorage.UserPetSkins.FirstOrDefault(x => x.Pet == model.Avatar && x.Skin == model.ID) != null ? null : _grayscale;
    }

    public void SetChecked(bool val)
    {
        _checkmark.enabled = val;
    }
}
