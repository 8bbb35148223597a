/*
 * Names roles in a big boss crew; None is 0.
 */
namespace StaticData
{
    public enum BigBossCrewType
    {
        None,
        Boss,
        Minion
    }
}
