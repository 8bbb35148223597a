using System.Linq;

/// <summary>
/// Buys the level-up offered after a purchase: the unit becomes the same avatar at the current max
/// hero level, paid with crystals.
/// </summary>
internal class CmdUnitsBoostLevel : NetCommand
{
    private readonly UserData.UserUnit _unit;

    public CmdUnitsBoostLevel(UserData.UserUnit unit) : base()
    {
        _unit = unit;
    }

    public override string GetUrl()
    {
        return "inn/boost/" + _unit.Idx;
    }

    public override void DoIt()
    {
        // The same model the offer window shows: this avatar at the max hero level.
        var level = UserData.UserUnit.GetMaxHeroLevel(false);
        var model = DataStorage.Units.Values.FirstOrDefault(x => x.Avatar == _unit.Model.Avatar && x.Level == level);
        if (model != null)
        {
            DataStorage.UserRes.DecReal(model.PriceCrystals, "shopping", "boost_unit-" + model.Title);
            // A hero gets the five talents of each level it skips, as a level-up would give them.
            if (model.UnitType == StaticData.UnitType.Hero && model.Level > _unit.Model.Level)
                _unit.Talents += 5 * (model.Level - _unit.Model.Level);
            _unit.Model = model;
        }
        base.DoIt();
    }
}
