using StaticData;
using UnityEngine.UI;
using UserData;

/// <summary>
/// Speed-up dialog for a building under construction. OnShow turns the show parameter into a
/// building type, picks that user building and takes its next model for pricing. Update reprices
/// every frame and closes the window once the timer has run out. The buttons either cancel the
/// upgrade after a confirmation or pay real currency for the speed-up.
/// </summary>
internal class SpeedupWindow : GuiScreen
{
    private Text _price;
    private UserBuilding _building;
    private BuildingModel _model;

    protected override void OnStart()
    {
        base.OnStart();
        _price = GetChild<Text>("txt_speed");
    }

    private void Update()
    {

        // Closes when the building timer is 8 or more behind the current timestamp; until then the
        // price keeps updating.
        if (_building.Timer <= UnixTimeStamp.TimeStamp - 8)
            _manager.MoveScreenBack();
        else
        {
            // Cost is 1 plus the remaining time's share of BuildingTime times SpeedUpCost, e.g.
            // 300 left of 600 with SpeedUpCost 10 gives 1 + 5 = 6.
            int cost = 1 + Helper.RoundToInt(((_building.Timer - UnixTimeStamp.TimeStamp) * _model.SpeedUpCost) / (float)_model.BuildingTime);
            _price.text = cost.ToString();
        }
    }

    public override void OnShow()
    {
        base.OnShow();
        _building = UserBuilding.Building((BuildingType)_showParam);
        _model = _building.NextModel;
    }

    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_cancel")
        {
            MessagesController.ShowConfirm(Lang.Get("cancel_upgrade_confirm"), () =>
            {
                new CmdBuildingCancel(_building).DoIt();
                _manager.MoveScreenBack();
            });
        }
        else if (btn.name == "btn_speed_up")
        {
            // The price is recomputed at click time with the same formula, so the charge matches
            // the moment of purchase rather than the last drawn frame.
            int cost = 1 + Helper.RoundToInt(((_building.Timer - UnixTimeStamp.TimeStamp) * _model.SpeedUpCost) / (float)_model.BuildingTime);
            if (DataStorage.UserRes.Real >= cost)
            {
                new CmdBuildingSpeedup(_building, cost).DoIt();
                _manager.MoveScreenBack();
            }
            else
            {
                // Only the real-currency amount is passed; the other three price slots are zero.
                MessagesController.ShowNotEnoughtForPrice(0, 0, 0, cost);
            }
        }
        else
            base.OnBtnClick(btn);
    }

    /// <summary>
    /// Clears the timer, applies the UserRes and UserBuilding parts of a server answer when they
    /// are present, then closes the window.
    /// </summary>
    private void OnCompleteSpeedUp(utils.JSONNode answer)
    {
        _building.Timer = 0;
        if (answer["UserRes"] != null)
        {
            DataStorage.UserRes.Update(answer["UserRes"]);
        }
        if (answer["UserBuilding"] != null)
        {
            _building.Update(answer["UserBuilding"]);
        }
        _manager.MoveScreenBack();
    }
}
