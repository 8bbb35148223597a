/*
 * Names support classes; the only member, TargetCast, has value 0.
 */
namespace StaticData
{
    public enum SupportClass
    {
        TargetCast
    }
}
