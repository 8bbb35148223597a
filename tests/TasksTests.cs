using System.Linq;
using StaticData;
using UserData;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs O1–O5: daily objectives (claim, replace, restart), achievements and the build-task chain.
    /// </summary>
    [Collection("Game")]
    public class TasksTests
    {
        private readonly GameFixture _game;

        public TasksTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void ClaimedObjectiveGivesItsRewardsAndShowsTheNextState()
        {
            var obj = DataStorage.Objectives.First(x => x.Current >= x.Value && x.Timer == 0);
            var p = DataStorage.UserProgress;
            int real = DataStorage.UserRes.Real + obj.RewardValue, points = p.ObjectivesPoints + obj.Points;
            int level = p.Level, exp = p.Experience + obj.Exp;
            try
            {
                Act(new CmdObjectiveReward(obj), obj.Slot, "reward", "\"Timer\": \"{now}\"");
                Assert.Equal(real, DataStorage.UserRes.Real);
                Assert.Equal(points, p.ObjectivesPoints);
                Assert.True(p.Level > level || p.Experience == exp);
                Assert.NotEqual(0, obj.Timer);
            }
            finally
            {
                _game.Send(new CmdRequestUser(UserSync.Objectives));
            }
        }

        [Fact]
        public void ReplacedObjectiveComesFromTheAnswerForFree()
        {
            var obj = DataStorage.Objectives.First(x => x.Current < x.Value && !x.Reseted && x.Timer == 0);
            var real = DataStorage.UserRes.Real;
            try
            {
                Act(new CmdObjectiveReset(obj), obj.Slot, "reset", "\"Type\": \"Feed\", \"Value\": 5, \"Reseted\": true");
                Assert.Equal(ObjectivesType.Feed, obj.Type);
                Assert.True(obj.Reseted);
                Assert.Equal(real, DataStorage.UserRes.Real);
            }
            finally
            {
                _game.Send(new CmdRequestUser(UserSync.Objectives));
            }
        }

        [Fact]
        public void RestartedObjectiveCostsCrystals()
        {
            var obj = DataStorage.Objectives[0];
            obj.Timer = UnixTimeStamp.TimeStamp + 3600;
            var real = DataStorage.UserRes.Real;
            try
            {
                Act(new CmdObjectiveRestart(obj), obj.Slot, "restart", "\"Type\": \"Kill\", \"Value\": 3");
                Assert.Equal(real - 10, DataStorage.UserRes.Real);
                Assert.Equal(0, obj.Timer);
            }
            finally
            {
                _game.Send(new CmdRequestUser(UserSync.Objectives));
            }
        }

        [Fact]
        public void ClaimedAchievementIsDoneAndPaid()
        {
            var achiev = DataStorage.UserAchievs.First(x => !x.Done && x.Value >= x.Model.Value);
            var real = DataStorage.UserRes.Real;
            _game.Send(new CmdAchievReward(achiev));
            Assert.True(achiev.Done);
            Assert.Equal(real + achiev.Model.RewardReal, DataStorage.UserRes.Real);
            Assert.NotNull(_game.LastRequest("user/achievements/" + achiev.Model.ID));
        }

        [Fact]
        public void BuiltTaskGivesItsRewardsAndTheNextTask()
        {
            var task = UserTask.GetTask(TaskType.Build);
            var tasks = DataStorage.UserTasks.ToList();
            var sawmill = UserBuilding.Building(BuildingType.Sawmill);
            var model = sawmill.Model;
            // Not built yet: the task button shows the hint instead of the reward.
            Assert.False(task.IsComplete());
            try
            {
                sawmill.Model = DataStorage.Buildings[task.Task.Value];
                Assert.True(task.IsComplete());
                long gold = DataStorage.UserRes.Gold + 100, real = DataStorage.UserRes.Real + 5;
                _game.Send(new CmdTaskComplete(task, 0));
                Assert.Equal(gold, DataStorage.UserRes.Gold);
                Assert.Equal(real, DataStorage.UserRes.Real);
                Assert.Equal(2, UserTask.GetTask(TaskType.Build).Task.ID);
                Assert.DoesNotContain(task, DataStorage.UserTasks);
                Assert.NotNull(_game.LastRequest("user/tasks/complete/1/0"));
            }
            finally
            {
                sawmill.Model = model;
                DataStorage.UserTasks.Clear();
                DataStorage.UserTasks.AddRange(tasks);
            }
        }

        /// <summary>
        /// Sends the objective command with an answer in which the objective's slot holds the given fields.
        /// </summary>
        private void Act(CmdObjective cmd, int slot, string what, string fields)
        {
            var rows = DataStorage.Objectives.Select(o => "{\"Slot\": " + o.Slot + (o.Slot == slot ? ", " + fields : string.Empty) + "}");
            var path = "user/objectives/" + what + "/" + slot;
            _game.Server.SetAnswer(path, "{\"Objectives\": [" + string.Join(", ", rows) + "]}");
            try
            {
                _game.Send(cmd);
                Assert.NotNull(_game.LastRequest(path));
            }
            finally
            {
                _game.Server.SetAnswer(path, null);
            }
        }
    }
}
