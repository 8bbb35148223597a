using System;
using System.Linq;
using System.Threading;
using ChatServer;
using StaticData;
using UnityEngine;
using UnityEngine.UI;
using UserData;
using utils;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Issue 7's screens, built on bare objects with the children they look up: the chat (N7)
    /// through the chat server's stand-in, the buildings panel (B1) and a comic (S4).
    /// </summary>
    [Collection("Game")]
    public class ScreenTests
    {
        private readonly GameFixture _game;

        public ScreenTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void ChatLineComesBackThroughTheChatServerNamedAtLogin()
        {
            var chat = new StandInChatServer();
            var port = chat.Start(0);
            var login = _game.Server.Data["login"].ToJsonString();
            var url = ChatWindow.ServerUrl;
            var oldPort = ChatWindow.ServerPort;
            var window = NewScreen<ChatWindow>("chat", "edit_box_message", typeof(InputField), "txt_messages", typeof(Text),
                "btn_send", typeof(Button));
            try
            {
                _game.Server.SetAnswer("login", login.Substring(0, login.Length - 1)
                    + ",\"ChatServerURI\":{\"Host\":\"127.0.0.1\",\"Port\":" + port + "}}");
                _game.Send(new CmdLogin("&DeviceModel=test", answer => { }));
                Assert.Equal("127.0.0.1:" + port, ChatWindow.ServerUrl + ":" + ChatWindow.ServerPort);

                window.SetupShowingParams(string.Empty, 0);
                window.OnShow();
                // A friend's line to the player belongs to that friend's channel, not the global one.
                Server.Chat.Push("{\"From\":5,\"Name\":\"Bob\",\"To\":" + DataStorage.UserInfo.ID + ",\"Text\":\"psst\"}");
                window.GetChild<InputField>("edit_box_message").text = " ahoy ";
                window.GetChild<Button>("btn_send").onClick.Invoke();
                var messages = window.GetChild<Text>("txt_messages");
                Assert.True(GameFixture.Run(() => messages.text.Length > 0 || NotYet(), 400));
                Assert.Equal(DataStorage.UserInfo.Name + ": ahoy", messages.text);
            }
            finally
            {
                _game.Server.SetAnswer("login", login);
                ChatWindow.ServerUrl = url;
                ChatWindow.ServerPort = oldPort;
                Server.Chat.Disconnect();
                chat.Stop();
                UnityEngine.Object.DestroyImmediate(window.gameObject);
            }
        }

        [Fact]
        public void SelectedBuildingShowsItsButtons()
        {
            var panel = NewScreen<BuildingButtons>("buildings", "btn_info", typeof(BuildingButton), "btn_upgrade", typeof(BuildingButton),
                "btn_speedup", typeof(BuildingButton), "btn_enter", typeof(BuildingButton));
            var armory = UserBuilding.Building(BuildingType.Armory);
            var timer = armory.Timer;
            var selected = BuildingButtons.SelBuildingModel;
            try
            {
                armory.Timer = 0;
                panel.SelectBuildings(armory);
                Assert.Same(armory.Model, BuildingButtons.SelBuildingModel);
                Assert.Equal("btn_info btn_upgrade btn_enter", Shown(panel));

                // While an upgrade runs, the panel follows on the next frame: speed-up, no upgrade, no entering.
                armory.Timer = UnixTimeStamp.TimeStamp + 60;
                EngineLoop.Frame();
                Assert.Equal("btn_info btn_speedup", Shown(panel));

                panel.SelectBuildings(null);
                Assert.Null(BuildingButtons.SelBuildingModel);
                Assert.Equal(string.Empty, Shown(panel));
            }
            finally
            {
                armory.Timer = timer;
                BuildingButtons.SelBuildingModel = selected;
                UnityEngine.Object.DestroyImmediate(panel.gameObject);
            }
        }

        [Fact]
        public void ComicShowsItsFramesOneAfterAnotherThenEnds()
        {
            var root = new GameObject("comics1");
            var frames = Enumerable.Range(0, 3).Select(i => new GameObject("frame" + i)).ToArray();
            foreach (var frame in frames)
                frame.transform.SetParent(root.transform, false);
            var screen = root.AddComponent<ComicsScreen>();
            screen.NodeStorage = frames;
            var wait = new TutorWaitScreen(JSON.Parse("{\"Screen\":\"comics1\"}"));
            var old = ComicsGui.Screen;
            ComicsGui.Screen = screen;
            try
            {
                screen.OnShow();
                Assert.Equal(new[] { true, false, false }, frames.Select(f => f.activeSelf));
                // A tap shows the next frame at once; the last one comes after FrameTime.
                screen.OnBtnClick(null);
                Assert.Equal(new[] { true, true, false }, frames.Select(f => f.activeSelf));
                Assert.True(GameFixture.Run(() => frames[2].activeSelf));
                Assert.False(wait.IsFinished());
                Assert.True(GameFixture.Run(() => wait.IsFinished()));
                Assert.All(frames, f => Assert.True(f.activeSelf));
            }
            finally
            {
                ComicsGui.Screen = old;
                UnityEngine.Object.DestroyImmediate(root);
            }
        }

        /// <summary>
        /// A screen on a bare object whose children (name, component type pairs) come first, as
        /// Awake looks them up.
        /// </summary>
        private static T NewScreen<T>(string name, params object[] children) where T : GuiScreen
        {
            var root = new GameObject(name);
            for (var i = 0; i < children.Length; i += 2)
                new GameObject((string)children[i], (Type)children[i + 1]).transform.SetParent(root.transform, false);
            return root.AddComponent<T>();
        }

        private static string Shown(Component panel)
        {
            return string.Join(" ", Enumerable.Range(0, panel.transform.childCount).Select(i => panel.transform.GetChild(i).gameObject)
                .Where(g => g.activeSelf).Select(g => g.name));
        }

        /// <summary>
        /// The chat travels over real sockets, outside the simulated time: waits a little, then false.
        /// </summary>
        private static bool NotYet()
        {
            Thread.Sleep(5);
            return false;
        }
    }
}
