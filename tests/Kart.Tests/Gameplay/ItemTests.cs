/*
 * Starts a local game server and points the clock host at it through KART_HOST_MAP, then waits for
 * AppDateTime to sync before the test runs. The test has a bot summon and drop a banana, drives
 * the player's kart into it, and checks speed, endurance, coins and the banana's collider. Dispose
 * destroys the clock, clears its keys, stops the server and restores the variable.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using BRIBEVEL;
using BRIBEVEL.Kart.Client.Gameplay;
using BRIBEVEL.Kart.Client.Metagame;
using GameServer;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Kart.Tests.Gameplay
{
    [Collection("EngineLoop")]
    public class ItemTests : IDisposable
    {
        /// <summary>
        /// Matches the stub's default fixedDeltaTime of 0.02, so at timeScale 1 each
        /// EngineLoop.Step(Frame) runs exactly one fixed step, and time and fixed time stay equal.
        /// </summary>
        const float Frame = 0.02f;
        static readonly string[] ClockKeys = { "AppDateTimeServerOffset", "AppDateTime_LatestValidTime", "DateChangedDetector_LastValidatedDate" };

        /// <summary>
        /// Read before the constructor overwrites it. With this value, Dispose can restore the
        /// runner's setting, or remove the variable if it was unset.
        /// </summary>
        readonly string hostMap = Environment.GetEnvironmentVariable("KART_HOST_MAP");
        readonly Server server = new Server();

        /// <summary>
        /// Item timings follow AppDateTime, which stands still until it has synced with the
        /// server's clock: the game server stand-in gives it one.
        /// </summary>
        public ItemTests()
        {
            // Started before the host map below is set, because the map reads its HttpsPort.
            server.Start(Path.Combine(AppContext.BaseDirectory, "data"), 0, 0);
            Environment.SetEnvironmentVariable("KART_HOST_MAP", "clock.game-services.example=127.0.0.1:" + server.HttpsPort);
            // Create then starts with no saved offset or validated date left over from an earlier
            // test.
            DestroyClock();
            AppDateTime.Create();
            var clock = Stopwatch.StartNew();
            // Each step runs the manager's frame code, and the sleep lets wall time pass for the
            // sync. After 10 s the assert fails instead of looping forever.
            while (!AppDateTime.Validated)
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(10), "the clock never synced");
                EngineLoop.Step(Frame);
                Thread.Sleep(5);
            }
        }

        public void Dispose()
        {
            DestroyClock();
            server.Stop();
            Environment.SetEnvironmentVariable("KART_HOST_MAP", hostMap);
        }

        static void DestroyClock()
        {
            var running = Object.FindObjectOfType<AppDateTime>();
            if (running)
            {
                Object.DestroyImmediate(running.gameObject);
            }

            Array.ForEach(ClockKeys, PlayerPrefs.DeleteKey);
        }

        /// <summary>
        /// A bot drops a banana from the item pools; the player's kart, driven by its input
        /// handler, runs into it. Item timings are on the wall clock, so the frames take real time.
        /// </summary>
        [Fact]
        public void BananaHitStopsTheKartWearsItAndDropsItsCoins()
        {
            using var setup = new RaceSetup();
            setup.AssetsFactory.InitPools();
            var dropper = setup.CreateKart("bot", 1, true);
            var victim = setup.CreateKart("player", 2, false);
            dropper.transform.position = new Vector3(RaceSetup.Radius, 0.5f, 10f);
            victim.transform.position = new Vector3(RaceSetup.Radius, 0.5f, -20f);
            var input = victim.gameObject.AddComponent<PlayerInputHandler>();
            input.Controllable = victim.GetComponent<KartPhysics>();
            // Off until the banana is down, so the victim's kart is not driven before then.
            input.SetActive(false);
            // The coins the hit should scatter; the last asserts count them loose.
            victim.Coins = 3;

            dropper.AddItem(ItemId.Banana);
            var clock = Stopwatch.StartNew();
            Banana banana;
            // The banana may appear only some frames after AddItem, so this polls with real sleeps
            // under a 5 s limit.
            while ((banana = Object.FindObjectsOfType<Banana>().FirstOrDefault(b => b.Owner == dropper.GetComponent<KartItem>())) == null)
            {
                Assert.True(clock.Elapsed.TotalSeconds < 5, "the banana was not summoned");
                EngineLoop.Step(Frame);
                Thread.Sleep(10);
            }

            dropper.GetComponent<KartPhysics>().OnUseItem();
            input.SetActive(true);
            // Runs until endurance drops below 100. 5 / Frame allows 250 frames, which is 5 s of
            // engine time.
            for (var frame = 0; victim.PhysicsAttributes.EndurancePercentage == 100f; frame++)
            {
                Assert.True(frame < 5 / Frame, "the banana was not hit");
                EngineLoop.Step(Frame);
            }

            var velocity = victim.GetComponent<Rigidbody>().velocity;
            Assert.True(new Vector2(velocity.x, velocity.z).magnitude < 0.5f);
            // The banana's 10 damage, at the dropper's attack against the victim's equal defense.
            Assert.Equal(90f, victim.PhysicsAttributes.EndurancePercentage);
            Assert.Equal(0, victim.Coins);
            // Scattered coins have no parent; 3 is what the victim held.
            Assert.Equal(3, Object.FindObjectsOfType<Coin>().Count(c => c.transform.parent == null));
            Assert.False(banana.GetComponent<Collider>().enabled);
        }
    }
}
