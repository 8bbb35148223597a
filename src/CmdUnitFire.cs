/// <summary>
/// Dismisses a unit. Its worn items stay in the bag, where they count as unequipped again.
/// </summary>
internal class CmdUnitFire : NetCommand
{
    private readonly UserData.UserUnit _unit;

    public CmdUnitFire(UserData.UserUnit unit) : base()
    {
        _unit = unit;
    }

    public override string GetUrl()
    {
        return "inn/fire/" + _unit.Idx;
    }

    public override void DoIt()
    {
        DataStorage.UserUnits.Remove(_unit);
        base.DoIt();
    }
}
