// ускорение энергию за гемы
using GameAnalyticsSDK;

internal class CmdEnergyBoost : NetCommand
{
    public CmdEnergyBoost()
    {
    }

    public override string GetUrl()
    {
        return "user/energy/boost";
    }

    public override void DoIt()
    {
        int gemCost = DataStorage.UserProgress.GetEnergyBoostPrice();
        DataStorage.UserRes.DecReal(gemCost, "war", "buy_energy");

        // Energy is set straight to the cap, and the energy timer is pushed five seconds ahead,
        // the same margin the craft timer adds.
        DataStorage.UserRes.Energy = DataStorage.UserProgress.GetEnergyCap();
        DataStorage.UserRes.EnergyTimer = UnixTimeStamp.TimeStamp + 5;
        base.DoIt();
        Helper.AnaliticsEvent("other", "energyBoost");
    }
}
