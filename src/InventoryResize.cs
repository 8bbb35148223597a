/*
 * A standalone screen for enlarging inventory capacity. OnShow fills in the used/capacity text,
 * the enlargement amount and the price, and the yes buttons pay and return to the previous screen.
 * The price formula has the same shape as the inventory screen's, but the click handler reads its
 * constants through DataStorage.GetConstant instead of parsing them.
 */
using UnityEngine;
using UnityEngine.UI;

class InventoryResize : GuiScreen
{
    private Text _resizePrice;
    private Text _resizeVal;
    private Text _resizeCapacity;

    protected override void OnStart()
    {
        base.OnStart();
        this._resizePrice = this.GetChild<Text>("txt_price_val");
        this._resizeVal = this.GetChild<Text>("txt_buy");
        this._resizeCapacity = this.GetChild<Text>("txt_capacity_resize");
    }

    public override void OnShow()
    {
        base.OnShow();
        var itemCount = DataStorage.CountUnequipedItems();
        this._resizeCapacity.text = itemCount + "/" + DataStorage.UserRes.Inventory;
        this._resizeVal.text = string.Format(Lang.Get("inventory_resize"), DataStorage.Constants["InventoryEnlargeCount"]);
        int countEnlarge = (DataStorage.UserRes.Inventory - Helper.Parse(DataStorage.Constants["InventoryStartCapacity"])) / Helper.Parse(DataStorage.Constants["InventoryEnlargeCount"]);
        int price = Helper.Parse(DataStorage.Constants["InventoryUpgradeCost"]) * (2 * countEnlarge);
        if (price == 0)
            price = Helper.Parse(DataStorage.Constants["InventoryUpgradeCost"]);
        this._resizePrice.text = price.ToString();
    }

    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_yes" || btn.name == "btn_over_yes")
        {
            // The price is recomputed when the button is clicked. If funds are short, the
            // not-enough message shows and the screen stays open.
            int countEnlarge = (DataStorage.UserRes.Inventory - DataStorage.GetConstant("InventoryStartCapacity", 15)) / DataStorage.GetConstant("InventoryEnlargeCount", 3);
            int price = DataStorage.GetConstant("InventoryUpgradeCost", 2) * (2 * countEnlarge);
            if (price == 0)
                price = DataStorage.GetConstant("InventoryUpgradeCost", 5);
            if (DataStorage.UserRes.Real < price)
            {
                MessagesController.ShowNotEnoughtForPrice(0, 0, 0, price);
                return;
            }
            new CmdEnlargeInventory().DoIt();
            this._manager.MoveScreenBack();
        }
        else
        {
            base.OnBtnClick(btn);
        }
    }
}
