// сбор ресурсов с добывающих зданий
using System;

internal class CmdGatherRes : NetCommand
{
    private readonly UserData.UserBuilding _building;

    public CmdGatherRes(UserData.UserBuilding building)
    {
        _building = building;
    }

    public override string GetUrl()
    {
        return "user/res/gather/" + _building.Model.ID;
    }

    public override void DoIt()
    {
        StaticData.BuildingModel warehouse = UserData.UserBuilding.WareHouse;
        int free;
        // Free space is warehouse capacity minus current stock; any building that is not a Quarry
        // is treated as wood here.
        if (_building.Model.Type == StaticData.BuildingType.Quarry)
            free = warehouse.CapacityStone - DataStorage.UserRes.Stone;
        else
            free = warehouse.CapacityWood - DataStorage.UserRes.Wood;

        if (free > 0)
        {
            int cur;
            if (_building.Model.Type == StaticData.BuildingType.Quarry)
            {
                cur = DataStorage.UserRes.MineStone;
				// The catch-up uses a strict <, so nothing is added until more than one full
				// period has passed. For example, with period 60, amount 10 and the timer 150 s
				// behind: 2 portions add 20, and the timer advances 120 s, keeping the 30 s
				// remainder.
				if (DataStorage.UserRes.StoneTimer + _building.Model.ProductionPeriod < UnixTimeStamp.TimeStamp)
				{ // автозаполнение, но сохранение странности сразу посчитанного заполнения
					int fillPortions = (UnixTimeStamp.TimeStamp - DataStorage.UserRes.StoneTimer) / _building.Model.ProductionPeriod;
					cur += _building.Model.ProductionAmount * fillPortions;
					DataStorage.UserRes.StoneTimer += fillPortions * _building.Model.ProductionPeriod;
				}
                // The buffer is capped at the building's capacity, then only what fits is moved. A
                // buffer of 40 with 15 free moves 15 and leaves 25 in MineStone.
                cur = Math.Min(cur, _building.Model.CapacityStone);
                int add = Math.Min(cur, free);
        // Stone is reported in the second argument of ObjectivesAddResources, wood in the first.
        DataStorage.ObjectivesAddResources (0, add, 0);
                DataStorage.UserRes.Stone += add;
                DataStorage.UserRes.MineStone = cur - add;
            }
            else
            {
                cur = DataStorage.UserRes.MineWood;
				if (DataStorage.UserRes.WoodTimer + _building.Model.ProductionPeriod < UnixTimeStamp.TimeStamp)
				{ // автозаполнение, но сохранение странности сразу посчитанного заполнения
					int fillPortions = (UnixTimeStamp.TimeStamp - DataStorage.UserRes.WoodTimer) / _building.Model.ProductionPeriod;
					cur += _building.Model.ProductionAmount * fillPortions;
					DataStorage.UserRes.WoodTimer += fillPortions * _building.Model.ProductionPeriod;
				}
                cur = Math.Min(cur, _building.Model.CapacityWood);
                int add = Math.Min(cur, free);
        DataStorage.ObjectivesAddResources (add, 0, 0);
                DataStorage.UserRes.Wood += add;
                DataStorage.UserRes.MineWood = cur - add;
            }
        } else if (_building.Model.Type == StaticData.BuildingType.Quarry && DataStorage.UserRes.MineStone == 0)
        { // магии новых странных времен :)
            // With the warehouse full, an empty buffer is seeded with one ProductionAmount and its
            // timer advanced one period; a non-empty buffer is left alone.
            DataStorage.UserRes.MineStone = _building.Model.ProductionAmount;
            DataStorage.UserRes.StoneTimer += _building.Model.ProductionPeriod;
        } else if (_building.Model.Type == StaticData.BuildingType.Sawmill && DataStorage.UserRes.MineWood == 0)
        {
            DataStorage.UserRes.MineWood = _building.Model.ProductionAmount;
            DataStorage.UserRes.WoodTimer += _building.Model.ProductionPeriod;
        }
        // Local notifications are refreshed after every gather, whichever branch ran.
        DataLoader.UpdateLocalNotifs();

        base.DoIt();
    }
}
