/*
 * Resource exchange screen. The player picks one resource to give (wood, stone, gold or skulls)
 * and another to receive, then sets the amount with a slider. OnSelectionChanged works out the
 * pair, the unit price and the slider range. OnSliderValueChanged writes the amounts shown, and
 * the exchange button sends them after confirmation. Skull trades use a quadratic curve, converted
 * in both directions by GetResourceForSkulls and GetScullsForVal. The server reply comes back
 * through ExchangeUpdateHandler.
 */
using System;
using System.Collections.Generic;
using StaticData;
using UnityEngine;
using UnityEngine.UI;
using utils;

class Market : GuiScreen
{
    readonly List<Text> _curVal = new List<Text>();
    readonly List<Text> _price = new List<Text>();
    readonly List<Text> _plus = new List<Text>();
    readonly List<Image> _priceShadow = new List<Image>();
    readonly List<Image> _plusShadow = new List<Image>();
    readonly List<Text> _getCaption = new List<Text>();
    readonly List<Toggle> _give = new List<Toggle>();
    readonly List<Toggle> _get = new List<Toggle>();
    /// <summary>
    /// Index 3 is "real", which matches the skull toggles and UserRes.Real.
    /// </summary>
    readonly string[] _resNames = {"wood", "stone", "gold", "real"};
    /// <summary>
    /// Set while OnSelectionChanged runs, so calls nested inside it return at once.
    /// </summary>
    bool _skipEvent;
    float _curPrice;
    Slider _slider;
    Text _sliderVal;
    Text _bonusVal;
    Image _bonusIcon;
    Image _sliderIcon;
    public Material Grayscale;

    int _giveRes;
    int _getRes;
    private Button exchangeButton;

    protected override void OnStart()
    {
        base.OnStart();
        if (BuildSettings.UseBundles)
        {
            // Reassigns the material's shader by looking its name up again with Shader.Find.
            Grayscale.shader = Shader.Find(Grayscale.shader.name);
        }
        // Indices 0-2 use the resource names and index 3 uses "skull" for child names; each give
        // toggle owns its value, minus, plus and shadow children.
        for (var i = 0; i < 4; i++)
        {
            var rc = i < 3 ? _resNames[i] : "skull";
            _give.Add(GetChild<Toggle>(rc + "_get"));
            _curVal.Add(_give[i].gameObject.GetChild<Text>("txt_val"));
            _price.Add(_give[i].gameObject.GetChild<Text>("txt_minus"));
            _plus.Add(_give[i].gameObject.GetChild<Text>("txt_plus"));
            _priceShadow.Add(_give[i].gameObject.GetChild<Image>("shadow_minus"));
            _plusShadow.Add(_give[i].gameObject.GetChild<Image>("shadow_plus"));
            _get.Add(GetChild<Toggle>(rc));
            _getCaption.Add(_get[i].gameObject.GetChild<Text>("txt"));
        }

        _slider = GetChild<Slider>("slider");
        _sliderVal = GetChild<Text>("txt_bonus_val");
        _bonusVal = GetChild<Text>("txt_slider_val");
        _bonusIcon = GetChild<Image>("give_res_icon");
        _sliderIcon = GetChild<Image>("bonus_res_icon");
    }

