/*
 * Buys pets for premium currency. DoIt charges GetCraftBuyPrice(_num) and adds the pet to the bag
 * before base.DoIt. A second copy is added only when _num is 2; any other _num adds a single pet.
 */
using utils;

internal class CmdPetBuy : NetCommand
{
    private readonly int _num;
    private readonly PetModel _source;

    public CmdPetBuy(PetModel source, int num)
    {
        _source = source;
        _num = num;
    }

    public override string GetUrl()
    {
        return "pets/buy/" + _source.ID + "/" + _num;
    }

    public override void DoIt()
    {
        int price = _source.GetCraftBuyPrice(_num);
        DataStorage.UserRes.DecReal(price, "shopping", "buy_pet-" + _source.Title);
        UserData.UserEquip.Add(StaticData.BagItemType.Pet, _source.ID, 1);
        if (_num == 2)
        {
            UserData.UserEquip.Add(StaticData.BagItemType.Pet, _source.ID, 1);
        }
        base.DoIt();
    }
}
