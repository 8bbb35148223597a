/*
 * Lists Fraction values; None is first, so a default value reads None.
 */
namespace StaticData
{
    public enum Fraction
    {
        None,
        Pirat,
        Egyptian,
        Robot
    }
}
