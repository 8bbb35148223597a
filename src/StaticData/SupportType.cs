/*
 * Names support kinds; None is first, so its value is 0.
 */
namespace StaticData
{
    public enum SupportType
    {
        None,
        Artillery,
        Unitspawn
    }
}
