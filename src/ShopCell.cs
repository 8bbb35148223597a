/*
 * Fills one shop slot from a UnitModel, or clears it when given null. Awake looks up the child
 * widgets by name once. SetUnit compares the level of the relevant building (Tavern for heroes,
 * Inn for others) with the unit's RestrictionValue and picks one of three states: available,
 * locked with an overlay, or locked further with an empty portrait and a block image. The cell
 * does not act on clicks itself: it passes its stored unit to whoever subscribed to OnInfo or
 * OnBuy.
 */
using StaticData;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ShopCell : MonoBehaviour
{
    private Image _portrait;
    private Image _shadow;
    private Image _infoSign;
    private Text _unitName;
    private Text _unitPrice;
    private Text _unitRealPrice;
    private GameObject _restriction;
    private Text _restrictionText;
    private UnityEngine.UI.Button _buy;
    private UnityEngine.UI.Button _real;
    private UnityEngine.UI.Button _info;
    private Image _block;
    private Image _frame;

    private UnitModel _unit;
    public Material Grayscale;

    public System.Action<UnitModel> OnInfo;
    public System.Action<UnitModel> OnBuy;

    private void Awake()
    {
        // A non-null portrait means the lookups have already run, so a second call does nothing.
        if (_portrait != null)
            return;

        _unitPrice = Helper.GetChild<Text>(gameObject, "txt_price");
        _unitRealPrice = Helper.GetChild<Text>(gameObject, "txt_real_price");

        _restrictionText = Helper.GetChild<Text>(gameObject, "txt_restriction");
        _restriction = Helper.GetChild<Image>(gameObject, "shadow").gameObject;
        
        _buy = Helper.GetChild<Button>(gameObject, "btn_buy");
        _real = Helper.GetChild<Button>(gameObject, "btn_real_buy");
        _info = Helper.GetChild<Button>(gameObject, "btn_info");

        _portrait = Helper.GetChild<Image>(gameObject, "icon");

        // The name shadow and the unit name are searched under the info button, not under the cell
        // root.
        _shadow = Helper.GetChild<Image>(_info.gameObject, "name_shadow");
        _unitName = Helper.GetChild<Text>(_info.gameObject, "txt_unit_name");
        _infoSign = Helper.GetChild<Image>(gameObject, "info");

        _block = Helper.GetChild<Image>(gameObject, "block");
        _frame = Helper.GetChild<Image>(gameObject, "frame");

        // When bundles are in use, the material's shader is replaced with the one Shader.Find
        // returns for the same shader name.
        if (BuildSettings.UseBundles)
        {
            Grayscale.shader = Shader.Find(Grayscale.shader.name);
        }
    }


    public void SetUnit(UnitModel unit)
    {
        _unit = unit;
        if (_unit != null)
        {
            int tavernLevel = DataStorage.GetBuildingLevelOfType(_unit.UnitType == UnitType.Hero
                ? BuildingType.Tavern : BuildingType.Inn);
            
            // Example with RestrictionValue 3: at level 3 or more the unit is open; at level 2 the
            // overlay shows over the real portrait; at level 1 (1 < 3 - 1) the portrait is swapped
            // for the empty one and the block image is shown too.
            _restriction.SetActive(tavernLevel < _unit.RestrictionValue);
            _restrictionText.text = string.Format(Lang.Get("InnRestrictionLevel"), _unit.RestrictionValue);
            _portrait.gameObject.SetActive(true);
            _portrait.sprite = tavernLevel < _unit.RestrictionValue -1
                ? ResourcesStorage.GetSprite("GUI/UnitsPortraits/empty")
                : ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + _unit.Prefub);
            _unitPrice.text = _unit.PriceGold.ToString();
            _unitRealPrice.text = _unit.PriceCrystals.ToString();
            _unitName.text = Lang.Get(_unit.Title);
            _block.gameObject.SetActive(tavernLevel < _unit.RestrictionValue-1);
            _frame.gameObject.SetActive(true);
        }
        else
        {
            _restriction.SetActive(false);
            _portrait.gameObject.SetActive(false);
            _block.gameObject.SetActive(false);
            _frame.gameObject.SetActive(false);
        }

        // These flags read _restriction.activeSelf, so they must run after the branch above has
        // set it. For a null unit the overlay is off, but the _unit != null term still hides
        // everything.
        _shadow.enabled = !_restriction.activeSelf && _unit != null; 
        _unitName.enabled = !_restriction.activeSelf && _unit != null;

        _portrait.material = _restriction.activeSelf ? Grayscale : null;
        // Each currency's button appears only when its price is positive, so a unit priced in both
        // gold and crystals shows both buttons.
        _buy.gameObject.SetActive(_unit != null && !_restriction.activeSelf && unit.PriceGold > 0);
        _real.gameObject.SetActive(_unit != null && !_restriction.activeSelf && unit.PriceCrystals > 0);
        _info.interactable = _unit != null;
        _infoSign.enabled = !_restriction.activeSelf && _unit != null; 
    }

    public void OnInfoCLicked()
    {
        // This repeats the level check from SetUnit. Info is refused only while the portrait is
        // empty, which is two or more levels short; one level short still opens info.
        int tavernLevel = DataStorage.GetBuildingLevelOfType(_unit.UnitType == UnitType.Hero
            ? BuildingType.Tavern : BuildingType.Inn);
        if (tavernLevel < _unit.RestrictionValue - 1) return;
        if (OnInfo != null)
            OnInfo(_unit);
    }

    /// <summary>
    /// The stored unit is passed on unchecked; the subscriber does its own restriction checks.
    /// </summary>
    public void OnBuyUnitClicked()
    {
        if (OnBuy != null)
            OnBuy(_unit);
    }
}
