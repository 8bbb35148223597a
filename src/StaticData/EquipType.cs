namespace StaticData
{
    /// <summary>
    /// Equipment slot. The value is the slot number sent to the server by CmdUnitEquip: 1 main
    /// hand, 3 armor, 4 pet; the UI's off-hand slot 2 holds the pet and is sent as 4.
    /// </summary>
    public enum EquipType
    {
        None = 0,
        MainHand = 1,
        OffHand = 2,
        Armor = 3,
        Pet = 4
    }
}
