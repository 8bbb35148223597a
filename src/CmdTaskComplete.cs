/*
 * Completes a task. DoIt grants every TaskReward entry whose Task matches this task's ID, removes
 * the task from UserTasks, then calls base.DoIt.
 */
using System.Collections.Generic;
using System.Linq;
using utils;

internal class CmdTaskComplete : NetCommand
{
    private readonly UserData.UserTask _task;
    private readonly int _optChoose;

    public CmdTaskComplete(UserData.UserTask task, int optChoose)
    {
        _task = task;
        _optChoose = optChoose;
    }

    public override string GetUrl()
    {
        return "user/tasks/complete/" + _task.Task.ID + "/" + _optChoose;
    }

    public override void DoIt()
    {
        // The chosen option _optChoose only goes into the URL; the local rewards ignore it.
        var rewards = DataStorage.TaskReward.Values.Where(x => x.Task == _task.Task.ID).ToList();
        foreach (TaskRewardModel reward in rewards)
        {
            DataStorage.GainReward(reward.Type, reward.Value, "task_reward", "reward");
        }
        DataStorage.UserTasks.Remove(_task);
        base.DoIt();
    }
}
