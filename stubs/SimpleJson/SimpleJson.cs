// Stands in for SimpleJson (the JSON reader bundled with the Pitaya client); the parsing is handed on to System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace SimpleJson
{
    /// <summary>
    /// A JSON object: keys in document order, values as SimpleJson gives them.
    /// </summary>
    public class JsonObject : Dictionary<string, object>
    {
        public override string ToString() { return JsonSerializer.Serialize<object>(this); }
    }

    public class JsonArray : List<object>
    {
        public override string ToString() { return JsonSerializer.Serialize<object>(this); }
    }

    public static class SimpleJson
    {
        /// <summary>
        /// Objects become JsonObject, arrays JsonArray, whole numbers long, other numbers double,
        /// and strings, true/false and null stay as they are.
        /// </summary>
        public static object DeserializeObject(string json)
        {
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                return ToValue(document.RootElement);
            }
        }

        static object ToValue(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    JsonObject obj = new JsonObject();
                    foreach (JsonProperty property in element.EnumerateObject()) obj[property.Name] = ToValue(property.Value);
                    return obj;
                case JsonValueKind.Array:
                    JsonArray array = new JsonArray();
                    array.AddRange(element.EnumerateArray().Select(ToValue));
                    return array;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    return element.TryGetInt64(out long whole) ? whole : element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
