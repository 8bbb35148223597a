using System.Linq;

/// <summary>
/// Raises a unit that stands at its tier cap (a level that is a multiple of 10, experience full) to
/// the next level, paid with crystals or gold at the next level's price.
/// </summary>
internal class CmdUnitUpgrade : NetCommand
{
    private readonly UserData.UserUnit _unit;
    private readonly bool _real;

    public CmdUnitUpgrade(UserData.UserUnit unit, bool real) : base()
    {
        _unit = unit;
        _real = real;
    }

    public override string GetUrl()
    {
        // Suffix 2 pays crystals and 1 gold, as the building upgrade does.
        return "voodoo/upgrade/" + _unit.Idx + (_real ? "/2" : "/1");
    }

    public override void DoIt()
    {
        var model = _unit.Model;
        var next = DataStorage.Units.Values.FirstOrDefault(x => x.Avatar == model.Avatar && x.Level == model.Level + 1);
        if (next != null)
        {
            if (_real)
                DataStorage.UserRes.DecReal(next.PriceCrystals, "shopping", "upgrade_unit-" + next.Title);
            else
                DataStorage.UserRes.DecGold(next.PriceGold, "shopping", "upgrade_unit-" + next.Title);

            // The full experience of the capped level is used up, as in a level-up by potion.
            DataStorage.ObjectivesAddLevelup(model.Avatar);
            _unit.Exp -= model.ExpLevel;
            if (_unit.Exp < 0)
                _unit.Exp = 0;
            _unit.Model = next;
            if (next.UnitType == StaticData.UnitType.Hero)
                _unit.Talents += 5;
        }
        base.DoIt();
    }
}
