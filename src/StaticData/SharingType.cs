/*
 * Names sharing kinds; None is first, so its value is 0.
 */
namespace StaticData
{
    public enum SharingType
    {
        None,
        LevelUp,
        Adventure,
        Division,
        Unit
    }
}
