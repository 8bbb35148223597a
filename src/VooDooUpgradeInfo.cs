/*
 * Shows the upgrade offer for the unit whose Idx is _showParam: the current and next-level models
 * side by side on two shared render textures, with prices in crystals and in gold. A purchase
 * checks the balance, runs CmdUnitUpgrade, swaps the price buttons for a ready button and starts a
 * one-second SetBlackPower fade on the upgraded preview in Update. The ready button goes back to
 * the previous screen.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

internal class VooDooUpgradeInfo : GuiScreen
{
    private Text _realPrice;
    private Text _goldPrice;
    private Text _curLevel;
    private Text _nextLevel;
    private VarParams _params;

    private UserData.UserUnit _userUnit;
    private StaticData.UnitModel _unit;
    private StaticData.UnitModel _nextUnit;

    /// <summary>
    /// -1 means idle. SwitchReady sets it to 1 to start the fade.
    /// </summary>
    private float _colorTimer = -1f;
    private ButtonAnims _btnReal;
    private ButtonAnims _btnGold;
    private ButtonAnims _btnReady;

    protected override void OnStart()
    {
        base.OnStart();
        _realPrice = GetChild<Text>("txt_real");
        _goldPrice = GetChild<Text>("txt_gold");
        _curLevel = GetChild<Text>("txt_level");
        _nextLevel = GetChild<Text>("txt_level_next");
        _params = GetChild<VarParams>("params");
        // Both preview images take their textures from the shared ScreenManager once, at start.
        GetChild<RawImage>("icon").texture = ScreenManager.Instance.Unit2Texture.GetTexture();
        GetChild<RawImage>("icon_next").texture = ScreenManager.Instance.Unit2TextureUp.GetTexture();
        _btnReal = GetChild<ButtonAnims>("btn_up_skull");
        _btnGold = GetChild<ButtonAnims>("btn_up_gold");
        _btnReady = GetChild<ButtonAnims>("btn_ready");
    }

    public override void OnShow()
    {
        base.OnShow();
        // The render objects are switched on before the checks below, so they are active even when
        // the screen goes straight back.
        ScreenManager.Instance.Unit2Texture.gameObject.SetActive(true);
        ScreenManager.Instance.Unit2TextureUp.gameObject.SetActive(true);
        _userUnit = DataStorage.UserUnits.FirstOrDefault(x => x.Idx == _showParam);
        // A missing unit or a unit with no next level leaves the screen immediately through
        // MoveScreenBack.
        if (_userUnit == null)
        {
            _manager.MoveScreenBack();
            return;
        }
        _unit = _userUnit.Model;
        _nextUnit =
            DataStorage.Units.Values.FirstOrDefault(x => x.Avatar == _unit.Avatar && x.Level == _unit.Level + 1);
        if (_nextUnit == null)
        {
            _manager.MoveScreenBack();
            return;
        }
        _curLevel.text = _unit.Level.ToString();
        _nextLevel.text = _nextUnit.Level.ToString();
        _realPrice.text = _nextUnit.PriceCrystals.ToString();
        _goldPrice.text = _nextUnit.PriceGold.ToString();
        _params.Setup(_unit, _nextUnit);
        _manager.Unit2Texture.ShowUnit(_unit, _userUnit, false);
        _manager.Unit2TextureUp.ShowUnit(_nextUnit, _userUnit, true);
        _btnReady.gameObject.SetActive(false);
        _btnReal.gameObject.SetActive(true);
        _btnGold.gameObject.SetActive(true);
    }

    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_up_skull")
        {
            // The skull button pays in crystals, checked against UserRes.Real, and the missing
            // amount goes in the fourth argument of the message.
            if (DataStorage.UserRes.Real < _nextUnit.PriceCrystals)
            {
                MessagesController.ShowNotEnoughtForPrice(0, 0, 0, _nextUnit.PriceCrystals);
                return;
            }
            // The boolean selects the currency: true for crystals here, false for gold below.
            new CmdUnitUpgrade(_userUnit, true).DoIt();
            SwitchReady();
            UserData.UserUnit.GetMaxHeroLevel(true);
            return;
        }
        if (btn.name == "btn_up_gold")
        {
            if (DataStorage.UserRes.Gold < _nextUnit.PriceGold)
            {
                MessagesController.ShowNotEnoughtForPrice(0, 0, _nextUnit.PriceGold, 0);
                return;
            }
            new CmdUnitUpgrade(_userUnit, false).DoIt();
            SwitchReady();
            UserData.UserUnit.GetMaxHeroLevel(true);
            return;
        }
        if (btn.name == "btn_ready")
        {
            _manager.MoveScreenBack();
            return;
        }
        // Any other button falls through to the base handler.
        base.OnBtnClick(btn);
    }

    private void SwitchReady()
    {
        GlobalNotifPanel.DoUpdate(true);
        _colorTimer = 1f;
        _btnReady.gameObject.SetActive(true);
        _btnReal.gameObject.SetActive(false);
        _btnGold.gameObject.SetActive(false);
    }

    private void Update()
    {
        // The -0.5 threshold separates idle (-1) from a running fade. For example, after 0.25 s
        // the timer is 0.75 and the power is 0.25; once it drops below 0, the power is set to 1
        // and the timer goes idle.
        if (_colorTimer > -0.5f)
        {
            _colorTimer -= 1f * Time.deltaTime;
            if (_colorTimer < 0f)
            {
                _colorTimer = -1f;
                _manager.Unit2TextureUp.SetBlackPower(1f);
            }
            else
            {
                _manager.Unit2TextureUp.SetBlackPower(1f - _colorTimer);
            }
        }
    }
}
