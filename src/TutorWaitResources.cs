/*
 * Waits until the player can afford a configured building or unit. DoStart finds the first
 * building of the given type and level and the first unit with the given avatar and level.
 * IsFinished then checks their costs against the user's resources.
 */
using System.Linq;
using utils;
using StaticData;

class TutorWaitResources : TutorAction
{
    private readonly BuildingType _buildingType;
    private readonly int _level;
    private readonly int _unitAvatar;
    
    private BuildingModel _building;
    private UnitModel _unit;

    public TutorWaitResources(JSONNode node)
    {
        _buildingType = node.GetEnum<BuildingType>("BuildingType", BuildingType.None);
        _level = node.GetInt("Level", 0);
        _unitAvatar = node.GetInt("Unit", 0);
    }

    public override void DoStart()
    {
        base.DoStart();
        _building = DataStorage.Buildings.Values.FirstOrDefault(x => x.Type == _buildingType && x.Level == _level);
        _unit = DataStorage.Units.Values.FirstOrDefault(x => x.Avatar == _unitAvatar && x.Level == _level);
    }

    public override bool IsFinished()
    {
        // The building takes priority; the unit's gold price is checked only when no building
        // matched.
        if (_building != null)
            return DataStorage.UserRes.HaveResources(_building.WoodCost, _building.StoneCost, _building.GoldCost, 0);
        if (_unit != null)
            return DataStorage.UserRes.HaveResources(0, 0, _unit.PriceGold, 0);

        // With neither found, the step finishes at once.
        return true;
    }
}
