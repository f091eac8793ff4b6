using System;
using System.Buffers.Binary;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using BRIBEVEL;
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

        readonly UdpClient clockServer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        readonly string hostMap = Environment.GetEnvironmentVariable("KART_HOST_MAP");

        public AppDateTimeTests()
        {
            // An SNTP server on this machine whose clock is ServerAhead of the device's.
            Task.Run(() =>
            {
                try
                {
                    while (true)
                    {
                        IPEndPoint client = null;
                        clockServer.Receive(ref client);
                        var reply = new byte[48];
                        reply[0] = 0x1C;
                        WriteTimestamp(reply, 32, DateTime.UtcNow + ServerAhead);
                        WriteTimestamp(reply, 40, DateTime.UtcNow + ServerAhead);
                        clockServer.Send(reply, reply.Length, client);
                    }
                }
                catch (Exception)
                {
                }
            });
            var port = ((IPEndPoint)clockServer.Client.LocalEndPoint).Port;
            Environment.SetEnvironmentVariable("KART_HOST_MAP", $"clock.game-services.example=127.0.0.1:{port}");
            Forget();
        }

        // Leaves no manager and no saved clock state behind.
        public void Dispose()
        {
            clockServer.Dispose();
            Environment.SetEnvironmentVariable("KART_HOST_MAP", hostMap);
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

        static void WriteTimestamp(byte[] packet, int index, DateTime time)
        {
            var ticks = (time - new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).Ticks;
            BinaryPrimitives.WriteUInt32BigEndian(packet.AsSpan(index), (uint)(ticks / TimeSpan.TicksPerSecond));
            BinaryPrimitives.WriteUInt32BigEndian(packet.AsSpan(index + 4), (uint)(((ticks % TimeSpan.TicksPerSecond) << 32) / TimeSpan.TicksPerSecond));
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
        public void FollowsTheServerClockAndDistrustsAChangedDate()
        {
            Relaunch();
            var clock = Stopwatch.StartNew();
            while (!AppDateTime.Validated)
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(10), "the clock never synced");
                EngineLoop.Step(0.02f);
                Thread.Sleep(5);
            }

            Near(DateTime.UtcNow + ServerAhead, AppDateTime.UtcNow);

            // Next launch on the same date: the saved offset holds before any sync.
            clockServer.Dispose();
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
