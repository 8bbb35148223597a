/*
 * Reward popup for the garbage item whose Place equals the screen parameter. OnShow shows its
 * reward and chooses between the active and the greyed collect button. The active button runs
 * CmdCollectGarbage and closes the popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using StaticData;


class GarbageRewardWindow : GuiScreen
{
    private RewardItem _item;
    private Button _reward;
    private Button _rewardGray;

    protected override void OnStart()
    {
        base.OnStart();

        _item = GetChild<RewardItem>("item");
        _rewardGray = Helper.GetChild<Button>(gameObject, "btn_collect_disable");
        _reward = Helper.GetChild<Button>(gameObject, "btn_collect");
    }

    public override void OnShow()
    {
        base.OnShow();

        UserData.UserGarbage garbage = DataStorage.Garbages.Find(x => x.Place == _showParam);
        // If no garbage sits at that place, the popup closes at once.
        if (garbage == null)
        {
            _manager.MoveScreenBack();
            return;
        }

        bool notEnoughtSpace = false;
        // Only Stone and Wood are checked against warehouse capacity, with (int)Type - 1 as the
        // resource index; reaching capacity exactly already counts as full.
        if (garbage.Type == RewardType.Stone || garbage.Type == RewardType.Wood)
        {
            BuildingModel building = UserData.UserBuilding.WareHouse;
            long ownedResources = DataStorage.UserRes.GetResources((int)garbage.Type - 1);
            long capacity = building.GetCapacity((int)garbage.Type - 1);
            notEnoughtSpace = ownedResources >= capacity;
        }

        _reward.gameObject.SetActive(!notEnoughtSpace);
        _rewardGray.gameObject.SetActive(notEnoughtSpace);

        _item.Setup(garbage.Type, garbage.Value, true);
    }

    public override void OnBtnClick(Button btn)
    {
        // Any message on screen is hidden first, whichever button was pressed.
        MessagesController.Hide();
        if (btn.name == "btn_collect")
        {
            UserData.UserGarbage garbage = DataStorage.Garbages.Find(x => x.Place == _showParam);
            new CmdCollectGarbage(garbage).DoIt();

            _manager.MoveScreenBack();
        }
        else if (btn.name == "btn_collect_disable")
        {
            // The greyed button only shows the free-storage message, for 3 seconds.
            MessagesController.ShowMessage(Lang.Get("msg_free_storage"), 3f);
        }
        else
        {
            base.OnBtnClick(btn);
        }
        
    }

}
