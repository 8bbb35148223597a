/*
 * Lists objective kinds; None is 0, followed by thirteen named objectives in order.
 */
namespace StaticData
{
    public enum ObjectivesType
    {
        None,
        Building,
        Craft,
        Equip,
        Feed,
        Kill,
        Levelup,
        Potions,
        Real,
        ResourceWood,
        ResourceStone,
        ResourceGold,
        Support,
        SupportUpg
    }
}
