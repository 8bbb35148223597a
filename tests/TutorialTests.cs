using System.Collections.Generic;
using System.Linq;
using StaticData;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs S1–S4: the main tutorial's phases, an extra tutorial with a task hint, and a story,
    /// run from their Resources files through Tutorial as ScreenManager runs it each frame.
    /// </summary>
    [Collection("Game")]
    public class TutorialTests
    {
        private readonly GameFixture _game;

        public TutorialTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void MainTutorialRunsItsPhasesInOrderToItsEnd()
        {
            var prefs = DataStorage.UserPrefs.ToDictionary(x => x.Key, x => x.Value);
            var units = DataStorage.UserUnits.ToList();
            var manager = GameFixture.NewScreenManager();
            var choice = new GameObject("choise_hero").AddComponent<GuiScreen>();
            manager.Add("choise_hero", choice);
            try
            {
                DataStorage.SetUserPrefs("tutorphase", 0);
                DataStorage.SetUserPrefs("CurTutorPhase", TutorPhase.Start.ToString());
                _game.Server.ClearRequests();
                // A new player owns no hero yet: FirstIsland shows the choice and waits for one.
                DataStorage.UserUnits.RemoveAll(x => x.Model.UnitType == UnitType.Hero);
                Tutorial.Instance.Load();
                Assert.True(Tutorial.Instance.IsMainTutorial);
                Assert.True(RunTutorial(() => Tutorial.Instance.GetCuAction() == "WaitHero"));
                RunTutorial(() => false, 30);
                Assert.Equal("WaitHero", Tutorial.Instance.GetCuAction());
                Assert.Same(choice, manager.GetCurScreen());
                DataStorage.UserUnits.Clear();
                DataStorage.UserUnits.AddRange(units);
                // Bits 0-3 and 7-9; the captain's own Hero file finishes the Hero phase.
                Play("user/prefs/tutorphase/911");
                Assert.False(Tutorial.Instance.IsMainTutorial);
                var phases = _game.Server.Requests.Select(r => r.Path).Where(p => p.StartsWith("user/prefs/CurTutorPhase/"))
                    .Select(p => p.Substring(25)).Where(p => p != "None");
                Assert.Equal(new[] { "FirstBattle", "FirstIsland", "Hero", "ResIsland", "SecondAdv", "ThirdAdv" }, phases);
                Assert.Equal("None", DataStorage.GetUserPrefs("CurTutorPhase", string.Empty));
            }
            finally
            {
                Restore(prefs);
                DataStorage.UserUnits.Clear();
                DataStorage.UserUnits.AddRange(units);
                GameFixture.DropScreenManager(manager, choice);
            }
        }

        [Fact]
        public void ExtraTutorialRunsOnceAndSetsItsBit()
        {
            var prefs = DataStorage.UserPrefs.ToDictionary(x => x.Key, x => x.Value);
            try
            {
                DataStorage.SetUserPrefs("doptutor", 0);
                _game.Server.ClearRequests();
                Tutorial.Instance.RunDopTutor(DopTutors.Craft);
                Assert.Equal(DopTutors.Craft, Tutorial.Instance.DopTutor);
                // A task hint interrupts it; the lesson goes on once the hint has played.
                Tutorial.Instance.RunTaskHint(DataStorage.Tasks[1].Hint);
                Assert.True(Tutorial.Instance.IsHintNow);
                Play("user/prefs/doptutor/512");
                Assert.False(Tutorial.Instance.IsHintNow);
                Assert.True(Tutorial.IsDopTutorComplete(DopTutors.Craft));
                Assert.Equal(DopTutors.None, Tutorial.Instance.DopTutor);
                // A finished extra tutorial is not added again.
                Tutorial.Instance.AddDopTutor(DopTutors.Craft);
                Assert.False(Tutorial.Instance.IsLoaded);
            }
            finally
            {
                Restore(prefs);
            }
        }

        [Fact]
        public void StoryOfAnIslandPlaysOnlyWhereOneIsWritten()
        {
            StoryLine.ShowStoryFor(1, 2);
            Assert.False(Tutorial.Instance.IsHintNow);
            StoryLine.ShowStoryFor(1, 1);
            Assert.True(Tutorial.Instance.IsHintNow);
            Assert.True(RunTutorial(() => !Tutorial.Instance.IsHintNow && !Tutorial.Instance.IsLoaded));
        }

        /// <summary>
        /// Runs the tutorial each frame, as ScreenManager does, until it has run out and the last
        /// request has gone.
        /// </summary>
        private void Play(string lastRequest)
        {
            Assert.True(RunTutorial(() => !Tutorial.Instance.IsLoaded && _game.LastRequest(lastRequest) != null),
                "the tutorial did not run to its end");
        }

        /// <summary>
        /// Runs the tutorial each frame, as ScreenManager does, until done.
        /// </summary>
        private static bool RunTutorial(System.Func<bool> done, int maxFrames = 600)
        {
            return GameFixture.Run(() =>
            {
                Tutorial.Instance.DoUpdate();
                return done();
            }, maxFrames);
        }

        private static void Restore(Dictionary<string, string> prefs)
        {
            DataStorage.UserPrefs.Clear();
            foreach (var pref in prefs)
                DataStorage.UserPrefs[pref.Key] = pref.Value;
        }
    }
}
