/*
 * Assigns either a unit or a support to a ship. Each constructor sets exactly one of _unit and
 * _support, and both GetUrl and DoIt take the unit path whenever _unit is non-null.
 */
using utils;

internal class CmdShipCrew : NetCommand
{
    private readonly UserData.UserUnit _unit;
    private readonly UserData.UserSupport _support;
    private readonly UserData.UserShip _ship;

    public CmdShipCrew(UserData.UserUnit unit, UserData.UserShip ship)
    {
        _unit = unit;
        _ship = ship;
    }

    public CmdShipCrew(UserData.UserSupport support, UserData.UserShip ship)
    {
        _support = support;
        _ship = ship;
    }

    public override string GetUrl()
    {
        if (_unit != null)
        {
            return "crew/unit/" + _unit.Idx + "/" + _ship.Idx;
        }
        return "crew/support/" + _support.Model.ID + "/" + _ship.Idx;
    }

    public override void DoIt()
    {
        if (_unit != null)
        {
            // A hero first unseats whoever GetCaptain returns on UserShips[0], whatever the target
            // ship is, by setting that unit's Ship to 0.
            if (_unit.Model.UnitType == StaticData.UnitType.Hero)
            {
                var oldCapt = DataStorage.UserShips[0].GetCaptain();
                if (oldCapt != null)
                {
                    oldCapt.Ship = 0;
                }
            }
            _unit.Ship = _ship.Idx;
            if (_unit.Model.UnitType != StaticData.UnitType.Hero) 
            {
                // Only non-hero assignments mark the crew tutorial as done.
                Tutorial.SetDopTutorCompleted(DopTutors.CrewUnit);
            }
        }
        else
        {
            _support.Ship = _ship.Idx;
        }
        base.DoIt();
    }
}
