// Stand-in for UnityEngine.JsonUtility: public and [SerializeField] fields of serializable types, as the engine writes them.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        // Set while a shipped asset is read (AssetFiles, Placeholder.Prefab): a reference to an object given as a string,
        // by the name or path the file uses for it.
        [ThreadStatic] internal static Func<string, Type, Object> references;

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(w, obj);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        static void WriteObject(Utf8JsonWriter w, object obj)
        {
            w.WriteStartObject();
            foreach (FieldInfo f in Serialized.Fields(obj.GetType(), false))
            {
                w.WritePropertyName(f.Name);
                Write(w, f.FieldType, f.GetValue(obj));
            }
            w.WriteEndObject();
        }

        static void Write(Utf8JsonWriter w, Type t, object v)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
            else if (t == typeof(float)) w.WriteRawValue(((float)v).ToString("R", CultureInfo.InvariantCulture));
            else if (t.IsPrimitive) w.WriteRawValue(Convert.ToString(v is char c ? (int)c : v, CultureInfo.InvariantCulture));
            else if (typeof(Object).IsAssignableFrom(t))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", v is Object o && o ? o.GetInstanceID() : 0);
                w.WriteEndObject();
            }
            else if (t.IsArray || typeof(IList).IsAssignableFrom(t))
            {
                Type item = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                w.WriteStartArray();
                if (v != null)
                    foreach (object x in (IList)v) Write(w, item, x);
                w.WriteEndArray();
            }
            else WriteObject(w, v ?? Placeholder.New(t));
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            // Any type is built here without a check. Unity's FromJson throws an ArgumentException
            // for a type derived from UnityEngine.Object, such as MonoBehaviour or
            // ScriptableObject, and such types must go through FromJsonOverwrite instead.
            object obj = type.IsValueType ? Activator.CreateInstance(type) : Placeholder.New(type);
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            using (JsonDocument doc = JsonDocument.Parse(json)) Read(doc.RootElement, objectToOverwrite);
        }

        internal static void Read(JsonElement e, object target)
        {
            if (e.ValueKind != JsonValueKind.Object) return;
            foreach (FieldInfo f in Serialized.Fields(target.GetType(), false))
                if (e.TryGetProperty(f.Name, out JsonElement v)) f.SetValue(target, Value(v, f.FieldType, f.GetValue(target)));
        }

        // The field's new value, or its current one where the JSON holds something else.
        internal static object Value(JsonElement v, Type t, object current)
        {
            JsonValueKind k = v.ValueKind;
            if (t == typeof(string)) return k == JsonValueKind.String ? v.GetString() : current;
            if (t == typeof(bool)) return k == JsonValueKind.True || k == JsonValueKind.False ? v.GetBoolean() : current;
            if (t.IsEnum) return k == JsonValueKind.Number ? Enum.ToObject(t, v.GetInt64()) : current;
            if (t == typeof(long) || t == typeof(ulong)) return k == JsonValueKind.Number ? Convert.ChangeType(v.GetDecimal(), t) : current;
            if (t.IsPrimitive) return k == JsonValueKind.Number ? Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture) : current;
            if (typeof(Object).IsAssignableFrom(t)) return k == JsonValueKind.String && references != null ? references(v.GetString(), t) : current;
            if (t.IsArray || typeof(IList).IsAssignableFrom(t))
            {
                if (k != JsonValueKind.Array) return current;
                Type item = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                IList list = t.IsArray ? Array.CreateInstance(item, v.GetArrayLength()) : (IList)Placeholder.New(t);
                int i = 0;
                foreach (JsonElement x in v.EnumerateArray())
                {
                    object value = Value(x, item, item.IsValueType ? Activator.CreateInstance(item) : null);
                    if (t.IsArray) list[i++] = value;
                    else list.Add(value);
                }
                return list;
            }
            if (k != JsonValueKind.Object) return current;
            object obj = current ?? Placeholder.New(t);
            Read(v, obj);
            return obj;
        }
    }
}
