/*
 * Cancels a building's pending upgrade. It refunds half of each of the next level's wood, stone
 * and gold costs, clears the timer and refreshes local notifications.
 */
using System;

internal class CmdBuildingCancel : NetCommand
{
    private readonly UserData.UserBuilding _building;

    public CmdBuildingCancel(UserData.UserBuilding building)
        : base()
    {
        _building = building;
    }

    public override void DoIt()
    {
        var nextModel = _building.NextModel;
        // Integer division rounds the refund down, so a WoodCost of 25 refunds 12, and a cost of 1
        // refunds 0.
        DataStorage.GainReward(StaticData.RewardType.Wood, nextModel.WoodCost / 2, "island", "cancel_upgrade-" + nextModel.Type);
        DataStorage.GainReward(StaticData.RewardType.Stone, nextModel.StoneCost / 2, "island", "cancel_upgrade-" + nextModel.Type);
        DataStorage.GainReward(StaticData.RewardType.Gold, nextModel.GoldCost / 2, "island", "cancel_upgrade-" + nextModel.Type);
        _building.Timer = 0;
        DataLoader.UpdateLocalNotifs();
        base.DoIt();
    }

	public override string GetUrl()
	{
        return "user/buildings/cancel/" + _building.Model.ID;
	}
}
