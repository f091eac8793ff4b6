using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.Framework;
using BRIBEVEL.Kart.Client.UI.MainMenu;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Kart.Tests.Start
{
    /// <summary>
    /// The game started as the host starts it: the game-server stand-in in-process on free ports, a fresh
    /// data folder and the KART_* settings, the boot scene built by the host's Program, and the loop
    /// stepped until the main menu is presented over the garage. Dispose quits the game, stops the server
    /// and restores the settings and the folder.
    /// </summary>
    public sealed class StartedGame : IDisposable
    {
        public const float Frame = 1f / 30f;
        static readonly string[] Settings = { "KART_DATA_DIR", "KART_SERVER_HOST", "KART_SERVER_PORT", "KART_HOST_MAP" };
        readonly string[] saved = Array.ConvertAll(Settings, Environment.GetEnvironmentVariable);
        readonly string dataDir = Path.Combine(Path.GetTempPath(), "kart-start-" + Guid.NewGuid().ToString("N"));

        public readonly Server Server = new Server();
        public SceneWireframe Wireframe { get; private set; }
        public CacheCollection Caches { get; private set; }
        public ClientFactory ClientFactory { get; private set; }

        public StartedGame()
        {
            Server.Start(Path.Combine(AppContext.BaseDirectory, "data"), 0, 0);
            var https = "127.0.0.1:" + Server.HttpsPort;
            Environment.SetEnvironmentVariable("KART_DATA_DIR", dataDir);
            Environment.SetEnvironmentVariable("KART_SERVER_HOST", "localhost");
            Environment.SetEnvironmentVariable("KART_SERVER_PORT", Server.TcpPort.ToString());
            Environment.SetEnvironmentVariable("KART_HOST_MAP", "config-host.example=" + https + ";clock.game-services.example=" + https);
            // The prefs are read once per process: this makes them the fresh folder's.
            PlayerPrefs.DeleteAll();
            try
            {
                Start();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Builds the boot scene and steps to the main menu (again after Quit: the saved player's next run),
        /// until its deferred kart preview (AsyncUtils.DelayAction) stands in the garage.
        /// </summary>
        public void Start()
        {
            var gameInitializer = Field(Program.BuildBootScene(), "gameInitializer");
            Wireframe = (SceneWireframe)Field(gameInitializer, "wireframe");
            Caches = (CacheCollection)Field(gameInitializer, "cacheCollection");
            ClientFactory = (ClientFactory)Field(gameInitializer, "clientFactory");
            RunUntil(() => Wireframe.CurrentViewController is MainMenuViewController
                && Object.FindObjectsOfType<GarageFeaturedKartSpawnPoint>().Any(point => point.transform.childCount > 0), 20);
        }

        /// <summary>
        /// Unloads the boot scene, as quitting does: AppDelegate's OnDestroy ends the run and unloads the garage.
        /// </summary>
        public void Quit()
        {
            if (SceneManager.GetSceneByName("GameScene").isLoaded)
                SceneManager.UnloadSceneAsync("GameScene");
            RunUntil(() => !SceneManager.GetSceneByName("GameScene").isLoaded && !SceneManager.GetSceneByName("MobileGarage").isLoaded, 5);
        }

        public void Step(int frames)
        {
            for (var i = 0; i < frames; i++)
            {
                EngineLoop.Step(Frame);
            }
        }

        /// <summary>
        /// Steps frames until done holds; fails after that many seconds of real time.
        /// </summary>
        public void RunUntil(Func<bool> done, double seconds)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(seconds), "not reached in " + seconds + " s");
                EngineLoop.Step(Frame);
            }
        }

        public void Dispose()
        {
            Quit();
            Server.Stop();
            for (var i = 0; i < Settings.Length; i++)
            {
                Environment.SetEnvironmentVariable(Settings[i], saved[i]);
            }
            Directory.Delete(dataDir, true);
        }

        static object Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }
    }
}
