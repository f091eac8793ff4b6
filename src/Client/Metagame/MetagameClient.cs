/*
 * Wraps a Pitaya client for a fixed host and port, turning its network state changes into
 * Connected, Reconnected, Disconnected, Failed, UpdateRequired and Maintenance events. Connect and
 * Reconnect each subscribe a handler that tags state changes with the operation that started them,
 * and CancelEventHandlers removes that handler after a disconnect or timeout. Requests go through
 * a wrapper that turns the update-required and maintenance error codes into a disconnect plus an
 * event before the caller's failure runs. Reconnect only acts after a first attempt has reached a
 * connected, disconnected or timeout state.
 */
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Pitaya;
using System;

namespace BRIBEVEL.Kart.Client.Metagame {
    /// <summary>
    /// Implementation of pitaya client with static endpoints
    /// </summary>
    public class MetagameClient {
        public bool IsConnected => client.State == PitayaClientState.CONNECTED;
        public bool IsConnecting => client.State == PitayaClientState.CONNECTING;

        public event Action<MetagameClient> Connected;
        public event Action<MetagameClient> Failed;
        public event Action<MetagameClient> Reconnected;
        // should only be called when connection was forcefully terminated
        public event Action<MetagameClient> Disconnected;
        public event Action<MetagameClient> UpdateRequired;
        public event Action<MetagameClient> Maintenance;
        private readonly Pitaya.PitayaClient client;
        private readonly string host;
        private readonly int port;
        /// <summary>
        /// Set by the first CONNECTED seen through Connect and by CancelEventHandlers; until then
        /// Reconnect returns without doing anything.
        /// </summary>
        private bool hasTriedOnce;

        public MetagameClient(string host, int port, PitayaClient client) {
            this.host = host;
            this.port = port;
            this.client = client;
        }

        public void Connect() {
            // This handler stays subscribed after CONNECTED; only CancelEventHandlers or
            // Disconnect removes it.
            client.NetWorkStateChangedEvent += OnNetworkStateChangedDueConnect;
            client.Connect(host, port);
        }

        /// <summary>
        /// Assigning null to the events is allowed inside their declaring class and detaches all
        /// subscribers at once.
        /// </summary>
        public void ClearCallbacks() {
            Connected = null;
            Failed = null;
            Reconnected = null;
            Disconnected = null;
            UpdateRequired = null;
            Maintenance = null;
        }

        public void Destroy() {
            client.Dispose();
        }

        public void Reconnect() {
            if (!hasTriedOnce) { return; }
            client.NetWorkStateChangedEvent += OnNetworkStateChangedDueReconnect;
            client.Connect(host, port);
        }

        public void Request<T>(string route, IMessage parameters, int timeout, Action<T> success, Action<string, string> failure) {
            // A null parameters value is replaced with an empty protobuf message.
            client.Request<T>(route, parameters ?? new Empty(), timeout, success, (error) => {
                // Both special codes call Disconnect first, which unsubscribes the state handlers,
                // so this shutdown raises no Disconnected event. The caller's failure callback
                // still runs afterwards.
                if (error.Code == "KAR-426") {
                    // Show a modal telling the player to update their game
                    Disconnect();
                    UpdateRequired?.Invoke(this);
                }
                else if (error.Code == "KAR-503") {
                    // Show a modal telling the player the game is in maintenance and when it will be back
                    Disconnect();
                    Maintenance?.Invoke(this);
                }

                failure.Invoke(
                    error.Code,
                    error.Msg
                );
            });
        }

        public void Subscribe<T>(string route, Action<T> callback) {
            client.OnRoute(route, callback);
        }

        public void Unsubscribe(string route) {
            client.OffRoute(route);
        }

        /// <summary>
        /// Removing both handlers before disconnecting keeps this deliberate disconnect from
        /// raising Disconnected or Failed. Using -= on a handler that is not subscribed has no
        /// effect.
        /// </summary>
        public void Disconnect() {
            client.NetWorkStateChangedEvent -= OnNetworkStateChangedDueConnect;
            client.NetWorkStateChangedEvent -= OnNetworkStateChangedDueReconnect;
            client.Disconnect();
        }

        /// <summary>
        /// Unlike Disconnect, this leaves the state handlers subscribed, so the resulting
        /// DISCONNECTED state reaches OnNetworkStateChanged.
        /// </summary>
        public void ForceDisconnect() {
            // This will trigger DISCONNECTED callback
            client.Disconnect();
        }

        private void OnNetworkStateChangedDueConnect(PitayaNetWorkState networkState) {
            OnNetworkStateChanged(Operation.Connect, networkState);
        }
        private void OnNetworkStateChangedDueReconnect(PitayaNetWorkState networkState) {
            OnNetworkStateChanged(Operation.Reconnect, networkState);
        }
        private void OnNetworkStateChanged(Operation operation, PitayaNetWorkState networkState) {
            switch (networkState) {
                case PitayaNetWorkState.CONNECTED:
                    switch (operation) {
                        case Operation.Connect:
                            Connected?.Invoke(this);
                            // prevents unecessary Disconnected callbacks when connection fails.
                            hasTriedOnce = true;
                            break;
                        case Operation.Reconnect:
                            Reconnected?.Invoke(this);
                            break;
                    }

                    break;
                case PitayaNetWorkState.DISCONNECTED:
                    // A DISCONNECTED network event is acted on only if the client itself reports
                    // DISCONNECTED or WAITING_RECONNECT. In that case, the handler for the
                    // operation is removed before Disconnected fires.
                    if (client.State == PitayaClientState.DISCONNECTED || client.State == PitayaClientState.WAITING_RECONNECT) {
                        CancelEventHandlers(operation);
                        Disconnected?.Invoke(this);
                    }

                    break;
                case PitayaNetWorkState.TIMEOUT:
                    // If a timeout occurs after login
                    // we should show the 'error' popup
                    CancelEventHandlers(operation);
                    Failed?.Invoke(this);

                    break;
            }
        }

        private void CancelEventHandlers(Operation operation) {
            this.hasTriedOnce = true;
            switch (operation) {
                case Operation.Connect:
                    client.NetWorkStateChangedEvent -= OnNetworkStateChangedDueConnect;
                    break;
                case Operation.Reconnect:
                    client.NetWorkStateChangedEvent -= OnNetworkStateChangedDueReconnect;
                    break;
            }
        }

        #region Phantom Operation
        private enum Operation {
            Connect,
            Reconnect
        }
        #endregion
    }
}
