/*
 * Lists three battle difficulties, numbered 0 to 2 from Easy upward.
 */
namespace StaticData
{
    public enum BattleDiff
    {
        Easy,
        Normal,
        Hard
    }
}
