namespace StaticData
{
    /// <summary>
    /// Names bag item kinds; Equip is first, so it is 0.
    /// </summary>
    public enum BagItemType
    {
        Equip,
        Potion,
        Pet,
        Quest
    }
}
