using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using BRIBEVEL.Kart.Client.Metagame;
using BRIBEVEL.Kart.Utils;
using GameServer;
using Google.Protobuf.WellKnownTypes;
using Pitaya;
using SimpleJson;
using UnityEngine;
using Xunit;

namespace Kart.Tests.Services
{
    // Pitaya's callbacks arrive from the player loop, so these tests step it like the engine tests.
    [Collection("EngineLoop")]
    public class MetagameServerTests : IDisposable
    {
        static readonly string DataDir = Path.Combine(AppContext.BaseDirectory, "data");
        readonly Server server = new Server();

        public MetagameServerTests()
        {
            server.Start(DataDir, 0, 0);
        }

        public void Dispose()
        {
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

        [Fact]
        public void RefillEnergyAnswerLandsInThePlayerCache()
        {
            var config = new PlayerConfig(File.ReadAllText(Path.Combine(DataDir, "configs", "player.json")).ToJson<JsonObject>());
            var playerCache = new PlayerCache(new Player(), config);
            playerCache.UpdateCache(new Protos.Player
            {
                Level = 1,
                HardCurrency = 500,
                Energy = new Protos.Energy { Energy_ = 2, StartDate = Timestamp.FromDateTime(DateTime.UtcNow) },
                Accounts = new Protos.Accounts()
            });
            var metagameClient = new MetagameClient("127.0.0.1", server.TcpPort, new PitayaClient());
            var queue = new MetagameClientQueue(metagameClient);
            metagameClient.Connect();
            RunUntil(() => metagameClient.IsConnected);

            var refilled = false;
            new PlayerClient(queue, playerCache, config).RefillEnergy(() => refilled = true, null);
            RunUntil(() => refilled);

            // The cost is spent locally; the energy comes from the route's answer file (a full bar).
            Assert.Equal(500 - config.EnergyRefillCost, playerCache.Hard);
            Assert.Equal(config.GetMaxEnergy(1), playerCache.Energy);
            metagameClient.Disconnect();
        }
    }
}
