/*
 * Moves a unit or a support off its ship into reserve by setting its Ship to 0. Whichever of _unit
 * and _support the constructor set decides both the URL and the field that is cleared.
 */
using utils;

internal class CmdShipCrewReserv : NetCommand
{
    private readonly UserData.UserUnit _unit;
    private readonly UserData.UserSupport _support;

    public CmdShipCrewReserv(UserData.UserUnit unit)
    {
        _unit = unit;
    }

    public CmdShipCrewReserv(UserData.UserSupport support)
    {
       _support = support;
    }

    public override string GetUrl()
    {
        if (_unit != null)
        {
            return "crew/reserve/unit/" + _unit.Idx;
        }
        return "crew/reserve/support/" + _support.Model.ID;
    }

    public override void DoIt()
    {
        if (_unit != null)
        {
            _unit.Ship = 0;
        }
        else
        {
            _support.Ship = 0;
        }
        base.DoIt();
    }
}
