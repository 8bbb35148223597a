// переброска задания
internal class CmdObjectiveReset : CmdObjective
{
    public CmdObjectiveReset(UserObjective objective) : base(objective) { }

    public override string GetUrl()
    {
        // Only the URL is added here; the reset objective comes back through the base class's
        // Objectives merge.
        return "user/objectives/reset/" + Objective.Slot;
    }
}
