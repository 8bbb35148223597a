/*
 * Names shop kinds: None is 0 and InnSoldiers is 1.
 */
namespace StaticData
{
    public enum ShopType
    {
        None,
        InnSoldiers
    }
}
