/*
 * Names crew member kinds; None is first and so is 0.
 */
namespace StaticData
{
    public enum CrewType
    {
        None,
        Unit,
        Support,
        Hero,
        Trap
    }
}
