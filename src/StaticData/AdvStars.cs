namespace StaticData
{
    /// <summary>
    /// Stars won on an adventure. The values count: DataStorage adds them to a star total,
    /// EncounterInfoItem lights (int)(Stars + 1) &gt; 1/2/3 toggles, and the code compares and
    /// increments them in this order.
    /// </summary>
    public enum AdvStars
    {
        None = 0,
        First = 1,
        Second = 2,
        Third = 3,
        Fourth = 4
    }
}
