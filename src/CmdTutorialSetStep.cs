/// <summary>
/// Sends a new tutorial step; the local Tutor value is updated only after base.DoIt returns.
/// </summary>
internal class CmdTutorialSetStep : NetCommand
{
    private readonly string _newStep;

    public CmdTutorialSetStep(string step)
    {
        _newStep = step;
    }

    public override string GetUrl()
    {
        return "tutorial/set/" + _newStep;
    }

    public override void DoIt()
    {
        base.DoIt();
        DataStorage.UserProgress.Tutor = _newStep;
    }
}
