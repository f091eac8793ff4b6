// Stands in for the game server: answers Pitaya routes from JSON files over TCP, serves the configs and the clock over HTTPS.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServer {
    /// <summary>
    /// One JSON envelope per line in both directions: the client sends {id, route, body}; the server
    /// answers {id, route, body} or {id, route, error: {code, msg}}, and pushes {route, body}.
    /// </summary>
    public class Server {
        private const string HashRoute = "metagame.metagameHandler.metagameHash";
        private readonly ConcurrentDictionary<string, string> answers = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, JsonObject> errors = new ConcurrentDictionary<string, JsonObject>();
        private readonly List<StreamWriter> sessions = new List<StreamWriter>();
        private string dataDir;
        private X509Certificate2 certificate;
        private TcpListener game;
        private TcpListener https;

        public int TcpPort => ((IPEndPoint)game.LocalEndpoint).Port;
        public int HttpsPort => ((IPEndPoint)https.LocalEndpoint).Port;

        /// <summary>
        /// Listens on loopback; a port of 0 takes any free one (see TcpPort, HttpsPort).
        /// </summary>
        public void Start(string dataDir, int tcpPort, int httpsPort) {
            this.dataDir = dataDir;
            certificate = X509CertificateLoader.LoadPkcs12FromFile(Path.Combine(AppContext.BaseDirectory, "server.p12"), "");
            game = new TcpListener(IPAddress.Loopback, tcpPort);
            https = new TcpListener(IPAddress.Loopback, httpsPort);
            game.Start();
            https.Start();
            _ = Accept(game, ServeGame);
            _ = Accept(https, ServeHttps);
        }

        public void Stop() {
            game.Stop();
            https.Stop();
            lock (sessions) {
                foreach (var session in sessions) { session.BaseStream.Close(); }
            }
        }

        /// <summary>
        /// Answers the route with this protobuf JSON from now on, instead of its file.
        /// </summary>
        public void SetAnswer(string route, string json) => answers[route] = json;

        /// <summary>
        /// Answers the route with this error from now on; a null code answers normally again.
        /// </summary>
        public void SetError(string route, string code, string msg) {
            if (code == null) { errors.TryRemove(route, out _); }
            else { errors[route] = new JsonObject { ["code"] = code, ["msg"] = msg }; }
        }

        /// <summary>
        /// Sends a push message to every connected client.
        /// </summary>
        public void Push(string route, string json) {
            var line = new JsonObject { ["route"] = route, ["body"] = JsonNode.Parse(json) }.ToJsonString();
            lock (sessions) {
                foreach (var session in sessions) { Send(session, line); }
            }
        }

        private static async Task Accept(TcpListener listener, Func<TcpClient, Task> serve) {
            while (true) {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => serve(client));
            }
        }

        private async Task ServeGame(TcpClient client) {
            using (client) {
                var reader = new StreamReader(client.GetStream(), Encoding.UTF8);
                var writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true };
                lock (sessions) { sessions.Add(writer); }
                try {
                    string line;
                    while ((line = await reader.ReadLineAsync()) != null) {
                        var request = JsonNode.Parse(line);
                        var route = (string)request["route"];
                        Console.WriteLine("GameServer: " + route + " " + request["body"]?.ToJsonString());
                        Send(writer, Answer(request["id"].DeepClone(), route).ToJsonString());
                    }
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException) { }
                finally {
                    lock (sessions) { sessions.Remove(writer); }
                }
            }
        }

        private JsonObject Answer(JsonNode id, string route) {
            var answer = new JsonObject { ["id"] = id, ["route"] = route };
            if (errors.TryGetValue(route, out var error)) {
                answer["error"] = error.DeepClone();
                return answer;
            }

            var file = Path.Combine(dataDir, "routes", route + ".json");
            if (answers.TryGetValue(route, out var json)) { answer["body"] = JsonNode.Parse(json); }
            else if (File.Exists(file)) { answer["body"] = JsonNode.Parse(File.ReadAllText(file)); }
            else if (route == HashRoute) { answer["body"] = new JsonObject { ["hashes"] = Hashes() }; }
            else { answer["error"] = new JsonObject { ["code"] = "PIT-404", ["msg"] = "route not found: " + route }; }
            return answer;
        }

        private static void Send(StreamWriter writer, string line) {
            lock (writer) {
                try { writer.WriteLine(line); }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Each config file under data/configs is named by the SHA-1 of its content.
        /// </summary>
        private JsonObject Hashes() {
            var hashes = new JsonObject();
            foreach (var file in Directory.GetFiles(Path.Combine(dataDir, "configs"), "*.json")) {
                hashes[Path.GetFileNameWithoutExtension(file)] = Convert.ToHexStringLower(SHA1.HashData(File.ReadAllBytes(file)));
            }

            return hashes;
        }

        /// <summary>
        /// GET / gives the clock (epoch seconds as text), GET /&lt;hash&gt; the config file with that hash.
        /// </summary>
        private async Task ServeHttps(TcpClient client) {
            using (client)
            using (var stream = new SslStream(client.GetStream())) {
                try {
                    await stream.AuthenticateAsServerAsync(certificate, false, false);
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    var path = (await reader.ReadLineAsync()).Split(' ')[1].TrimStart('/');
                    while (!string.IsNullOrEmpty(await reader.ReadLineAsync())) { }

                    byte[] body = null;
                    if (path == "") { body = Encoding.ASCII.GetBytes(DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString()); }
                    else {
                        foreach (var entry in Hashes()) {
                            if ((string)entry.Value == path) { body = File.ReadAllBytes(Path.Combine(dataDir, "configs", entry.Key + ".json")); }
                        }
                    }

                    Console.WriteLine("GameServer: GET /" + path + (body == null ? " 404" : " 200"));
                    var head = body == null ? "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\n" : "HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\n";
                    await stream.WriteAsync(Encoding.ASCII.GetBytes(head + "Connection: close\r\n\r\n"));
                    if (body != null) { await stream.WriteAsync(body); }
                }
                catch (Exception e) when (e is IOException || e is AuthenticationException) {
                    Console.WriteLine("GameServer: HTTPS " + e.Message);
                }
            }
        }
    }
}