    public override void OnShow()
    {
        base.OnShow();

        _curVal[0].text = DataStorage.UserRes.Wood.ToString();
        _curVal[1].text = DataStorage.UserRes.Stone.ToString();
        _curVal[2].text = DataStorage.UserRes.Gold.ToString();
        _curVal[3].text = DataStorage.UserRes.Real.ToString();
        // A resource tag preselects skulls as payment and the tagged resource as the target.
        if (_showTag == "wood")
        {
            _give[3].isOn = true;
            _get[0].isOn = true;
        }

        if (_showTag == "stone")
        {
            _give[3].isOn = true;
            _get[1].isOn = true;
        }

        if (_showTag == "gold")
        {
            _give[3].isOn = true;
            _get[2].isOn = true;
        }

        OnSelectionChanged();
        // A positive parameter is the amount wanted; the slider jumps to the skulls needed for it,
        // replacing the midpoint OnSelectionChanged set.
        if (_showParam > 0)
        {
            _slider.value = GetScullsForVal(_showParam);
        }

        if (!Tutorial.IsDopTutorComplete(DopTutors.Market))
        {
            Tutorial.Instance.AddDopTutor(DopTutors.Market);
        }
    }

    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_change")
        {
            // The amounts are read back from the displayed labels, so the request matches what the
            // player saw.
            var priceVal = Helper.Parse(_sliderVal.text);
            var getVal = Helper.Parse(_bonusVal.text);
            if (getVal == 0)
            {
                return;
            }

            if (DataStorage.UserRes.GetResources(_giveRes) < priceVal)
            {
                MessagesController.ShowMessage(string.Format(Lang.Get("not_enought_resources")), 3);
                return;
            }

            // The selection is copied so the confirm callback sends the pair chosen at click time,
            // even if the toggles change before confirmation.
            var gr = _giveRes;
            var bR = _getRes;
            MessagesController.ShowConfirm(Lang.Get("market_confirm"), () =>
            {
                var cmd = new CmdMarketChange(_resNames[gr], _resNames[bR], getVal);
                cmd.DoIt();
                cmd.handlerComplete = ExchangeUpdateHandler;
                exchangeButton = btn;
                // The button stays disabled until ExchangeUpdateHandler re-enables it.
                exchangeButton.interactable = false;
            });
        }
        else
        {
            base.OnBtnClick(btn);
        }
    }

    public void ExchangeUpdateHandler(JSONNode json)
    {
        var ur = json["UserRes"];
        DataStorage.UserRes.Update(ur);
        // When opened for a specific amount, the screen closes after the trade; otherwise it
        // refreshes from the updated resources.
        if (_showParam > 0)
        {
            Debug.Log(">>>>  On MoveScreenBack !");
            _manager.MoveScreenBack();
        }
        else
        {
          Debug.Log(">>>>  On Show afrer exchange !");
          OnShow();
        }

        if (exchangeButton != null)
        {
          exchangeButton.interactable = true;
          exchangeButton = null;
        }
    }

    public void OnSelectionChanged()
    {
        if (_skipEvent)
        {
            return;
        }

        _skipEvent = true;
        // If several give toggles are on, the highest index wins. A target equal to the give
        // resource is made non-interactive and greyed out.
        _giveRes = -1;
        for (var i = 0; i < 4; i++)
        {
            _priceShadow[i].gameObject.SetActive(_give[i].isOn);
            if (_give[i].isOn)
            {
                _giveRes = i;
            }

            @_get[i].interactable = i != _giveRes;
            var img = _get[i].gameObject.GetChild<Image>("Image");
            img.material = i == _giveRes ? Grayscale : null;
        }

        if (_giveRes < 0)
        {
            _skipEvent = false;
            return;
        }

        _getRes = -1;
        for (var i = 0; i < 4; i++)
        {
            _getCaption[i].color = _get[i].isOn ? _sliderVal.color : Color.white;
            _plusShadow[i].gameObject.SetActive(_get[i].isOn);
            if (_get[i].isOn)
            {
                _getRes = i;
            }
        }

        if (_getRes == -1 || _getRes == _giveRes)
        {
            // With no valid target the next resource is forced: 0 to 1, 1 to 2, 2 to 0, and skulls
            // (3) to 1, so skulls are never a default target.
            _getRes = (_giveRes + 1) % 3;
            _get[_getRes].isOn = true;
        }

        _curPrice = DataStorage.GetConversationPrice(_resNames[_giveRes], _resNames[_getRes]);
        // Prices below 1 are replaced by 0.01, so any price under 1 becomes 0.01 before use.
        if (_curPrice < 1f)
        {
            _curPrice = 0.01f;
        }

        var warehouse = UserData.UserBuilding.WareHouse;
        var freeSpace = warehouse.GetCapacity(_getRes) - DataStorage.UserRes.GetResources(_getRes);
        // The slider works only if the player can pay one unit and the warehouse has room for the
        // target resource.
        _slider.interactable = _curPrice <= DataStorage.UserRes.GetResources(_giveRes) && freeSpace > 0;
        if (_slider.interactable)
        {
            if (_giveRes == 3)
            {
                _slider.maxValue = Math.Min(DataStorage.UserRes.Real, GetScullsForVal(freeSpace));
            }
            else
            {
                // For example, a price of 2 with 100 wood gives maxRes 50. With 30 free space the
                // maximum is 30, and the start value is round(30 / 2 + 0.1) = 15.
                var maxRes = (int) (DataStorage.UserRes.GetResources(_giveRes) / _curPrice);
                if (_curPrice < 1f)
                {
                    _curPrice = GetPriceForValue(maxRes);
                }

                _slider.maxValue = Math.Min(maxRes, freeSpace);
            }

            // A zero maximum gives a zero minimum as well, so the slider never has a minimum above
            // its maximum.
            _slider.minValue = Math.Min(1, _slider.maxValue);
            _slider.value = (((_slider.maxValue)/2+0.1f).RoundToInt());
        }
        else
        {
            _slider.minValue = 0;
            _slider.value = 0;
            _slider.maxValue = 0;
            _sliderVal.text = Lang.Get("market_not_enought");
        }

        var icoRes = _giveRes < 3 ? _resNames[_giveRes] : "skull";
        _sliderIcon.sprite = ResourcesStorage.GetSprite("GUI/Resources/" + icoRes);
        icoRes = _getRes < 3 ? _resNames[_getRes] : "skull";
        _bonusIcon.sprite = ResourcesStorage.GetSprite("GUI/Resources/" + icoRes);
        OnSliderValueChanged();
        _skipEvent = false;
    }

    /// <summary>
    /// Inverts GetResourceForSkulls by solving (s / coef)^2 + coef1 * s = val for s, then adds 1 -
    /// 1 / coef1 before truncating. With 7 and 31, val 310 gives x ≈ 9.934 plus 0.968, which
    /// truncates to 10. Ten skulls buy 312, which covers 310.
    /// </summary>
    long GetScullsForVal(long val)
    {
        double coef = DataStorage.GetConstant("CrystalResCoef2", 7f);
        double coef1 = DataStorage.GetConstant("CrystalResCoef1", 31f);
        double a = 1d / coef / coef;
        double b = coef1;
        double c = val;
        var d = b * b + 4 * a * c;

        var x = (Math.Sqrt(d) - b) / 2 / a;
        return (int)(x + (1 - 1 / coef1));
    }

    public void OnSliderValueChanged()
    {
        if (_slider != null)
        {
            if (_giveRes == 3)
            {
                _sliderVal.text = (-_slider.value.RoundToInt()).Signed();
                _bonusVal.text = GetResourceForSkulls(_slider.value.RoundToInt()).Signed();
                if (_bonusVal.text == "0")
                {
                    _bonusVal.text = "Max";
                }
            }
            else
            {
                // The price is truncated. With price 2 and slider 15, the player pays 30 and
                // receives 15.
                var priceVal = (int)(_slider.value*_curPrice);
                _sliderVal.text = (-priceVal).Signed();
                _bonusVal.text = ((int)_slider.value).Signed();
                if (_bonusVal.text == "0" && !_slider.interactable)
                {
                    _bonusVal.text = "Max";
                }
            }

            // The plus and minus labels on the selected toggles mirror the summary labels.
            _plus[_getRes].text = _bonusVal.text;
            _price[_giveRes].text = _sliderVal.text;
        }
    }

    long GetResourceForSkulls(int skulls)
    {
        float coef = DataStorage.GetConstant("CrystalResCoef2", 7f);
        float coef1 = DataStorage.GetConstant("CrystalResCoef1", 31f);

        // The resource amount grows as coef1 per skull plus a quadratic bonus. With 7 and 31, 10
        // skulls give round(310 + 2.04) = 312, capped by free warehouse space.
        var val = ((skulls) * coef1 + (skulls / coef) * (skulls / coef)).RoundToInt();

        var warehouse = UserData.UserBuilding.WareHouse;
        var freeSpace = warehouse.GetCapacity(_getRes) - DataStorage.UserRes.GetResources(_getRes);
        return Math.Min(val, freeSpace);
    }

    float GetPriceForValue(int val)
    {
        // For non-skull trades the result is the current slider cost spread over val units.
        var realPrice = (int)(_slider.value*_curPrice);
        if (_giveRes == 3)
        {
            return GetScullsForVal(val) / (float)val;
        }

        return realPrice / (float)val;
    }
}
