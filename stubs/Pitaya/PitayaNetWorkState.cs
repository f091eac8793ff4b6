// Stands in for Pitaya's PitayaNetWorkState: the network events PitayaClient raises.
namespace Pitaya {
    public enum PitayaNetWorkState {
        CONNECTED,
        DISCONNECTED,
        TIMEOUT
    }
}
