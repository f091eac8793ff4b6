using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;

namespace BRIBEVEL.Core.Ntp
{
    /// <summary>
    /// SNTP client. Sync asks the clock server in the background; Ready turns true once it
    /// answered, and ServerTime then follows the server's clock.
    /// </summary>
    public class NtpClock
    {
        private const string serverHost = "clock.game-services.example";
        private const int serverPort = 123;
        private const int timeoutMillis = 5000;
        private static readonly DateTime ntpEpoch = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private volatile bool ready;
        private TimeSpan offset;

        public bool Ready => ready;

        /// <summary>
        /// The device clock corrected by the offset measured at the last sync, in UTC.
        /// </summary>
        public DateTime ServerTime => DateTime.UtcNow + offset;

        public void Sync()
        {
            ready = false;
            Task.Run(() =>
            {
                try
                {
                    offset = QueryOffset();
                    ready = true;
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Core: error while getting ntp clock: " + e.Message);
                }
            });
        }

        /// <summary>
        /// One request: offset = ((T2 - T1) + (T3 - T4)) / 2, with T1/T4 the device's send and
        /// receive times and T2/T3 the server's receive and transmit times.
        /// </summary>
        private static TimeSpan QueryOffset()
        {
            var request = new byte[48];
            request[0] = 0x1B; // version 3, client mode

            using (var udp = new UdpClient())
            {
                udp.Client.ReceiveTimeout = timeoutMillis;
                udp.Connect(serverHost, serverPort);
                var sent = DateTime.UtcNow;
                udp.Send(request, request.Length);
                IPEndPoint remote = null;
                var reply = udp.Receive(ref remote);
                var received = DateTime.UtcNow;
                if (reply.Length < 48)
                {
                    throw new Exception("short reply");
                }

                return TimeSpan.FromTicks(((ReadTimestamp(reply, 32) - sent) + (ReadTimestamp(reply, 40) - received)).Ticks / 2);
            }
        }

        private static DateTime ReadTimestamp(byte[] packet, int index)
        {
            var reader = new BinaryReader(new MemoryStream(packet, index, 8));
            ulong seconds = (uint)IPAddress.NetworkToHostOrder(reader.ReadInt32());
            ulong fraction = (uint)IPAddress.NetworkToHostOrder(reader.ReadInt32());
            return ntpEpoch.AddTicks((long)(seconds * TimeSpan.TicksPerSecond + (fraction * TimeSpan.TicksPerSecond >> 32)));
        }
    }
}
