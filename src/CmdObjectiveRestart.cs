/*
 * Restarts the objective in Objective.Slot, charging the ObjectivesRestartPrice constant (0 when
 * the constant is absent) before base.DoIt.
 */
using utils;

internal class CmdObjectiveRestart : CmdObjective
{
    public CmdObjectiveRestart(UserObjective objective) : base(objective)
    {
    }

    public override string GetUrl()
    {
        return "user/objectives/restart/" + Objective.Slot;
    }

    public override void DoIt()
    {
        DataStorage.UserRes.DecReal(DataStorage.GetConstant("ObjectivesRestartPrice", 0), "island", "speedup_objective");
        base.DoIt();
    }
}
