/*
 * Offers one more worker for crystals, showing its price from constants and the current count out
 * of four.
 */
using UnityEngine.UI;

internal class WorkerWindow : GuiScreen
{
    private Text _price;
    private Text _count;

    protected override void OnStart()
    {
        base.OnStart();
        _price = GetChild<Text>("txt_real");
        _count = GetChild<Text>("txt_worker_val");
    }

    public override void OnShow()
    {
        base.OnShow();
        // The price text is set only for 1 to 3 workers, from WorkerPrice2 to WorkerPrice4; at any
        // other count it keeps its previous text.
        if (DataStorage.UserRes.Workers == 1)
            _price.text = (string) DataStorage.Constants["WorkerPrice2"];
        else if (DataStorage.UserRes.Workers == 2)
            _price.text = (string) DataStorage.Constants["WorkerPrice3"];
        else if (DataStorage.UserRes.Workers == 3)
            _price.text = (string) DataStorage.Constants["WorkerPrice4"];
        _count.text = DataStorage.UserRes.Workers + "/4";
    }

    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_skull")
        {
            // The price is parsed back from the displayed text. After buying, the window closes at
            // four workers, or OnShow runs again to show the next price.
            var price = Helper.Parse(_price.text);
            if (price > DataStorage.UserRes.Real)
                MessagesController.ShowNotEnoughtForPrice(0, 0, 0, price);
            else
            {
                new CmdBuyWorker(price).DoIt();
                if (DataStorage.UserRes.Workers >= 4)
                    _manager.MoveScreenBack();
                else
                    OnShow();
            }
        }
        else
            base.OnBtnClick(btn);
    }
}
