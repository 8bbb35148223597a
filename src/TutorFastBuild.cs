/*
 * Tutorial step that upgrades a building when it is below the required level by running a single
 * CmdBuildingUpgrade, so a building two or more levels short still gets only one upgrade command.
 */
using UnityEngine;

internal class TutorFastBuild : TutorAction
{
    private readonly int _level;
    private readonly StaticData.BuildingType _building;

    public TutorFastBuild(utils.JSONNode node)
    {
        _level = node.GetInt("Level", 0);
        _building = node.GetEnum("Building", StaticData.BuildingType.None);
    }

    public override void DoStart()
    {
        base.DoStart();
        var buld = UserData.UserBuilding.Building(_building);
        if (buld.Model.Level < _level)
            new CmdBuildingUpgrade(buld, true).DoIt();
    }
}
