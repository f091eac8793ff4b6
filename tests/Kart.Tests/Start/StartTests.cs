using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using BRIBEVEL.Kart.App;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Client.UI.MainMenu;
using GameServer;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Kart.Tests.Start
{
    // The start as the host runs it: the boot scene's AppDelegate through GameInitializer to the main menu.
    [Collection("EngineLoop")]
    public class StartTests : IDisposable
    {
        static readonly string[] Settings = { "KART_DATA_DIR", "KART_SERVER_HOST", "KART_SERVER_PORT", "KART_HOST_MAP" };
        readonly string[] saved = Array.ConvertAll(Settings, Environment.GetEnvironmentVariable);
        readonly string dataDir = Path.Combine(Path.GetTempPath(), "kart-start-" + Guid.NewGuid().ToString("N"));
        readonly Server server = new Server();

        public StartTests()
        {
            server.Start(Path.Combine(AppContext.BaseDirectory, "data"), 0, 0);
            var https = "127.0.0.1:" + server.HttpsPort;
            Environment.SetEnvironmentVariable("KART_DATA_DIR", dataDir);
            Environment.SetEnvironmentVariable("KART_SERVER_HOST", "localhost");
            Environment.SetEnvironmentVariable("KART_SERVER_PORT", server.TcpPort.ToString());
            Environment.SetEnvironmentVariable("KART_HOST_MAP", "config-host.example=" + https + ";clock.game-services.example=" + https);
            // The prefs are read once per process: this makes them the fresh folder's.
            PlayerPrefs.DeleteAll();
        }

        public void Dispose()
        {
            server.Stop();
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

        static CacheCollection StartToMainMenu()
        {
            var appDelegate = Program.BuildBootScene();
            var caches = (CacheCollection)Field(Field(appDelegate, "gameInitializer"), "cacheCollection");
            var clock = Stopwatch.StartNew();
            while (!(Object.FindObjectOfType<MainMenuView>() && Object.FindObjectOfType<GarageView>() && caches.KartCache?.Karts != null
                && caches.StoreCache.Offers != null && caches.TaskCache.GetTaskEvent("task_win").Started))
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(20), "the main menu did not come up");
                EngineLoop.Step(1f / 30f);
                Thread.Sleep(5);
            }
            Object.Destroy(appDelegate.gameObject);
            return caches;
        }

        [Fact]
        public void NewPlayerReachesTheMainMenuAndTheSavedOneAuthenticatesNextTime()
        {
            var caches = StartToMainMenu();
            Assert.Equal("player-1", caches.PlayerCache.Id);
            Assert.Equal(10000, caches.PlayerCache.Soft);
            Assert.Equal(2, caches.KartCache.Karts.Count);
            Assert.Equal(2, caches.StoreCache.AmountAvailableOffers);
            Assert.Equal(15, caches.TaskCache.GetTaskEvent("task_win").Rank.CurrentPoints);

            // The next run must take the saved player's authenticate path: creating would fail now.
            server.SetError("metagame.playerHandler.create", "KAR-500", "no second account");
            caches = StartToMainMenu();
            Assert.Equal("player-1", caches.PlayerCache.Id);
            Assert.Equal(2, caches.KartCache.Karts.Count);
        }
    }
}
