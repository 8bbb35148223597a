namespace StaticData
{
    /// <summary>
    /// Building kinds. Screens carry the value as an int, with 0 meaning no building.
    /// </summary>
    public enum BuildingType
    {
        None = 0,
        WareHouse = 1,
        // UpgradeWindow opens the main building by the value 2.
        Main = 2,
        Quarry,
        Smithy,
        Armory,
        Inn,
        Tavern,
        Camp,
        Port,
        // BuildingView skips its per-frame update for Sawmill to VooDoo, yet handles the Sawmill's
        // gather button there: VooDoo comes first, so that range is empty.
        VooDoo,
        Sawmill,
        IslandArmory,
        IslandClan,
        ShipPlace3,
        // IslandCanvas takes ColdShip to ArmoryShip as the ship buildings.
        ColdShip,
        ArmoryShip
    }
}
