/*
 * Names pet kinds; the only member, Default, has the value 0.
 */
namespace StaticData
{
    public enum PetType
    {
        Default
    }
}
