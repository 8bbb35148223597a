/*
 * Tests start-up behaviour on the game fixture. A scene change through InterimGui must resync the
 * listed data but not buildings. A resume from pause must adopt the server's time. Each distinct
 * logged exception must be reported once. Each test polls frames with GameFixture.Run until its
 * condition holds.
 */
using System;
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs A6–A8: a scene change through InterimGui, resuming from the background, reporting an exception.
    /// </summary>
    [Collection("Game")]
    public class StartTests
    {
        private readonly GameFixture _game;

        public StartTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void SceneChangeResyncsThePlayerOnTheWay()
        {
            var friend = DataStorage.UserFriends.First(f => f.Friend == 2);
            // A stale name that turns back into "Friend" proves the friends list was reloaded from
            // the server.
            friend.Name = "stale";
            // Clearing requests lets the checks below see only what the scene change sends.
            _game.Server.ClearRequests();
            Helper.LoadScene("Island");
            EngineLoop.Frame();
            // The InterimGui scene's object, with the children its Awake finds.
            var interim = new GameObject("InterimGui");
            new GameObject("txt_progress").AddComponent<Text>().transform.SetParent(interim.transform, false);
            new GameObject("pb_loading").AddComponent<Image>().transform.SetParent(interim.transform, false);
            // Unity runs Awake when the component is added, so the children must already be
            // parented under the object.
            interim.AddComponent<InterimGui>();

            var synced = new[] { "mail/get", "user/objectives", "actions", "user/achievements", "bigboss", "friends" };
            // Run's result is asserted true, so the scene, the renamed friend and every synced
            // path must all appear before it gives up.
            Assert.True(GameFixture.Run(() => EngineLoop.LastRequestedScene == "Island" && friend.Name == "Friend"
                && synced.All(p => _game.LastRequest(p) != null)));
            // The resync leaves buildings alone.
            Assert.Null(_game.LastRequest("user/buildings"));
        }

        [Fact]
        public void ResumingTakesTheServerTime()
        {
            var delta = UnixTimeStamp.ServerDelta;
            var serverTime = UnixTimeStamp.TimeStamp + 3600;
            // The fake server answers an hour ahead of local time, so reaching that value can only
            // come from the server's answer.
            _game.Server.SetAnswer("server/time", "{\"Time\": " + serverTime + "}");
            try
            {
                // Invokes the pause handler with false, as Unity does when the app comes back from
                // the background.
                DataLoader.Instance.SendMessage("OnApplicationPause", false);
                Assert.True(GameFixture.Run(() => UnixTimeStamp.TimeStamp >= serverTime));
            }
            finally
            {
                _game.Server.ResetData();
                // Server answers and the clock offset are reset so later tests run on local time
                // again.
                UnixTimeStamp.ServerDelta = delta;
            }
        }

        [Fact]
        public void EachDistinctExceptionIsReportedOnce()
        {
            // A fresh Guid keeps these messages apart from any exception logged earlier in the
            // run.
            var first = "first " + Guid.NewGuid();
            var second = "second " + Guid.NewGuid();
            _game.Server.ClearRequests();
            Debug.LogException(new InvalidOperationException(first));
            Debug.LogException(new InvalidOperationException(first));
            Debug.LogException(new InvalidOperationException(second));

            Func<ServerRequest[]> reports = () => _game.Server.Requests.Where(r => r.Path == "exception").ToArray();
            Assert.True(GameFixture.Run(() => reports().Any(r => r.Body.Contains(second))));
            // Three logs give two reports, because the repeated first exception is sent only once.
            Assert.Equal(2, reports().Length);
            Assert.Equal(1, reports().Count(r => r.Body.Contains(first)));
            // Every report carries the user in its query, here "1".
            Assert.Equal("1", reports()[0].QueryValue("user"));
        }
    }
}
