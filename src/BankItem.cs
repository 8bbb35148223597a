/*
 * Shows one bank pack tile and starts its purchase. There are three Setup overloads. One reads a
 * BankModel directly. One reads a Unity IAP Product, taking its localized price, matching it to
 * DataStorage.Bank by SKU and showing any special-offer bonus. One shows the ad reward amount.
 * Update keeps the bonus label in step while an offer is active. OnBuyClick logs an analytics
 * event, hands the current offer to CmdPayChecker, shows the waiting screen and starts the
 * purchase.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

class BankItem : ExtMonoBeh
{
    Text _price;
    Text _count;

    Text _bonusVal;
    Text _bonus;

    string _id;

    /// <summary>
    /// Badge slots are indexed by the model's Type as an int (hot, sale, top), and only the slot
    /// matching the Type is active.
    /// </summary>
    readonly Image[] _state = new Image[3];

    SpecialOffer _offer;
    BankModel _model;

    void Awake()
    {
        _price = GetChild<Text>("txt_buy");
        _count = GetChild<Text>("txt_val");

        _bonus = GetChild<Text>("txt_bonus");
        _bonusVal = GetChild<Text>("txt_bonus_val");

        _state[0] = GetChild<Image>("ico_hot");
        _state[1] = GetChild<Image>("ico_sale");
        _state[2] = GetChild<Image>("ico_top");
    }

    public void Setup(BankModel bankItem)
    {
        _id = bankItem.SKU;
        _price.text = bankItem.Voice + " гол.";

        if (_count != null) _count.text = bankItem.Real + "";

        for (int i = 0; i < _state.Length; i++)
        {
            if (_state[i] != null) _state[i].gameObject.SetActive((int)bankItem.Type == i);
        }
    }

    public void Setup(Product product)
    {
        _id = product.definition.id;
        _price.text = product.metadata != null ? product.metadata.localizedPriceString : string.Empty;

        _model = DataStorage.Bank.FirstOrDefault(x => x.SKU == _id);

        if (_model != null)
        {
            if (_count != null)
            {
                // The shown amount includes the model's bonus, e.g. Real 100 + Bonus 20 gives
                // "120".
                _count.text = (_model.Real + _model.Bonus).ToString();

                for (int i = 0; i < _state.Length; i++)
                {
                    if (_state[i] != null) _state[i].gameObject.SetActive((int)_model.Type == i);
                }
            }

            if (_bonus != null)
            {
                _offer = OfferManager.GetOffer(_id);
                _bonus.gameObject.SetActive(_offer != null);

                if (_offer != null)
                {
                    // The offer bonus is (countFactor - 1) * (Real + Bonus), so a factor of 1.5 on
                    // 200 gives 100, rounded and formatted by Helper.Signed.
                    _bonusVal.text = Helper.Signed(Helper.RoundToInt((_offer.countFactor - 1) * (_model.Real + _model.Bonus)));
                }
            }
        }
        else
        {
            // An unknown SKU shows a count of 0 and leaves the badges and the bonus label
            // untouched.
            _count.text = "0";
        }
    }

    void Update()
    {
        // Polling runs only while an offer was found, and once GetOffer returns null the label is
        // hidden and polling stops.
        if (_offer != null)
        {
            _offer = OfferManager.GetOffer(_id);
            _bonus.gameObject.SetActive(_offer != null);
        }
    }

    public void Setup()
    {
        _count.text = DataStorage.Constants.GetKey("UnityAdsReward");
    }

    public void OnBuyClick()
    {
        Helper.AnaliticsEvent("other", "clickTransaction", _id, 0);

        // Without an initialized store, a click only logs the analytics event.
        if (DataLoader.InApp != null)
        {
            // The offer, which may be null, is stored before the purchase starts so the payment
            // check can read it.
            CmdPayChecker.Offer = _offer;

            ScreenManager.Instance.SwitchScreen("waiting");
            DataLoader.InApp.InitiatePurchase(_id);
        }
    }
}
