using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameServer;
using StaticData;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts the server stand-in on a free loopback port, points the game at it and at a temp
    /// data folder, builds scene 0 with the example's code and runs the loop until the player is
    /// loaded and the game asks for its next scene. Shared by every test: the game keeps its state in statics.
    /// </summary>
    public class GameFixture : IDisposable
    {
        public StandInServer Server { get; private set; }
        public string DataPath { get; private set; }
        public List<BuildingType> BuildingsAtLoad { get; private set; }
        public long WoodAtLoad { get; private set; }
        public int UnitsAtLoad { get; private set; }
        public string SceneAtLoad { get; private set; }

        public GameFixture()
        {
            Server = new StandInServer();
            Server.Start(0);
            DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", Server.BaseUrl);
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);

            EngineLoop.Reset();
            Example.Scene0.Build();
            EngineLoop.RunUntil(() => EngineLoop.LastRequestedScene != null, 3000);
            if (!DataLoader.IsLoaded)
                throw new InvalidOperationException("The game's data did not load.");
            BuildingsAtLoad = DataStorage.UserBuildings.Select(b => b.Model.Type).ToList();
            WoodAtLoad = DataStorage.UserRes.Wood;
            UnitsAtLoad = DataStorage.UserUnits.Count;
            SceneAtLoad = EngineLoop.LastRequestedScene + " " + InterimGui.LoadScene;
        }

        /// <summary>
        /// Runs frames until done, pumping the command queue as the scenes' managers do each frame.
        /// </summary>
        public static bool Run(Func<bool> done, int maxFrames = 600)
        {
            return EngineLoop.RunUntil(() =>
            {
                CommandsQueue.DoUpdate();
                return done();
            }, maxFrames);
        }

        /// <summary>
        /// Queues the command, then runs frames until it has completed.
        /// </summary>
        internal void Send(NetCommand cmd)
        {
            Server.ClearRequests();
            cmd.DoIt();
            Assert.True(Run(() => cmd.Complete), "command did not complete");
        }

        /// <summary>
        /// The last request the server got for a path (no query, no leading slash).
        /// </summary>
        public ServerRequest LastRequest(string path)
        {
            ServerRequest found = null;
            foreach (var r in Server.Requests)
            {
                if (r.Path == path)
                    found = r;
            }
            return found;
        }

        /// <summary>
        /// A scene's ScreenManager on a bare object with its canvas; it becomes the current one.
        /// It is not enabled: the tests run what its Update would.
        /// </summary>
        internal static ScreenManager NewScreenManager()
        {
            var ui = new GameObject("ui");
            new GameObject("BaseCanvas", typeof(Canvas)).transform.SetParent(ui.transform, false);
            new GameObject("TopCanvas", typeof(Canvas)).transform.SetParent(ui.transform, false);
            var manager = ui.AddComponent<ScreenManager>();
            manager.enabled = false;
            return manager;
        }

        /// <summary>
        /// Drops the manager with its screen samples and the screens it was given.
        /// </summary>
        internal static void DropScreenManager(ScreenManager manager, params GuiScreen[] screens)
        {
            foreach (var screen in (manager.ScreensStorage ?? new GameObject[0]).Concat(screens.Select(x => x.gameObject)))
                UnityEngine.Object.DestroyImmediate(screen);
            ScreenManager.Instance = null;
            UnityEngine.Object.DestroyImmediate(manager.gameObject);
        }

        public void Dispose()
        {
            Server.Stop();
        }
    }

    [CollectionDefinition("Game", DisableParallelization = true)]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
