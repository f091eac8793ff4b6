/*
 * Formats a protobuf message as JSON for logging. It returns "[null]" for a null message,
 * formatter or result, and "[error]" when formatting throws.
 */
using Google.Protobuf;
using System;

namespace BRIBEVEL.Kart.Client.Metagame {
    public static class MetagameClientEx {
        public static string ProtoToString(this IMessage msg) {
            if (msg == null) {
                return "[null]";
            }

            // The shared default formatter is reused, so no formatter is built per call.
            var formatter = Google.Protobuf.JsonFormatter.Default;
            if (formatter == null) {
                return "[null]";
            }

            var str = "[null]";
            try {
                str = formatter.Format(msg);
            }
            catch (Exception) {
                // There are a few cyclic-dependency structs which break the serializer
                str = "[error]";
            }

            return str ?? "[null]";
        }
    }
}
