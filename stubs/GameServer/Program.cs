// Starts the game-server stand-in with its settings from the environment.
using System;
using System.IO;
using System.Threading;

namespace GameServer {
    public static class Program {
        /// <summary>
        /// KART_SERVER_PORT (Pitaya TCP, default 7400), KART_HTTPS_PORT (configs and clock, default
        /// 7443); the data folder is the first argument, else the data folder beside the program.
        /// </summary>
        public static void Main(string[] args) {
            var dataDir = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "data");
            var server = new Server();
            server.Start(dataDir, Port("KART_SERVER_PORT", 7400), Port("KART_HTTPS_PORT", 7443));
            Console.WriteLine("GameServer: Pitaya on 127.0.0.1:" + server.TcpPort + ", HTTPS on 127.0.0.1:" + server.HttpsPort + ", data " + Path.GetFullPath(dataDir));
            Thread.Sleep(Timeout.Infinite);
        }

        private static int Port(string name, int fallback) {
            var value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : int.Parse(value);
        }
    }
}
