/*
 * Names telegraph kinds; None is first, so its value is 0.
 */
namespace StaticData
{
    public enum TelegraphType
    {
        None,
        Self,
        Circle,
        Line,
        Sector
    }
}
