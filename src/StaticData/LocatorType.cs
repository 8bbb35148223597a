namespace StaticData
{
    // Only read into SupportModel.Locator; no member is named anywhere.
    public enum LocatorType
    {
    }
}
