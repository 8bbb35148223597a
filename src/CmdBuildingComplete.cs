/*
 * Finishes a timed building upgrade by moving the building to its next model and applying that
 * level's objectives, experience, armory supports and achievement counters.
 */
using System;

internal class CmdBuildingComplete : NetCommand
{
    private readonly int _oldId;
    private readonly UserData.UserBuilding _building;

    public CmdBuildingComplete(UserData.UserBuilding building) : base()
    {
        _building = building;
        // The old ID is kept because DoIt replaces Model, and the URL must name the level being
        // upgraded from.
        _oldId = _building.Model.ID;
    }

	public override string GetUrl()
	{
		return "user/buildings/" + _oldId + "/upgrade-by-timer";
	}

    public override void DoIt()
    {
        // After this swap, every line below reads the new level's model, so Type and Level checks
        // match the finished upgrade.
        _building.Model = _building.NextModel;
        DataStorage.ObjectivesBuildingUpgrade(_building.Model.ID);
        DataStorage.UserProgress.GainExp(_building.Model.PlayerExp);
        _building.Timer = 0;


        // Reaching a new Armory level can unlock or upgrade supports.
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

}
