/// <summary>
/// Reports a unit death in battle. A positive crewId picks a fixed adventure kill path. Otherwise
/// an enemy unit gives "{mode}/kill/{CrewId}" and any other team gives "{mode}/dead/{CrewId}", e.g.
/// "arena/kill/7". DoIt flags the unit as dead on the server side when a unit was given.
/// </summary>
internal class CmdBattleKill : NetCommand
{
    private readonly string _mode;
    private readonly UnitController _unit;
    private readonly int _crewId;

    public CmdBattleKill(string mode, UnitController unit, int crewId = -1) : base()
    {
        _mode = mode;
        _unit = unit;
        _crewId = crewId;
    }

	public override string GetUrl()
	{
        if (_crewId > 0)
        {
            return "/adventure/kill/" + _crewId;
        }
        return (_unit.Team == Team.Enemy ? _mode + "/kill/" : _mode + "/dead/") + _unit.CrewId;
        
	}

    public override void DoIt()
    {
        if (_unit != null)
        {
            _unit.IsServerDead = true;
        }
        base.DoIt();
    }

}
