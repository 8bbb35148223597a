/*
 * Drives single game screens on bare objects and calls them the way the host does, inside the
 * shared "Game" collection. The game keeps its state in statics, so each test saves what it
 * changes (a timer, the selected building, the language, the memory limit, the chat address, the
 * login answer) and restores it in finally. NewScreen, Sample, Child and AddChildren build each
 * object tree with its named children in place before the screen component is added, so Awake
 * finds them. Shown, CellNames, NewButton and Logged read results back. Game time passes only
 * through GameFixture.Run frames, while chat traffic uses real loopback sockets that NotYet waits
 * on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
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
    /// Screens built on bare objects with the children they look up, called as the host calls
    /// them: the chat (N7) through the chat server's stand-in, the buildings panel (B1), a comic
    /// (S4), the start checks (A5), help and credits (R6), the back key (T1), shields (T7) and the
    /// armory's tabs.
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
            // Port 0 lets the OS pick a free port; Start returns the one chosen, which goes into
            // the login answer below.
            var port = chat.Start(0);
            // The unchanged login answer, kept so finally can put it back for the other tests.
            var login = _game.Server.Data["login"].ToJsonString();
            var url = ChatWindow.ServerUrl;
            var oldPort = ChatWindow.ServerPort;
            var window = NewScreen<ChatWindow>("chat", "edit_box_message", typeof(InputField), "txt_messages", typeof(Text),
                "btn_send", typeof(Button));
            try
            {
                _game.Server.SetAnswer("login", login.Substring(0, login.Length - 1)
                    + ",\"ChatServerURI\":{\"Host\":\"127.0.0.1\",\"Port\":" + port + "}}");
                // Send waits until the command completes, so the next assert sees the address that
                // login wrote into ChatWindow's statics.
                _game.Send(new CmdLogin("&DeviceModel=test", answer => { }));
                Assert.Equal("127.0.0.1:" + port, ChatWindow.ServerUrl + ":" + ChatWindow.ServerPort);

                window.SetupShowingParams(string.Empty, 0);
                window.OnShow();
                // A friend's line to the player belongs to that friend's channel, not the global one.
                Server.Chat.Push("{\"From\":5,\"Name\":\"Bob\",\"To\":" + DataStorage.UserInfo.ID + ",\"Text\":\"psst\"}");
                // The spaces around the text are sent too; the assert below expects them gone and
                // the player's name in front.
                window.GetChild<InputField>("edit_box_message").text = " ahoy ";
                window.GetChild<Button>("btn_send").onClick.Invoke();
                var messages = window.GetChild<Text>("txt_messages");
                // NotYet returns false after its sleep, so the loop ends only once txt_messages
                // has text, within 400 frames. The friend's line pushed earlier must not be that
                // text.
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
        public void ChatLineWithNonAsciiTextArrivesWholeWhenSplitAcrossReads()
        {
            // A raw listener plays the chat server so the test controls exactly how the bytes are
            // split.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var chat = new Server();
            // Runs up to the given number of client updates and stops early once HaveData is set.
            Action<int> pump = frames =>
            {
                for (var i = 0; i < frames && !chat.HaveData; i++)
                {
                    chat.DoUpdate();
                    NotYet();
                }
            };
            try
            {
                chat.ConnectToActiveServer("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
                using (var peer = listener.AcceptTcpClient())
                {
                    // UTF-8 gives 'h' one byte and each accented letter two, so the body is 16
                    // bytes and its first 10 bytes end at 'h'.
                    var body = Encoding.UTF8.GetBytes("{\"Text\":\"h\u00e9\u00e9\"}");
                    var stream = peer.GetStream();
                    // The first part ends inside the first two-byte letter.
                    stream.Write(new byte[] { 0, 0, 0, (byte)body.Length }, 0, 4);
                    stream.Write(body, 0, 11);
                    // Gives the client frames to read the first 11 bytes before the rest is sent,
                    // so one letter is split across two reads.
                    pump(20);
                    stream.Write(body, 11, body.Length - 11);
                    pump(400);
                    // Holds only if the client keeps the bytes until the whole message arrives and
                    // then decodes them, rather than decoding each read.
                    Assert.Equal("h\u00e9\u00e9", chat.GetData().GetKey("Text"));
                }
            }
            finally
            {
                // Closes the client before the listener so no update runs against a dropped peer.
                chat.Disconnect();
                listener.Stop();
            }
        }

        [Fact]
        public void SelectedBuildingShowsItsButtons()
        {
            var panel = NewScreen<BuildingButtons>("buildings", "btn_info", typeof(BuildingButton), "btn_upgrade", typeof(BuildingButton),
                "btn_speedup", typeof(BuildingButton), "btn_enter", typeof(BuildingButton));
            // The player's armory; its timer and the static selection are saved because the test
            // changes both.
            var armory = UserBuilding.Building(BuildingType.Armory);
            var timer = armory.Timer;
            var selected = BuildingButtons.SelBuildingModel;
            try
            {
                // Zero means no upgrade is running, so info, upgrade and enter are shown.
                armory.Timer = 0;
                panel.SelectBuildings(armory);
                Assert.Same(armory.Model, BuildingButtons.SelBuildingModel);
                // Shown lists the active children in sibling order, which is the order they were
                // added in NewScreen.
                Assert.Equal("btn_info btn_upgrade btn_enter", Shown(panel));

                // While an upgrade runs, the panel follows on the next frame: speed-up, no upgrade, no entering.
                armory.Timer = UnixTimeStamp.TimeStamp + 60;
                // No call to the panel here: one frame is enough for it to notice the running
                // timer.
                EngineLoop.Frame();
                Assert.Equal("btn_info btn_speedup", Shown(panel));

                // Deselecting clears the static model and hides every button.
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
            // The name must match the "Screen" key of the wait step below, which finds the comic
            // through ComicsGui.Screen.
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
                // OnShow shows only the first frame.
                Assert.Equal(new[] { true, false, false }, frames.Select(f => f.activeSelf));
                // A tap shows the next frame at once; the last one comes after FrameTime.
                screen.OnBtnClick(null);
                Assert.Equal(new[] { true, true, false }, frames.Select(f => f.activeSelf));
                Assert.True(GameFixture.Run(() => frames[2].activeSelf));
                // Showing the last frame does not end the step at once; it ends some frames later.
                Assert.False(wait.IsFinished());
                // Run gives up after its default 600 frames, so a comic that never ends fails here
                // instead of hanging.
                Assert.True(GameFixture.Run(() => wait.IsFinished()));
                Assert.All(frames, f => Assert.True(f.activeSelf));
            }
            finally
            {
                ComicsGui.Screen = old;
                UnityEngine.Object.DestroyImmediate(root);
            }
        }

        [Fact]
        public void StartChecksSetTheQualityOrQuit()
        {
            var manager = GameFixture.NewScreenManager();
            // Inactive samples, as prefabs hold them; SwitchScreen shows a copy made from the
            // sample with that name.
            manager.ScreensStorage = new[] { Sample<LowMemoryWindow>("start_low_memory").gameObject, Sample<OldClientWindow>("start_old_client").gameObject };
            var limit = DataLoader.MemoryLimit;
            try
            {
                // What MainGui opens for a device with too little free memory, and its middle choice.
                QualitySettings.SetQualityLevel(2);
                manager.SwitchScreen("start_low_memory");
                manager.GetCurScreen().OnBtnClick(NewButton("btn_middle"));
                // The middle choice lowers the quality from 2 to 1, sets the memory limit to 0 and
                // closes the screen, leaving none current.
                Assert.Equal(1, QualitySettings.GetQualityLevel());
                Assert.Equal(0, DataLoader.MemoryLimit);
                Assert.Null(manager.GetCurScreen());

                manager.SwitchScreen("start_old_client");
                Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=" + Application.identifier,
                    Logged(() => manager.GetCurScreen().OnBtnClick(NewButton("btn_google_play"))));
                Assert.Contains("Application.Quit", Logged(() => manager.GetCurScreen().OnBtnClick(NewButton("btn_close"))));
            }
            finally
            {
                DataLoader.MemoryLimit = limit;
                // Back to 2, the level this test set before the checks.
                QualitySettings.SetQualityLevel(2);
                GameFixture.DropScreenManager(manager);
            }
        }

        [Fact]
        public void HelpButtonsOpenTheLinksForTheLanguageAndTheCreditsScroll()
        {
            var manager = GameFixture.NewScreenManager();
            manager.ScreensStorage = new[] { Sample<CreditsWindow>("credits", "scroller", typeof(ScrollRect)).gameObject };
            // Each name and type pair is a child that the options window looks up on waking; a
            // missing one would leave a field null.
            var window = Sample<OptionsWindow>("option", "slider_music", typeof(Slider), "slider_sound", typeof(Slider),
                "btn_notification_off", typeof(ButtonAnims), "btn_notification_on", typeof(ButtonAnims), "btn_name", typeof(ButtonAnims),
                "btn_google", typeof(ButtonAnims), "btn_confirm0", typeof(ButtonAnims), "btn_confirm2", typeof(ButtonAnims),
                "btn_tab0", typeof(Button), "btn_tab1", typeof(Button), "btn_tab2", typeof(Button), "pic_tab0", typeof(Image),
                "pic_tab1", typeof(Image), "pic_tab2", typeof(Image), "rule3", typeof(Image), "txt_id", typeof(Text),
                "txt_version", typeof(Text), "txt_ language", typeof(Text), "txt_name_player", typeof(Text), "edit_box", typeof(InputField));
            var node = new GameObject("node");
            node.transform.SetParent(window.transform, false);
            // One shared node for every node field, so whichever one a button shows or hides
            // exists.
            window.OptionsNode = window.HelpNode = window.NewsNode = window.LangPopup = window.NamePopup = window.Zenbevik = node;
            var lang = Options.Instance.Lang;
            try
            {
                manager.Add("option", window);
                manager.SwitchScreen("option");
                Options.Instance.Lang = "EN";
                // With the language set to EN, confirm0 opens the privacy link and confirm1 opens
                // a mail link that carries the player's ID.
                Assert.Contains("OpenURL: http://www.gamestudio.example/privacy", Logged(() => window.OnBtnClick(NewButton("btn_confirm0"))));
                Assert.Contains("OpenURL: mailto:support@gamestudio.example?subject=ID%3A" + DataStorage.UserInfo.ID + "&body=",
                    Logged(() => window.OnBtnClick(NewButton("btn_confirm1"))));
                Options.Instance.Lang = "RU";
                // Under RU, confirm2 opens no link at all.
                Assert.DoesNotContain(Logged(() => window.OnBtnClick(NewButton("btn_confirm2"))), m => m.StartsWith("OpenURL"));

                window.OnBtnClick(NewButton("btn_credits"));
                // The credits copy is the current screen after btn_credits; its scroller starts at
                // the top, 1.
                var credits = manager.GetCurScreen().GetChild<ScrollRect>("scroller");
                Assert.Equal(1f, credits.verticalNormalizedPosition);
                // The credits wait 2.5 s at the top, then scroll.
                GameFixture.Run(() => false, 60);
                Assert.Equal(1f, credits.verticalNormalizedPosition);
                Assert.True(GameFixture.Run(() => credits.verticalNormalizedPosition < 1f, 30));
            }
            finally
            {
                Options.Instance.Lang = lang;
                // Drops the manager's samples and the window given here, which the manager did not
                // create.
                GameFixture.DropScreenManager(manager, window);
            }
        }

        [Fact]
        public void BackClosesTheTopScreenAndQuitsFromTheLast()
        {
            var manager = GameFixture.NewScreenManager();
            var island = NewScreen<GuiScreen>("island");
            var battle = NewScreen<GuiScreen>("battle");
            var popup = NewScreen<GuiScreen>("popup_info");
            try
            {
                manager.Add("island", island);
                manager.Add("market", NewScreen<GuiScreen>("market"));
                manager.SwitchScreen("island");
                // Two screens are open, so back has one to close before quitting.
                manager.SwitchScreen("market");
                // What DataLoader does with the back key once the game has loaded.
                Assert.DoesNotContain("Application.Quit", Logged(manager.OnBackAction));
                Assert.Equal("island", manager.GetCurScreen().name);
                // Back on the last open screen quits the game.
                Assert.Contains("Application.Quit", Logged(manager.OnBackAction));
                // In battle, back closes a popup without pausing; on the battle itself it pauses.
                manager.Add("battle", battle);
                manager.Add("popup_info", popup);
                manager.SwitchScreen("battle");
                manager.SwitchScreen("popup_info");
                manager.OnBackAction();
                Assert.Equal("battle", manager.GetCurScreen().name);
                // Back over a battle popup only closes the popup.
                Assert.False(manager.IsPaused);
                manager.OnBackAction();
                // With the battle itself on top, back pauses it.
                Assert.True(manager.IsPaused);
            }
            finally
            {
                GameFixture.DropScreenManager(manager, island, battle, popup);
            }
        }

        [Fact]
        public void ShieldButtonOpensTheShieldsWindow()
        {
            var manager = GameFixture.NewScreenManager();
            manager.ScreensStorage = new[] { Sample<ShieldsWindow>("shields").gameObject };
            try
            {
                // IslandScreen's btn_shield.
                manager.SwitchScreen("shields");
                Assert.IsType<ShieldsWindow>(manager.GetCurScreen());
                // The manager copies the sample on switching; the copy must be shown as well as
                // current.
                Assert.True(manager.GetCurScreen().Visible);
            }
            finally
            {
                GameFixture.DropScreenManager(manager);
            }
        }

        [Fact]
        public void ArmoryCellsShowTheSupportNamesAndATabWithFewerCellsHidesTheRest()
        {
            // Ten artillery supports with ids 100 to 109 and Avatar equal to the id; they are
            // removed in finally so other tests see the usual data.
            var extra = Enumerable.Range(100, 10).Select(id => new SupportModel
                { ID = id, Avatar = id, Level = 1, Title = "support_" + id, Type = SupportType.Artillery, GiveArmory = 1 }).ToList();
            extra.ForEach(x => DataStorage.Supports.Add(x.ID, x));
            var root = new GameObject("armory");
            // Kept inactive while it is built so every component's Awake runs only at
            // SetActive(true), with all children present.
            root.SetActive(false);
            // The cell template: an ArmoryItem with the children it reads and a Toggle.
            var item = Child(root, "item", "icon", typeof(Image), "txt_charges", typeof(Text), "txt_name", typeof(Text),
                "shadow", typeof(Image), "txt_level", typeof(Text));
            item.AddComponent<ArmoryItem>();
            item.AddComponent<Toggle>();
            Child(root, "params", "item", typeof(RectTransform)).AddComponent<VarParams>();
            Child(root, "btn_up", "gold", typeof(Image), "txt_price_gold", typeof(Text)).AddComponent<ButtonAnims>();
            Child(root, "btn_up_real", "txt_price_real", typeof(Text)).AddComponent<ButtonAnims>();
            Child(root, "btn_up_grey", "gold", typeof(Image), "txt_price_gold", typeof(Text)).AddComponent<Image>();
            Child(root, "btn_up_real_grey", "txt_price_real", typeof(Text)).AddComponent<Image>();
            foreach (var name in new[] { "txt_sel_name", "txt_desc", "txt_req_level", "txt_max_level", "txt_price_val", "txt_adventure" })
                Child(root, name).AddComponent<Text>();
            foreach (var name in new[] { "pic_cannon", "pic_harpun", "ico_price" })
                Child(root, name).AddComponent<Image>();
            var armory = root.AddComponent<Armory>();
            // The two nodes the armory switches on and off for upgrading and for unmet
            // requirements.
            armory.NodeStorage = new[] { Child(root, "node_up_btn"), Child(root, "node_need") };
            try
            {
                root.SetActive(true);
                armory.OnShow();
                // Ten cannons take twelve cells, listed by Avatar from the highest.
                Assert.Equal(Enumerable.Range(100, 10).Reverse().Select(id => "support_" + id).Concat(new[] { "", "" }), CellNames(root));

                // The harpoon tab has none of the added supports, so it lists nine unnamed cells
                // and the remaining cells are no longer counted.
                armory.OnBtnClick(NewButton("btn_harpun"));
                Assert.Equal(Enumerable.Repeat("", 9), CellNames(root));
            }
            finally
            {
                extra.ForEach(x => DataStorage.Supports.Remove(x.ID));
                UnityEngine.Object.DestroyImmediate(root);
            }
        }

        /// <summary>
        /// A screen on a bare object whose children (name, component type pairs) come first, as
        /// Awake looks them up.
        /// </summary>
        private static T NewScreen<T>(string name, params object[] children) where T : GuiScreen
        {
            // Same as Sample but active, so the component wakes as soon as it is added.
            var screen = Sample<T>(name, children);
            screen.gameObject.SetActive(true);
            return screen;
        }

        /// <summary>
        /// A screen as its prefab holds it: inactive, so it wakes only once a copy is shown.
        /// </summary>
        private static T Sample<T>(string name, params object[] children) where T : GuiScreen
        {
            var root = new GameObject(name);
            // Inactive before children and component are added, so nothing wakes until a copy is
            // shown.
            root.SetActive(false);
            AddChildren(root, children);
            // Added last, after the children, so the component finds them once it wakes.
            return root.AddComponent<T>();
        }

        /// <summary>
        /// An object under parent with bare children (name, component type pairs); its own
        /// components are added after, so they wake with their children in place.
        /// </summary>
        private static GameObject Child(GameObject parent, string name, params object[] children)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            // The children exist before the caller adds this object's own components.
            AddChildren(child, children);
            return child;
        }

        private static void AddChildren(GameObject parent, object[] children)
        {
            // Reads children in pairs, a name and then a component type; an odd count runs past
            // the end and a wrong type fails the cast.
            for (var i = 0; i < children.Length; i += 2)
                new GameObject((string)children[i], (Type)children[i + 1]).transform.SetParent(parent.transform, false);
        }

        private static IEnumerable<string> CellNames(GameObject armory)
        {
            // Each cell's name text, in the order GetComponentsInChildren returns the cells.
            return armory.GetComponentsInChildren<ArmoryItem>().Select(x => x.GetChild<Text>("txt_name").text);
        }

        /// <summary>
        /// A tapped button, gone at the end of the frame.
        /// </summary>
        private static Button NewButton(string name)
        {
            var button = new GameObject(name, typeof(Button)).GetComponent<Button>();
            // Destroy is deferred to the end of the frame, so the button can still be passed to
            // OnBtnClick in the same frame.
            UnityEngine.Object.Destroy(button.gameObject);
            return button;
        }

        /// <summary>
        /// What the game logged while the action ran.
        /// </summary>
        private static List<string> Logged(Action action)
        {
            var messages = new List<string>();
            // Kept in a local so the same delegate can be removed afterwards.
            Application.LogCallback log = (text, stack, type) => messages.Add(text);
            Application.logMessageReceived += log;
            try
            {
                action();
            }
            finally
            {
                // Removed even if the action throws, so later tests do not keep adding to this
                // list.
                Application.logMessageReceived -= log;
            }
            return messages;
        }

        private static string Shown(Component panel)
        {
            // activeSelf reads each child's own flag, so a child counts as shown even while the
            // panel itself is inactive.
            return string.Join(" ", Enumerable.Range(0, panel.transform.childCount).Select(i => panel.transform.GetChild(i).gameObject)
                .Where(g => g.activeSelf).Select(g => g.name));
        }

        /// <summary>
        /// The chat travels over real sockets, outside the simulated time: waits a little, then false.
        /// </summary>
        private static bool NotYet()
        {
            // The frames take no real time, so this sleep is what lets the socket threads send and
            // receive between frames.
            Thread.Sleep(5);
            return false;
        }
    }
}
