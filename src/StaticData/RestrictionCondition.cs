/*
 * Names two comparisons: LessThan is 0 and GreaterThan is 1.
 */
namespace StaticData
{
    public enum RestrictionCondition
    {
        LessThan,
        GreaterThan
    }
}
