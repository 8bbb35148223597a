/*
 * Offers an energy boost bought with Real currency, refreshing the price text every frame. On buy
 * it shows the not-enough popup when Real is below the price; otherwise it sends the boost only
 * while energy is under the cap and closes the screen either way.
 */
using UnityEngine;
using UnityEngine.UI;

class NotEnoughtEnergy : GuiScreen
{
    Text _price;

    protected override void OnStart()
    {
        base.OnStart();
        _price = GetChild<Text>("txt_real");
        Helper.AnaliticsEvent("other", "energyOffer", string.Empty, 0f);
    }

    void Update()
    {
        _price.text = DataStorage.UserProgress.GetEnergyBoostPrice().ToString();
    }

    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_buy")
        {
            Helper.AnaliticsEvent("other", "energyBuy", string.Empty, 0f);
            var price = DataStorage.UserProgress.GetEnergyBoostPrice();
            if (DataStorage.UserRes.Real < price)
            {
                // The price is passed as the fourth, skull, amount with wood, stone and gold at
                // zero.
                MessagesController.ShowNotEnoughtForPrice(0, 0, 0, price);
            }
            else
            {
                // With energy already at the cap, for example 100 of 100, no boost is sent but the
                // screen still closes.
                if (DataStorage.UserProgress.GetEnergyCap() > DataStorage.UserRes.GetEnergy())
                {
                    new CmdEnergyBoost().DoIt();
                }
                _manager.MoveScreenBack();
            }
        }
        else
        {
            base.OnBtnClick(btn);
        }
    }
}
