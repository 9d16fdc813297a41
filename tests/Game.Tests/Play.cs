// Test helpers: the scenes are built as the example builds them and driven through its commands;
// each test starts in a fresh data folder. The engine stand-in is one per process, so tests run
// one at a time.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public static class Play
    {
        static Play()
        {
            Scenes.Register();
        }

        /// <summary>Starts the scene afresh with empty saved data (or the given folder's).</summary>
        public static void Start(string scene, string dataFolder = null)
        {
            dataFolder = dataFolder ?? Directory.CreateTempSubdirectory("game-test").FullName;
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataFolder);
            Commands.Start(scene);
        }

        /// <summary>Runs the example's commands; each must be accepted.</summary>
        public static void Do(params string[] commands)
        {
            foreach (string c in commands) Assert.Null(Commands.Run(c));
        }

        /// <summary>Presses the named button without letting the game settle, to see what it does
        /// on the way (a line being typed, the loading screen).</summary>
        public static void Click(string name)
        {
            UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>().First(b => b.name == name && b.interactable).onClick.Invoke();
        }

        public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

        public static GameObject Obj(string name) { return GameObject.Find(name); }

        public static BlockScript Thing(int x, int z) { return Find<Tilemap>().GetPlayGrid()[x, z]; }

        public static BlockScript Floor(int x, int z) { return Find<Tilemap>().GetFloorGrid()[x, z]; }

        public static PlayerScript Player { get { return Find<PlayerScript>(); } }

        public static string Screen { get { return View.Describe(); } }
    }

    /// <summary>The level server stand-in, started on a free loopback port for the tests that
    /// need it, and stopped after them.</summary>
    public sealed class LevelServer : IDisposable
    {
        private readonly Process _process;
        public readonly string Url;

        public LevelServer()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port;
            string dll = Path.Combine(AppContext.BaseDirectory, "LevelServer.dll");
            _process = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" " + port) { RedirectStandardOutput = true, UseShellExecute = false });
            string line = _process.StandardOutput.ReadLine();
            Assert.Contains("listening", line ?? "");
        }

        public void Dispose()
        {
            if (!_process.HasExited) _process.Kill();
            _process.WaitForExit();
        }
    }
}
