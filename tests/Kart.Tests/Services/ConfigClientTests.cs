using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Utils;
using GameServer;
using Pitaya;
using SimpleJson;
using UnityEngine;
using Xunit;

namespace Kart.Tests.Services
{
    // The HTTPS answers and Pitaya's callbacks arrive from the player loop, so this steps it like the engine tests.
    [Collection("EngineLoop")]
    public class ConfigClientTests : IDisposable
    {
        static readonly string DataDir = Path.Combine(AppContext.BaseDirectory, "data");
        static readonly string[] ConfigNames = { "item", "upgrade", "product", "cup", "player", "task" };
        readonly Server server = new Server();
        readonly string hostMap = Environment.GetEnvironmentVariable("KART_HOST_MAP");

        public ConfigClientTests()
        {
            server.Start(DataDir, 0, 0);
            Environment.SetEnvironmentVariable("KART_HOST_MAP", "config-host.example=127.0.0.1:" + server.HttpsPort);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("KART_HOST_MAP", hostMap);
            server.Stop();
        }

        static void RunUntil(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(10), "timed out");
                EngineLoop.Step(0.02f);
                Thread.Sleep(5);
            }
        }

        static byte[] Served(string name) => File.ReadAllBytes(Path.Combine(DataDir, "configs", name + ".json"));

        [Fact]
        public void ConfigsComeOverPinnedHttpsIntoTheCollection()
        {
            // No stored hash, as on a first launch, so every config is downloaded.
            foreach (var name in ConfigNames)
            {
                File.Delete(Path.Combine(Application.temporaryCachePath, name + "-hash"));
            }
            var metagameClient = new MetagameClient("127.0.0.1", server.TcpPort, new PitayaClient());
            var queue = new MetagameClientQueue(metagameClient);
            metagameClient.Connect();
            RunUntil(() => metagameClient.IsConnected);

            var collection = new ConfigCollection();
            bool succeeded = false;
            string failure = null;
            new ConfigClient(queue).GetMetagameConfigs(collection, () => succeeded = true, (code, message) => failure = code + " " + message);
            RunUntil(() => succeeded || failure != null);

            Assert.Null(failure);
            // Each config is stored under the hash the server named it by.
            foreach (var name in ConfigNames)
            {
                Assert.Equal(Convert.ToHexStringLower(SHA1.HashData(Served(name))), File.ReadAllText(Path.Combine(Application.temporaryCachePath, name + "-hash")));
            }
            var item = System.Text.Encoding.UTF8.GetString(Served("item")).ToJson<JsonObject>();
            Assert.Equal(item.Get<JsonObject>("kartShop").Keys, collection.KartConfig.KartShopKeys);
            Assert.Equal(item.Get<JsonObject>("gachas").Keys, collection.GachaConfig.GachaIds);
            Assert.Equal(new[] { "cup_tutorial_0", "cup_tutorial_1" }, collection.GameModesConfig.AllStoryCupIdsTutorial);
            Assert.Equal(5, collection.PlayerConfig.MaxLevel);
            Assert.Equal(2, collection.UpgradeConfig.MaxTier());
            Assert.Equal(5, collection.IapConfig.GetIaps().Count());
            Assert.Contains("task_ranked", collection.TaskConfig.GetIds());
            Assert.True(collection.ItemConfig.IsConsumableItem("energyRefill"));
            metagameClient.Disconnect();
        }
    }
}
