/*
 * String and JsonObject extensions over SimpleJson that parse text into a JsonObject and read
 * typed values by key, converting with Convert.ChangeType when the stored type differs.
 */
using System;
using SimpleJson;

namespace BRIBEVEL.Kart.Utils
{
    public static class JsonUtils
    {
        public static T ToJson<T>(this string data)
        {
            if (typeof(T) == typeof(JsonObject))
            {
                return (T)(object)ToJsonObject(data);
            }

            // Any T other than JsonObject gives default, so string gives null.
            return default(T);
        }

        private static JsonObject ToJsonObject(this string data)
        {
            // A root that is not an object, such as an array, gives null.
            return SimpleJson.SimpleJson.DeserializeObject(data) as JsonObject;
        }

        public static T Get<T>(this JsonObject json, string key)
        {
            if (!json.TryGetValue(key, out object value))
            {
                throw new Exception("Key [" + key + "] not present on JSON");
            }

            return value is T t ? t : (T)Convert.ChangeType(value, typeof(T));
        }

        public static T GetWithDefault<T>(this JsonObject json, string key, T defaultValue = default)
        {
            // A missing key or a null value both return defaultValue, whereas Get throws when the
            // key is missing.
            if (!json.TryGetValue(key, out var value) || json[key] == null)
            {
                return defaultValue;
            }

            return value is T t ? t : (T) Convert.ChangeType(value, typeof(T));
        }
    }
}
