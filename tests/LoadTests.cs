/*
 * Checks the program's start-up: values the fixture recorded when it loaded, and fresh starts run
 * as separate processes. The first test reads the loaded player, building types, wood, unit count
 * and scene, and checks the cached "params" file. A second start on the same data path must
 * request no static table. A start with a login error must stop before any static or user request.
 * RunExample launches Example.dll through dotnet, passes the fixture server's URL and a data path
 * as environment variables, and returns the process's exit code.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using StaticData;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Job A1–A3: login, the static tables and the player's data, from the program's start.
    /// </summary>
    [Collection("Game")]
    public class LoadTests
    {
        private readonly GameFixture _game;

        public LoadTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void StartLoadsThePlayerAndCachesTheTables()
        {
            Assert.True(DataLoader.IsLoaded);
            Assert.Equal(1, DataStorage.UserInfo.ID);
            foreach (var type in new[] { BuildingType.Main, BuildingType.Sawmill, BuildingType.Quarry, BuildingType.WareHouse, BuildingType.Port })
                Assert.Contains(type, _game.BuildingsAtLoad);
            Assert.Equal(500, _game.WoodAtLoad);
            Assert.Equal(3, _game.UnitsAtLoad);
            // This cached file under the data path is what the second start in the next test runs
            // against.
            Assert.True(File.Exists(Path.Combine(_game.DataPath, "params")));
            Assert.Equal("InterimGui Island", _game.SceneAtLoad);
        }

        [Fact]
        public void SecondStartWithTheSameStaticVersionAsksForNoTable()
        {
            _game.Server.ClearRequests();
            // Reusing the fixture's data path gives the child process the cache written by the
            // first start, and exit code 0 is expected.
            Assert.Equal(0, RunExample(_game.DataPath));
            var paths = _game.Server.Requests.Select(r => r.Path).ToList();
            Assert.Contains("login", paths);
            Assert.Contains("user/buildings", paths);
            Assert.DoesNotContain(paths, p => p.StartsWith("static/"));
        }

        [Fact]
        public void LoginErrorStopsTheLoading()
        {
            _game.Server.SetAnswer("login", "{\"Error\": \"banned\"}");
            try
            {
                _game.Server.ClearRequests();
                // A new temporary directory holds no cache; the "N" format gives the GUID as 32
                // hex digits with no dashes.
                var dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
                // The frame limit of 300 bounds the run, and any nonzero exit code counts as the
                // stop.
                Assert.NotEqual(0, RunExample(dataPath, 300));
                var paths = _game.Server.Requests.Select(r => r.Path).ToList();
                Assert.Contains("login", paths);
                Assert.DoesNotContain(paths, p => p.StartsWith("static/") || p.StartsWith("user/"));
            }
            finally
            {
                _game.Server.ResetData();
            }
        }

        /// <summary>
        /// Runs the start (example/) as its own process against the fixture's server.
        /// </summary>
        private int RunExample(string dataPath, int maxFrames = 0)
        {
            // The DLL path is quoted so spaces in the base directory don't split it. The frame
            // limit is added as an argument only when it is above 0.
            var info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Example.dll") + "\"" + (maxFrames > 0 ? " " + maxFrames : ""));
            info.Environment["GAME_SERVER_URL"] = _game.Server.BaseUrl;
            info.Environment["GAME_DATA_PATH"] = dataPath;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            using (var process = Process.Start(info))
            {
                // The empty handlers, together with the asynchronous reads, keep draining the
                // redirected output and error pipes. Without them, a child that writes a lot could
                // block on a full buffer and never exit.
                process.OutputDataReceived += (s, e) => { };
                process.ErrorDataReceived += (s, e) => { };
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                // 120000 ms is two minutes; if the process is still running then, the assertion
                // fails.
                Assert.True(process.WaitForExit(120000), "the start did not end");
                return process.ExitCode;
            }
        }
    }
}
