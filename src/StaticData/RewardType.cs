namespace StaticData
{
    public enum RewardType
    {
        None = 0,
        // Wood, Stone and Gold are resource slots 0, 1 and 2 plus one: callers pass
        // (int)type - 1 to UserRes.GetResources and BuildingModel.GetCapacity.
        Wood = 1,
        Stone = 2,
        Gold = 3,
        Real,
        Exp,
        Energy,
        Feed,
        Equip,
        Potion,
        Pet,
        Unit,
        Support,
        Task,
        Chest,
        ObjectivePoint
    }
}
