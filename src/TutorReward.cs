/*
 * Tutorial step that grants fixed resources on start. Wood and stone are added and capped at the
 * warehouse capacity, while gold and real currency go through DataStorage.GainReward.
 */
using utils;

class TutorReward : TutorAction
{
    private readonly int _wood;
    private readonly int _stone;
    private readonly int _gold;
    private readonly int _real;

    public TutorReward(JSONNode node)
    {
        _wood = node.GetInt("Wood");
        _stone = node.GetInt("Stone");
        _gold = node.GetInt("Gold");
        _real = node.GetInt("Real");
    }

    public override void DoStart()
    {
        base.DoStart();
        StaticData.BuildingModel warehouse = UserData.UserBuilding.WareHouse;
        // Example: 900 wood plus a reward of 200, with a capacity of 1000, is stored as 1000.
        DataStorage.UserRes.Wood = System.Math.Min(DataStorage.UserRes.Wood + _wood, warehouse.CapacityWood);
        DataStorage.UserRes.Stone = System.Math.Min(DataStorage.UserRes.Stone + _stone, warehouse.CapacityStone);
        DataStorage.GainReward(StaticData.RewardType.Gold, _gold);
        DataStorage.GainReward(StaticData.RewardType.Real, _real);
    }
}
