using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using BRIBEVEL;
using BRIBEVEL.Core.Ntp;
using GameServer;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Kart.Tests.Core
{
    // AppDateTime is a manager on the shared player loop.
    [Collection("EngineLoop")]
    public class AppDateTimeTests : IDisposable
    {
        static readonly TimeSpan ServerAhead = TimeSpan.FromHours(3);

        public AppDateTimeTests()
        {
            Forget();
        }

        // Leaves no manager and no saved clock state behind.
        public void Dispose()
        {
            var running = Object.FindObjectOfType<AppDateTime>();
            if (running)
            {
                Object.DestroyImmediate(running.gameObject);
            }

            Forget();
        }

        static void Forget()
        {
            foreach (var key in new[] { "AppDateTimeServerOffset", "AppDateTime_LatestValidTime", "DateChangedDetector_LastValidatedDate" })
            {
                PlayerPrefs.DeleteKey(key);
            }
        }

        // A fresh launch: the manager made anew, as at start, on the first read of the time.
        static void Relaunch()
        {
            var running = Object.FindObjectOfType<AppDateTime>();
            if (running)
            {
                Object.DestroyImmediate(running.gameObject);
            }

            AppDateTime.Create();
        }

        static void Near(DateTime expected, DateTime actual)
        {
            Assert.InRange((actual - expected).TotalSeconds, -2, 2);
        }

        [Fact]
        public void KeepsTheSavedServerOffsetAndDistrustsAChangedDate()
        {
            // What a sync with a server clock ServerAhead of the device's leaves saved today.
            PlayerPrefs.SetString("AppDateTimeServerOffset", ServerAhead.ToString());
            new DateChangedDetector().ValidateDate();

            // Next launch on the same date: the saved offset holds before any sync.
            Relaunch();
            Assert.True(AppDateTime.Validated);
            Near(DateTime.UtcNow + ServerAhead, AppDateTime.UtcNow);
            var lastValid = AppDateTime.UtcNow;

            // Next launch after the device's date moved: time stays at the last valid moment.
            PlayerPrefs.SetString("DateChangedDetector_LastValidatedDate", "2000-01-01");
            Relaunch();
            Assert.False(AppDateTime.Validated);
            var frozen = AppDateTime.UtcNow;
            Near(lastValid, frozen);
            Thread.Sleep(50);
            Assert.Equal(frozen, AppDateTime.UtcNow);
        }

        [Fact]
        public void SyncsAgainWhenTheDateChangedWhilePaused()
        {
            var server = new Server();
            var hostMap = Environment.GetEnvironmentVariable("KART_HOST_MAP");
            server.Start(Path.Combine(AppContext.BaseDirectory, "data"), 0, 0);
            Environment.SetEnvironmentVariable("KART_HOST_MAP", "clock.game-services.example=127.0.0.1:" + server.HttpsPort);
            try
            {
                Relaunch();
                RunUntilValidated();

                // The device's date moves on while the game is paused; on resume the clock syncs again.
                PlayerPrefs.SetString("DateChangedDetector_LastValidatedDate", "2000-01-01");
                Object.FindObjectOfType<AppDateTime>().gameObject.SendMessage("OnApplicationPause", false);
                Assert.False(AppDateTime.Validated);
                RunUntilValidated();
            }
            finally
            {
                server.Stop();
                Environment.SetEnvironmentVariable("KART_HOST_MAP", hostMap);
            }
        }

        static void RunUntilValidated()
        {
            var clock = Stopwatch.StartNew();
            while (!AppDateTime.Validated)
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(10), "the clock never synced");
                EngineLoop.Step(0.02f);
                Thread.Sleep(5);
            }
        }
    }
}
