/*
 * Shows one captain card in two modes. Setup with a UserUnit is for an owned unit and offers Ship
 * or Crew, depending on whether it captains the first ship. Setup with a UnitModel is for an
 * unowned unit and offers gold and crystal purchase. Click handlers forward to the public Action
 * callbacks set by the owning screen. The buy handlers check funds, send CmdBuyUnits, then re-run
 * the owned Setup on the bought unit. Awake caches every widget, so it must run before either
 * Setup.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

class CaptainItem : MonoBehaviour
{
    private ButtonAnims _btnBuyGold;
    private ButtonAnims _btnBuyReal;
    private ButtonAnims _btnShip;
    private ButtonAnims _btnCrew;
    
    private UserData.UserUnit _userUnit;
    private StaticData.UnitModel _unit;
    private CrewResultItem _hero;

    private Text _goldBuyPrice;
    private Text _realBuyPrice;
    private Text _name;
    
    private Image _heroBoost;
    private Image _heroBackground;

    public Action<UserData.UserUnit> OnStart;
    public Action<CaptainItem> OnInfo;
    public Action<UserData.UserUnit> OnCrew;
    public Action<UserData.UserUnit> OnShip;
    public Action<UserData.UserUnit> OnLevelup;
    public Action<StaticData.AbilityModel, StaticData.UnitModel> OnAbilInfo;
    public Action<Transform> OnShowHint;

    /// <summary>
    /// Filled in Awake from the children btn_abilities0 to btn_abilities2.
    /// </summary>
    private readonly AbilityItem[] _abils = new AbilityItem[3];

    void Awake()
    {
        _hero = Helper.GetChild<CrewResultItem>(gameObject, "hero");
        _heroBoost = Helper.GetChild<Image>(gameObject, "boost");
        _heroBackground = Helper.GetChild<Image>(gameObject, "hero_fon_buy");
        _btnBuyGold = Helper.GetChild<ButtonAnims>(gameObject, "btn_buy_gold");
        _btnBuyReal = Helper.GetChild<ButtonAnims>(gameObject, "btn_buy_real");
        _btnShip = Helper.GetChild<ButtonAnims>(gameObject, "btn_ship");
        _btnCrew = Helper.GetChild<ButtonAnims>(gameObject, "btn_crew");
        // The price labels are searched inside the buy buttons, so those buttons are looked up
        // first.
        _goldBuyPrice = Helper.GetChild<Text>(_btnBuyGold.gameObject, "txt_gold");
        _realBuyPrice = Helper.GetChild<Text>(_btnBuyReal.gameObject, "txt_real");
        for (int i = 0; i < 3; i++)
            _abils[i] = Helper.GetChild<AbilityItem>(gameObject, "btn_abilities" + i);
        _name = Helper.GetChild<Text>(gameObject, "txt_caption");
    }

    public void Setup(UserData.UserUnit unit, bool logovo)
    {
        _userUnit = unit;
        _unit = _userUnit.Model;
        _hero.Setup(_userUnit, 0);
        _name.text = Lang.Get(_unit.Title);

        _heroBackground.gameObject.SetActive(false);

        // Only the first user ship's captain decides the buttons; with no captain, the ship, crew
        // and boost widgets keep their previous state.
        var cap = DataStorage.UserShips[0].GetCaptain();
        if (cap != null)
        {
            var boost = DataStorage.GetConstant("BoostHeroExp", 1);
            // The boost marker needs BoostHeroExp above 1.01 (the default of 1 hides it) and a
            // unit below the max hero level.
            _heroBoost.gameObject.SetActive(boost > 1.01f && unit.Model.Level < UserData.UserUnit.GetMaxHeroLevel());
            
            // The current captain is offered Crew, and every other owned unit is offered Ship.
            if (cap.Model.ID == unit.Model.ID)
            {
                _btnShip.gameObject.SetActive(false);
                _btnCrew.gameObject.SetActive(true);
            }
            else
            {
                _btnShip.gameObject.SetActive(true);
                _btnCrew.gameObject.SetActive(false);
            }
        }
        
        // Owned units never show buy buttons.
        _btnBuyGold.gameObject.SetActive(false);
        _btnBuyReal.gameObject.SetActive(false);
    }

    public void Setup(StaticData.UnitModel unit)
    {
        // Clearing _userUnit marks the card as a shop entry, so OnLevelupClick ignores it.
        _userUnit = null;
        _unit = unit;
        
        _hero.Setup(_unit, 0);
        _name.text = Lang.Get(_unit.Title);
        _heroBoost.gameObject.SetActive(false);

        // A price of 0 hides its button, so a unit priced 100 gold and 0 crystals only shows the
        // gold button.
        _btnBuyGold.gameObject.SetActive(_unit.PriceGold > 0);
        _btnBuyReal.gameObject.SetActive(_unit.PriceCrystals > 0);

        _goldBuyPrice.text = _unit.PriceGold.ToString();
        _realBuyPrice.text = _unit.PriceCrystals.ToString();

        _btnCrew.gameObject.SetActive(false);
        _btnShip.gameObject.SetActive(false);
    }

    public void OnStartClick()
    {
        if (OnStart != null)
            OnStart(_userUnit);
    }

    public void OnInfoClick()
    {
        if (OnInfo != null)
            OnInfo(this);
    }

    public void OnLevelupClick()
    {
        // Level-up needs an owned unit, while OnStart, OnCrew and OnShip pass _userUnit even when
        // it is null.
        if (OnLevelup != null && _userUnit != null)
            OnLevelup(_userUnit);
    }

    public void OnGoldBuyClick()
    {
        // Gold 50 against a price of 100 shows the shortfall with 100 in the gold slot; a price of
        // 0 always falls through to BuyUnit.
        if (DataStorage.UserRes.Gold < _unit.PriceGold  && _unit.PriceGold > 0)
            MessagesController.ShowNotEnoughtForPrice(0, 0, _unit.PriceGold, 0);
        else
            BuyUnit(false);
    }

    public void OnRealBuyClick()
    {
        if (DataStorage.UserRes.Real < _unit.PriceCrystals  && _unit.PriceCrystals > 0)
            MessagesController.ShowNotEnoughtForPrice(0, 0, 0, _unit.PriceCrystals);
        else
            BuyUnit(true);
    }

    /// <summary>
    /// The steps run in order: send the purchase command, announce it, check the share prompt, then
    /// turn the card into its owned view.
    /// </summary>
    private void BuyUnit(bool real)
    {
        new CmdBuyUnits(_unit.ID, real).DoIt();
        MessagesController.ShowMessage(string.Format(Lang.Get("inn_buy_unit_complete"), Lang.Get(_unit.Title)));
        GratsWindow.CheckGratsAndShow(StaticData.SharingType.Unit, _unit.ID);
        
        // The unit is matched by model ID in DataStorage.UserUnits and passed to the owned Setup.
        Setup(DataStorage.UserUnits.Find(x => x.Model.ID == _unit.ID), true);
        // The upgrade screen opens only when the max hero level is above 1; its name has two
        // spaces before the ID, in the same form as "unit_info_user  " in CornerCaptain.
        if (UserData.UserUnit.GetMaxHeroLevel() > 1)
         {
             ScreenManager.Instance.SwitchScreen("unit_up_buy  " + _unit.ID);
         }
    }

    public void OnCrewClick()
    {
        if (OnCrew != null)
            OnCrew(_userUnit);
    }

    public void OnShipClick()
    {
        if (OnShip != null)
            OnShip(_userUnit);
    }

    public UserData.UserUnit UserUnit
    {
        get { return _userUnit; }
    }
    public StaticData.UnitModel Unit
    {
        get { return _unit; }
    }
}
