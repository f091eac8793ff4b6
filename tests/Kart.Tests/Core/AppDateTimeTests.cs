using System;
using System.Threading;
using BRIBEVEL;
using BRIBEVEL.Core.Ntp;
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
    }
}
