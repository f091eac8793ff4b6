// Stands in for Pitaya's PitayaError: the error a failed request reports.
namespace Pitaya {
    public class PitayaError {
        public string Code { get; }
        public string Msg { get; }

        public PitayaError(string code, string msg) {
            Code = code;
            Msg = msg;
        }
    }
}
