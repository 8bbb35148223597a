namespace StaticData
{
    /// <summary>
    /// Names unit kinds; None is first, so its value is 0.
    /// </summary>
    public enum UnitType
    {
        None,
        Any,
        Hero,
        Fighter,
        Tank,
        Range,
        DamageDealer
    }
}
