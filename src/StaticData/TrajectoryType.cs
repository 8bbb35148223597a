/*
 * Names two trajectories: Direct is 0 and Indirect is 1.
 */
namespace StaticData
{
    public enum TrajectoryType
    {
        Direct,
        Indirect
    }
}
