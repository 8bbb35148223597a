/*
 * Buys count potions of one kind for Price × count Real, adds them to the bag, and tracks how many
 * were bought in a daily window.
 */
using System.Linq;

internal class CmdBuyExpPotions : NetCommand
{
    private readonly PotionModel _pot;
    private readonly int _count;

    public CmdBuyExpPotions(PotionModel pot, int count)
        : base()
    {
        _pot = pot;
        _count = count;
    }

    public override string GetUrl()
    {
        return "voodoo/buy/" + _pot.ID + "/" + _count;
    }

    public override void DoIt()
    {
        UserData.UserEquip.Add(StaticData.BagItemType.Potion, _pot.ID, _count);
        DataStorage.UserRes.DecReal(_pot.Price * _count, "shopping", "buy_potion");
        var userPot = DataStorage.UserPotions.FirstOrDefault(x => x.Potion == _pot.ID);
        if (userPot == null)
        {
            userPot = new UserData.UserPotion
            {
                BuyCount = 0,
                Potion = _pot.ID,
                Timer = 0
            };
            DataStorage.UserPotions.Add(userPot);
        }
        // An expired window resets the count, and a new window starts at the first purchase,
        // lasting 24 hours plus 5 seconds.
        if (userPot.Timer < UnixTimeStamp.TimeStamp)
        {
            userPot.BuyCount = 0;
            userPot.Timer = 0;
        }
        if (userPot.Timer == 0)
            userPot.Timer = UnixTimeStamp.TimeStamp + 24 * 60 * 60 + 5;
        // Purchases in one window add up, so buying 3 and then 2 gives a BuyCount of 5.
        userPot.BuyCount += _count;

        base.DoIt();
    }
}
