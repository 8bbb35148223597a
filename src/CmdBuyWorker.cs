/// <summary>
/// Adds one worker after charging the given price through DecReal, then runs the base DoIt for
/// "user/buildings/buyworker".
/// </summary>
internal class CmdBuyWorker : NetCommand
{
    private readonly int _price;

    public CmdBuyWorker(int price)
        : base()
    {
        _price = price;
    }

    public override string GetUrl()
    {
        return "user/buildings/buyworker";
    }

    public override void DoIt()
    {
        DataStorage.UserRes.DecReal(_price, "island", "buy_worker");
        DataStorage.UserRes.Workers++;
        base.DoIt();
    }
}
