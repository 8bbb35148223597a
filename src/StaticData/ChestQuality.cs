namespace StaticData
{
    /// <summary>
    /// Chest quality. Values go from 0 to 5: AdventureInfo indexes a six-colour table by it and
    /// adds star counts to Common, and the shark's feed level is cast to it.
    /// </summary>
    public enum ChestQuality
    {
        Casual = 0,
        Common = 1
    }
}
