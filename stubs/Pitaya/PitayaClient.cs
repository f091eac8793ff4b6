// Stands in for Pitaya's PitayaClient: TCP to the game server, one JSON envelope per line, callbacks on the main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace Pitaya {
    /// <summary>
    /// Sends {id, route, body} per request; the server answers {id, route, body} or
    /// {id, route, error: {code, msg}}, and pushes {route, body}. Bodies are protobuf JSON.
    /// Every callback and event runs from the player loop (MainQueueDispatcher).
    /// </summary>
    public class PitayaClient : IDisposable {
        private const int ConnectTimeoutSeconds = 10;

        public event Action<PitayaNetWorkState> NetWorkStateChangedEvent;
        public PitayaClientState State { get; private set; } = PitayaClientState.DISCONNECTED;

        private readonly Dictionary<uint, (Action<string> Success, Action<PitayaError> Failure)> pending = new Dictionary<uint, (Action<string>, Action<PitayaError>)>();
        private readonly Dictionary<string, Action<string>> routes = new Dictionary<string, Action<string>>();
        private TcpClient connection;
        private StreamWriter writer;
        private uint lastId;

        /// <summary>
        /// The outcome arrives later as NetWorkStateChangedEvent: CONNECTED, DISCONNECTED (refused)
        /// or TIMEOUT.
        /// </summary>
        public void Connect(string host, int port) {
            Close(null);
            var tcp = connection = new TcpClient();
            State = PitayaClientState.CONNECTING;
            Task.Run(async () => {
                try {
                    using (var timeout = new CancellationTokenSource(ConnectTimeoutSeconds * 1000)) {
                        await tcp.ConnectAsync(host, port, timeout.Token);
                    }
                }
                catch (OperationCanceledException) {
                    MainQueueDispatcher.Post(() => Ended(tcp, PitayaNetWorkState.TIMEOUT));
                    return;
                }
                catch (Exception) {
                    MainQueueDispatcher.Post(() => Ended(tcp, PitayaNetWorkState.DISCONNECTED));
                    return;
                }

                // CONNECTED is raised as soon as TCP connects, with no handshake or heartbeats,
                // while a Pitaya client first exchanges a handshake with the server.
                MainQueueDispatcher.Post(() => Opened(tcp));
                try {
                    var reader = new StreamReader(tcp.GetStream(), Encoding.UTF8);
                    string line;
                    while ((line = await reader.ReadLineAsync()) != null) {
                        var received = line;
                        MainQueueDispatcher.Post(() => Receive(tcp, received));
                    }
                }
                catch (Exception) { }
                MainQueueDispatcher.Post(() => Ended(tcp, PitayaNetWorkState.DISCONNECTED));
            });
        }

        /// <summary>
        /// Closes the connection and, if there was one, raises DISCONNECTED from the player loop.
        /// </summary>
        public void Disconnect() {
            if (connection == null) { return; }
            Close(new PitayaError("PC_RC_RESET", "disconnected"));
            MainQueueDispatcher.Post(() => NetWorkStateChangedEvent?.Invoke(PitayaNetWorkState.DISCONNECTED));
        }

        public void Dispose() {
            Close(null);
            routes.Clear();
        }

        /// <summary>
        /// Calls exactly one of the callbacks: success with the decoded answer, or failure with the
        /// server's error, a timeout (timeout in seconds) or a lost connection.
        /// </summary>
        public void Request<T>(string route, IMessage msg, int timeout, Action<T> action, Action<PitayaError> errorAction) {
            var id = ++lastId;
            pending[id] = (body => {
                T message;
                try { message = Decode<T>(body); }
                catch (IOException e) {
                    errorAction(new PitayaError("PC_RC_ERROR", e.Message));
                    return;
                }
                action(message);
            }, errorAction);
            if (writer == null) {
                MainQueueDispatcher.Post(() => Fail(id, new PitayaError("PC_RC_INVALID_STATE", "not connected")));
                return;
            }

            var envelope = new JsonObject { ["id"] = id, ["route"] = route, ["body"] = JsonNode.Parse(JsonFormatter.Default.Format(msg)) };
            try { writer.WriteLine(envelope.ToJsonString()); }
            catch (IOException) { }
            Task.Delay(timeout * 1000).ContinueWith(_ => MainQueueDispatcher.Post(() => Fail(id, new PitayaError("PC_RC_TIMEOUT", "request timeout"))));
        }

        public void OnRoute<T>(string route, Action<T> action) {
            routes[route] = body => action(Decode<T>(body));
        }

        public void OffRoute(string route) {
            routes.Remove(route);
        }

        private void Opened(TcpClient tcp) {
            if (tcp != connection) { return; }
            writer = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) { AutoFlush = true };
            State = PitayaClientState.CONNECTED;
            NetWorkStateChangedEvent?.Invoke(PitayaNetWorkState.CONNECTED);
        }

        private void Ended(TcpClient tcp, PitayaNetWorkState networkState) {
            if (tcp != connection) { return; }
            Close(new PitayaError("PC_RC_RESET", "connection lost"));
            NetWorkStateChangedEvent?.Invoke(networkState);
        }

        /// <summary>
        /// Forgets the connection; pending requests fail with the given error (from the player loop),
        /// or are dropped.
        /// </summary>
        private void Close(PitayaError error) {
            connection?.Close();
            connection = null;
            writer = null;
            State = PitayaClientState.DISCONNECTED;
            var failed = new List<(Action<string>, Action<PitayaError> Failure)>(pending.Values);
            pending.Clear();
            if (error == null) { return; }
            foreach (var request in failed) { MainQueueDispatcher.Post(() => request.Failure(error)); }
        }

        private void Receive(TcpClient tcp, string line) {
            if (tcp != connection) { return; }
            var envelope = JsonNode.Parse(line);
            var body = envelope["body"]?.ToJsonString() ?? "{}";
            if (envelope["id"] == null) {
                if (routes.TryGetValue((string)envelope["route"], out var push)) { push(body); }
                return;
            }

            var id = (uint)envelope["id"];
            if (!pending.Remove(id, out var request)) { return; }
            var error = envelope["error"];
            if (error != null) {
                request.Failure(new PitayaError((string)error["code"], (string)error["msg"]));
                return;
            }

            request.Success(body);
        }

        private void Fail(uint id, PitayaError error) {
            if (pending.Remove(id, out var request)) { request.Failure(error); }
        }

        private static T Decode<T>(string json) {
            var descriptor = (MessageDescriptor)typeof(T).GetProperty("Descriptor", BindingFlags.Public | BindingFlags.Static).GetValue(null);
            return (T)JsonParser.Default.Parse(json, descriptor);
        }
    }
}
