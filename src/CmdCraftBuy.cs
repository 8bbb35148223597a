// покупка вещей за золото у кузнеца
internal class CmdCraftBuy : NetCommand
{
    private readonly int _num;
    private readonly EquipModel _source;

    public CmdCraftBuy(EquipModel source, int num)
    {
        _source = source;
        _num = num;
    }

    public override string GetUrl()
    {
        return "equip/buy/" + _source.ID + "/" + _num;
    }

    public override void DoIt()
    {
        // GetCraftBuyPrice prices the whole purchase from num, and the URL carries the same num.
        var price = _source.GetCraftBuyPrice(_num);
        DataStorage.UserRes.DecGold(price, "shopping", "buy_equip-" + _source.Title);
        UserData.UserEquip.Add(StaticData.BagItemType.Equip, _source.ID, 1, true);
        // Only num equal to 2 adds a second copy; every other value grants one item.
        if (_num == 2)
            UserData.UserEquip.Add(StaticData.BagItemType.Equip, _source.ID, 1, true);

        base.DoIt();
    }
}
