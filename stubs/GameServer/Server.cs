// Stands in for the game server: answers Pitaya routes from JSON files over TCP, serves the configs and the clock over HTTPS and takes the ghost uploads.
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
    /// Over HTTPS it also stands for the ghost storage: a PUT stores its body under its path.
    /// </summary>
    public class Server {
        private const string HashRoute = "metagame.metagameHandler.metagameHash";
        private readonly ConcurrentDictionary<string, string> answers = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, JsonObject> errors = new ConcurrentDictionary<string, JsonObject>();
        private readonly ConcurrentDictionary<string, string> requests = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, string> uploads = new ConcurrentDictionary<string, string>();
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
        /// The body (protobuf JSON) of the route's last request; null before any.
        /// </summary>
        public string LastRequest(string route) => requests.TryGetValue(route, out var body) ? body : null;

        /// <summary>
        /// The body of the last PUT to this path (e.g. "/ghosts/ghost-1"); null before any.
        /// </summary>
        public string Uploaded(string path) => uploads.TryGetValue(path, out var body) ? body : null;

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
                        requests[route] = request["body"]?.ToJsonString();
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

        private static async Task<string> ReadLine(Stream stream) {
            var line = new List<byte>();
            var one = new byte[1];
            while (await stream.ReadAsync(one) == 1 && one[0] != '\n') {
                if (one[0] != '\r') { line.Add(one[0]); }
            }

            return Encoding.ASCII.GetString(line.ToArray());
        }

        /// <summary>
        /// GET / gives the clock (epoch seconds as text), GET /&lt;hash&gt; the config file with that hash;
        /// PUT /&lt;path&gt; stores its body (UTF-8 text).
        /// </summary>
        private async Task ServeHttps(TcpClient client) {
            using (client)
            using (var stream = new SslStream(client.GetStream())) {
                try {
                    await stream.AuthenticateAsServerAsync(certificate, false, false);
                    var start = (await ReadLine(stream)).Split(' ');
                    var path = start[1].TrimStart('/');
                    var length = 0;
                    string header;
                    while ((header = await ReadLine(stream)) != "") {
                        if (header.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) { length = int.Parse(header.Substring(15).Trim()); }
                    }

                    byte[] body = null;
                    if (start[0] == "PUT") {
                        var data = new byte[length];
                        await stream.ReadExactlyAsync(data);
                        uploads[start[1]] = Encoding.UTF8.GetString(data);
                        body = new byte[0];
                    }
                    else if (path == "") { body = Encoding.ASCII.GetBytes(DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString()); }
                    else {
                        foreach (var entry in Hashes()) {
                            if ((string)entry.Value == path) { body = File.ReadAllBytes(Path.Combine(dataDir, "configs", entry.Key + ".json")); }
                        }
                    }

                    Console.WriteLine("GameServer: " + start[0] + " /" + path + (body == null ? " 404" : " 200"));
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
