/*
 * Fills a recharge popup with prices for topping up a support: the number of missing charges times
 * the real cost, and, when the gold label exists, times the gold cost with a gold icon.
 */
using UnityEngine;
using UnityEngine.UI;

class SupportRechargePopup : ExtMonoBeh
{
    private Text _goldPrice;
    private Image _goldIcon;
    private Text _realPrice;

    void Awake()
    {
        // Skips the lookups when they were already done, so a second Awake keeps the existing
        // references.
        if (_goldPrice != null)
            return;

        _goldPrice = Helper.GetChild<Text>(gameObject, "txt_gold");
        _realPrice = Helper.GetChild<Text>(gameObject, "txt_real");
        _goldIcon = Helper.GetChild<Image>(gameObject, "gold");
    }

    public UserData.UserSupport Support { get; private set; }

    public void Setup(UserData.UserSupport support)
    {
        Support = support;
        var support_model = Support.Model;
       
        // Prices are only written while the popup is visible, so a Setup on a hidden popup stores
        // Support but leaves old labels. Example: capacity 5, count 2, real cost 10 gives a real
        // price of 3 * 10 = 30.
        if (Visible)
        {

            var count = support_model.Capacity - Support.Count;
            _realPrice.text = (count * support_model.RealCost).ToString();
            if (_goldPrice != null)
            {
                _goldIcon.sprite = ResourcesStorage.GetSprite("GUI/Resources/gold");
                _goldPrice.text = (count * support_model.GoldCost).ToString();
            }
        }
    }
}
