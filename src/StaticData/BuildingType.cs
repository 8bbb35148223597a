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
        // BuildingView skips its per-frame update for Sawmill to VooDoo; the Smithy and Quarry
        // handling there needs them outside that range.
        Sawmill,
        VooDoo,
        IslandArmory,
        IslandClan,
        ShipPlace3,
        // IslandCanvas takes ColdShip to ArmoryShip as the ship buildings.
        ColdShip,
        ArmoryShip
    }
}
