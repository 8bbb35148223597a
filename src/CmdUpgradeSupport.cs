using System.Linq;

/// <summary>
/// Upgrades an owned support to its next level in the Armory, paid with wood and stone or with
/// crystals, scaled by the next level's Capacity as the Armory screen computes it.
/// </summary>
internal class CmdUpgradeSupport : NetCommand
{
    private readonly SupportModel _model;
    private readonly bool _real;

    public CmdUpgradeSupport(SupportModel model, bool real) : base()
    {
        _model = model;
        _real = real;
    }

    public override string GetUrl()
    {
        // Suffix 2 pays crystals and 1 resources, as the support recharge does.
        return "armory/upgrade/" + _model.ID + (_real ? "/2" : "/1");
    }

    public override void DoIt()
    {
        var next = DataStorage.Supports.Values.FirstOrDefault(x => x.Avatar == _model.Avatar && x.Level == _model.Level + 1);
        var support = DataStorage.UserSupports.FirstOrDefault(x => x.Model.Avatar == _model.Avatar);
        if (next != null && support != null)
        {
            if (_real)
            {
                var b = Helper.RoundToInt(next.Capacity * DataStorage.GetConstant("SupportUpgradeRealCoef", 1f));
                DataStorage.UserRes.DecReal(next.RealCost * b, "war", "upgrade_support-" + next.Title);
            }
            else
            {
                var k = Helper.RoundToInt(next.Capacity * DataStorage.GetConstant("SupportUpgradeResourcesCoef", 1f));
                DataStorage.UserRes.Wood -= next.WoodCost * k;
                DataStorage.UserRes.Stone -= next.StoneCost * k;
            }
            support.Model = next;
            DataStorage.ObjectivesSupportUpgrade(next.Avatar);
        }
        base.DoIt();
    }
}
