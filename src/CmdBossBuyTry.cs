/// <summary>
/// Buys one more big-boss try, either by watching an ad, at the discounted price, or at the full
/// price.
/// </summary>
internal class CmdBossBuyTry : NetCommand
{
    private readonly bool _vad;
    private readonly bool _discount;

    public CmdBossBuyTry(bool vad) : base()
    {
        _vad = vad;
        // The discount choice is made once, at construction, so the URL and the charge in DoIt
        // agree even if TryWithDiscount changes in between.
        _discount = DataStorage.UserBoss.TryWithDiscount > 0;
    }

    public override string GetPostData()
    {
        return string.Empty;
    }

	public override string GetUrl()
	{
        if (_vad)
            return "bigboss/tries/view-ads";

        if (_discount)
            return "bigboss/tries/buy-at-discount";

        return "bigboss/tries/buy";
	}

    public override void DoIt()
    {
        DataStorage.UserBoss.Try++;
        if (_discount)
        {
            DataStorage.UserBoss.TryWithDiscount--;
        }
        // The ad path charges nothing. Otherwise the discount cost or the full cost is charged,
        // matching the URL that was picked.
        if (!_vad) DataStorage.UserRes.DecReal(
            _discount ? DataStorage.UserBoss.Boss.TryWithDiscountCost : DataStorage.UserBoss.Boss.TryCost, 
            "war", "boss_try");
        base.DoIt();
    }
}
