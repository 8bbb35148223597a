/// <summary>
/// Fetches user buildings, refreshes local notifications, and after the base DoIt issues a
/// CmdRequestUser for objectives.
/// </summary>
internal class CmdBuildingsRefresh : NetCommand
{
    public CmdBuildingsRefresh()
        : base()
    {
    }

	public override string GetUrl()
	{
		return "user/buildings";
	}

    public override void DoIt()
    {
        DataLoader.UpdateLocalNotifs();
        base.DoIt();
        new CmdRequestUser(UserSync.Objectives).DoIt();
    }
}
