/*
 * Crafts a new pet from a stack of an existing one. DoIt takes three from the stack and drops the
 * stack from the inventory at zero or below. It then charges the new pet's gold price and queues a
 * pet craft before base.DoIt.
 */
using utils;

internal class CmdPetUpgrade : NetCommand
{
    private UserData.UserEquip _source;
    private PetModel _newPet;

    public CmdPetUpgrade(UserData.UserEquip source, PetModel pet)
    {
        _source = source;
        _newPet = pet;
    }

    public override string GetUrl()
    {
        return "craft/create/Pet/" + _source.Pet.ID;
    }

    public override void DoIt()
    {
        _source.Count -= 3;
        if (_source.Count <= 0)
        {
            DataStorage.Inventory.Remove(_source);
        }
        DataStorage.UserRes.DecGold(_newPet.PriceGold, "island", "crafting-" + _newPet.Title);
        // The finish time is five beyond CraftTimer: with now T and CraftTimer 60, the timer is T
        // + 65.
        var craft = new UserData.UserCraft
        {
            Item = _newPet.ID,
            Timer = UnixTimeStamp.TimeStamp + _newPet.CraftTimer + 5,
            Type = StaticData.CraftType.Pet
        };
        DataStorage.Crafts.Add(craft);
        base.DoIt();
    }
}
