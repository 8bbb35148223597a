/*
 * Tests daily objectives, achievements and the build-task chain against the resources and progress
 * they change. Objective commands go through Act, which scripts the fake server's answer so the
 * response writes the given fields into one slot. xUnit creates a new instance per test and calls
 * Dispose after each one. Dispose resends the objectives request, so every test starts from the
 * server's objectives rather than those an earlier test changed.
 */
using System;
using System.Linq;
using StaticData;
using UserData;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs O1–O5: daily objectives (claim, replace, restart), achievements, the build-task chain.
    /// </summary>
    [Collection("Game")]
    public class TasksTests : IDisposable
    {
        private readonly GameFixture _game;

        public TasksTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void ClaimedObjectiveGivesItsRewardsAndShowsTheNextState()
        {
            // A finished objective (Current at least Value) with no timer running, so its reward
            // can be claimed.
            var obj = DataStorage.Objectives.First(x => x.Current >= x.Value && x.Timer == 0);
            // Expected totals are computed before sending. For example, Real 100 with RewardValue
            // 20 expects 120.
            int real = DataStorage.UserRes.Real + obj.RewardValue, points = DataStorage.UserProgress.ObjectivesPoints + obj.Points;
            Act(new CmdObjectiveReward(obj), obj.Slot, "reward", "\"Timer\": \"{now}\"");
            Assert.Equal(real, DataStorage.UserRes.Real);
            Assert.Equal(points, DataStorage.UserProgress.ObjectivesPoints);
            // The answer put a Timer on the slot, so the claimed objective now waits for its next
            // state.
            Assert.NotEqual(0, obj.Timer);
        }

        [Fact]
        public void ReplacingAnObjectiveIsFreeAndRestartingCostsCrystals()
        {
            // An unfinished objective with no timer, the kind that can be replaced.
            var obj = DataStorage.Objectives.First(x => x.Current < x.Value && x.Timer == 0);
            var real = DataStorage.UserRes.Real;
            Act(new CmdObjectiveReset(obj), obj.Slot, "reset", "\"Type\": \"Feed\", \"Value\": 5, \"Timer\": \"{now}\"");
            Assert.Equal(ObjectivesType.Feed, obj.Type);
            // Real is unchanged, so the reset was free.
            Assert.Equal(real, DataStorage.UserRes.Real);
            Act(new CmdObjectiveRestart(obj), obj.Slot, "restart", "\"Type\": \"Kill\", \"Value\": 3");
            // The restart costs 10 crystals. Its answer carries no Timer, and the objective's
            // Timer ends at 0.
            Assert.Equal(real - 10, DataStorage.UserRes.Real);
            Assert.Equal(0, obj.Timer);
        }

        [Fact]
        public void ClaimedAchievementIsDoneAndPaid()
        {
            // An unclaimed achievement whose progress has reached its model's target.
            var achiev = DataStorage.UserAchievs.First(x => !x.Done && x.Value >= x.Model.Value);
            var real = DataStorage.UserRes.Real;
            _game.Send(new CmdAchievReward(achiev));
            Assert.True(achiev.Done);
            Assert.Equal(real + achiev.Model.RewardReal, DataStorage.UserRes.Real);
            // The request path ends with the achievement model's ID.
            Assert.NotNull(_game.LastRequest("user/achievements/" + achiev.Model.ID));
        }

        [Fact]
        public void BuiltTaskGivesItsRewardsAndTheNextTask()
        {
            var task = UserTask.GetTask(TaskType.Build);
            // A copy of the task list, so the finally block can rebuild the chain.
            var tasks = DataStorage.UserTasks.ToList();
            var sawmill = UserBuilding.Building(BuildingType.Sawmill);
            var model = sawmill.Model;
            // Not built yet: the task button shows the hint instead of the reward.
            Assert.False(task.IsComplete());
            try
            {
                // Giving the sawmill the building indexed by the task's Value makes the task count
                // as complete without any real construction.
                sawmill.Model = DataStorage.Buildings[task.Task.Value];
                Assert.True(task.IsComplete());
                // Expects 100 gold and 5 crystals as the first build task's rewards.
                long gold = DataStorage.UserRes.Gold + 100, real = DataStorage.UserRes.Real + 5;
                _game.Send(new CmdTaskComplete(task, 0));
                Assert.Equal(gold, DataStorage.UserRes.Gold);
                Assert.Equal(real, DataStorage.UserRes.Real);
                // Completing task 1 moves the build chain on to task 2.
                Assert.Equal(2, UserTask.GetTask(TaskType.Build).Task.ID);
                Assert.NotNull(_game.LastRequest("user/tasks/complete/1/0"));
            }
            finally
            {
                sawmill.Model = model;
                DataStorage.UserTasks.Clear();
                // Rebuilding from the copy lets later tests start from the same first build task.
                DataStorage.UserTasks.AddRange(tasks);
            }
        }

        /// <summary>
        /// Objectives changed by a test are resynced from the data, as an ended timer does.
        /// </summary>
        public void Dispose()
        {
            // Runs after every test in this class.
            _game.Send(new CmdRequestUser(UserSync.Objectives));
        }

        /// <summary>
        /// Sends the command, answered with the objectives where the slot holds the given fields.
        /// </summary>
        private void Act(CmdObjective cmd, int slot, string what, string fields)
        {
            // Each objective becomes a row holding only its Slot, except the target slot, which
            // also gets the fields. For example, slots 1 and 2 with slot 2 and fields "\"Value\":
            // 3" give {"Slot": 1}, {"Slot": 2, "Value": 3}.
            var rows = DataStorage.Objectives.Select(o => "{\"Slot\": " + o.Slot + (o.Slot == slot ? ", " + fields : string.Empty) + "}");
            // For example, "user/objectives/reset/2" for a reset of slot 2.
            var path = "user/objectives/" + what + "/" + slot;
            _game.Server.SetAnswer(path, "{\"Objectives\": [" + string.Join(", ", rows) + "]}");
            try
            {
                _game.Send(cmd);
                Assert.NotNull(_game.LastRequest(path));
            }
            finally
            {
                // Clearing the answer with null keeps this scripted reply from outliving the call,
                // even when the send or assert fails.
                _game.Server.SetAnswer(path, null);
            }
        }
    }
}
