// получение награды с выполненного задания
internal class CmdObjectiveReward : CmdObjective
{
    public CmdObjectiveReward(UserObjective objective) : base(objective) { }

    public override string GetUrl()
    {
        return "user/objectives/reward/" + Objective.Slot;
    }

    public override void DoIt()
    {
		ScreenManager.PlayClickSound (ClickSound.TaskReward);
        // Three rewards are granted locally before the base call: experience, the objective's own
        // reward with analytics labels, and objective points with empty labels.
        DataStorage.GainReward(StaticData.RewardType.Exp, Objective.Exp);
        DataStorage.GainReward(Objective.RewardType, Objective.RewardValue, "objectives_reward", "reward");
        DataStorage.GainReward(StaticData.RewardType.ObjectivePoint, Objective.Points, string.Empty, string.Empty, true);
        base.DoIt();
    }
}
