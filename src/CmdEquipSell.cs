// продажа вещи
internal class CmdEquipSell : NetCommand
{
    private readonly UserData.UserEquip _equip;

    public CmdEquipSell(UserData.UserEquip equip)
    {
        _equip = equip;
    }

    public override string GetUrl()
    {
        // The ID segment comes from the model that matches Type; any type other than Equip or
        // Potion is read as a pet.
        return _equip.Type == StaticData.BagItemType.Equip
                   ? "equip/sell/" + _equip.Type + "/" + _equip.Equip.ID
                   : _equip.Type == StaticData.BagItemType.Potion
                         ? "equip/sell/" + _equip.Type + "/" + _equip.Potion.ID
                         : "equip/sell/" + _equip.Type + "/" + _equip.Pet.ID;
    }

    public override void DoIt()
    {
        // The entry object stays readable after it leaves the inventory, so its model still
        // supplies the sell price below.
        _equip.Count--;
        if (_equip.Count <= 0)
            DataStorage.Inventory.Remove(_equip);

        // Each sale grants one unit's SellPrice in gold; a type matching none of the three
        // branches grants nothing.
        if (_equip.Type == StaticData.BagItemType.Equip)
            DataStorage.GainReward(StaticData.RewardType.Gold, _equip.Equip.SellPrice, "sell_equip", "equip");
        else if (_equip.Type == StaticData.BagItemType.Potion)
            DataStorage.GainReward(StaticData.RewardType.Gold, _equip.Potion.SellPrice, "sell_equip", "potion");
        else if (_equip.Type == StaticData.BagItemType.Pet)
            DataStorage.GainReward(StaticData.RewardType.Gold, _equip.Pet.SellPrice, "sell_equip", "pet");

        base.DoIt();
    }
}
