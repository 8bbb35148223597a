// расширение рюкзака за гемы
internal class CmdEnlargeInventory : NetCommand
{
    public CmdEnlargeInventory()
    {
    }

    public override string GetUrl()
    {
        return "equip/enlarge";
    }

    public override void DoIt()
    {
        int enlargeVal = Helper.Parse((string)DataStorage.Constants["InventoryEnlargeCount"]);
        // The number of enlargements already bought is the extra capacity divided by the step.
        int curEnlargeCount = (DataStorage.UserRes.Inventory - Helper.Parse((string)DataStorage.Constants["InventoryStartCapacity"])) / enlargeVal;
        // The cost is the base doubled per enlargement already bought; with none bought the
        // product is 0, so the plain base is charged. For example, with start 20, step 5 and base
        // 10: at 20 slots it costs 10, at 25 it costs 20, at 30 it costs 40.
        int cost = Helper.Parse((string)DataStorage.Constants["InventoryUpgradeCost"])*2 * curEnlargeCount;
        if (cost == 0)
            cost = Helper.Parse((string)DataStorage.Constants["InventoryUpgradeCost"]);
        DataStorage.UserRes.DecReal(cost, "shopping", "buy_inventory");
        DataStorage.UserRes.Inventory += enlargeVal;
        base.DoIt();
    }
}
