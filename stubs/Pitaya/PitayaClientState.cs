// Stands in for Pitaya's PitayaClientState: the connection state PitayaClient reports.
namespace Pitaya {
    public enum PitayaClientState {
        DISCONNECTED,
        CONNECTING,
        CONNECTED,
        WAITING_RECONNECT
    }
}
