/*
 * Finishes a building upgrade at once for Real, charging the client's remaining price first. When
 * the server answers, the charge is corrected to the server's price. Apart from the charge, the
 * effect matches CmdBuildingComplete: next model, objectives, experience, supports, achievements
 * and notifications.
 */
using System;

internal class CmdBuildingSpeedup : NetCommand
{
    private readonly int _oldId;
    private readonly UserData.UserBuilding _building;
    private readonly int _remain;
    public CmdBuildingSpeedup(UserData.UserBuilding building, int remain) : base()
    {
        _building = building;
        // The old ID is captured before DoIt swaps the model, and the URL uses it.
        _oldId = _building.Model.ID;
        _remain = remain;
    }

    public override void DoIt()
    {
        _building.Model = _building.NextModel;
        DataStorage.ObjectivesBuildingUpgrade(_building.Model.ID);
        DataStorage.UserProgress.GainExp(_building.Model.PlayerExp);
        // This first charge uses the client's price estimate, _remain.
        DataStorage.UserRes.DecReal(_remain, "island", "speedup_building-" + _building.Model.Type);
        _building.Timer = 0;
        if (_building.Model.Type == StaticData.BuildingType.Armory) CmdBuildingUpgrade.AddNewUserSupports(_building.Model.Level);
        if (_building.Model.Type == StaticData.BuildingType.Main)
        {
            var achiev = DataStorage.UserAchievs.Find(x => x.Model.Type == "UpgradeTownHall");
            if (achiev != null) achiev.Value++;
        }
        if (_building.Model.Type == StaticData.BuildingType.Inn)
        {
            var achiev = DataStorage.UserAchievs.Find(x => x.Model.Type == "UpgradeTavern");
            if (achiev != null) achiev.Value++;
        }

        DataLoader.UpdateLocalNotifs();
        base.DoIt();
    }

    public override string GetUrl()
	{
		return "user/buildings/speedup/" + _oldId;
	}

    public override bool OnComplete(utils.JSONNode answer, utils.JSONArray errors)
    {
        // A missing Price reads as 0, which skips the correction.
        var serverDelta = answer.GetInt("Price", 0);

        // Only the difference is charged. With _remain 10 and a server price of 12, another 2 is
        // taken. With a server price of 8, DecReal gets -2.
        if (serverDelta > 0 && serverDelta != _remain)
        {
            Helper.Log("SpeedUp server price: " + serverDelta + " (" + (_remain - serverDelta) + ")");
            DataStorage.UserRes.DecReal(serverDelta - _remain, "island", "speedup_building-" + _building.Model.Type);
        }
        return base.OnComplete(answer, errors);
    }
}
