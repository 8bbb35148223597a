/*
 * Refills a support to full capacity with gold or premium currency, paying per missing charge. The
 * URL's final segment is 2 for premium and 1 for gold.
 */
using utils;

internal class CmdSupportRecharge : NetCommand
{
    private readonly UserData.UserSupport _support;
    private readonly bool _real;

    public CmdSupportRecharge(UserData.UserSupport support, bool real)
    {
        _support = support;
        _real = real;
    }

    public override string GetUrl()
    {
        return "armory/buy/" + _support.Model.ID + (_real ? "/2" : "/1");
    }

    public override void DoIt()
    {
        var model = _support.Model;
        // This must be computed before Count is reset: Capacity 5, Count 2 and RealCost 4 charge 3
        // × 4 = 12.
        var cost = model.Capacity - _support.Count;
        _support.Count = model.Capacity;
        if (_real)
        {
            DataStorage.UserRes.DecReal(cost * model.RealCost, "war", "recharge");
        }
        else
        {
            DataStorage.UserRes.DecGold(cost * model.GoldCost, "war", "recharge");
        }
        base.DoIt();
    }
}
