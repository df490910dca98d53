// Stand-in for the MiniJSON helper (Utils.MiniJSON.Json): JSON text to and from plain objects
// (Dictionary<string, object>, List<object>, long, double, string, bool, null), parsed and written
// by System.Text.Json. Text that isn't JSON deserializes to null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace Utils.MiniJSON {
    public static class Json {
        public static object Deserialize(string json) {
            if (json == null) return null;
            try {
                using (JsonDocument doc = JsonDocument.Parse(json)) return ToObject(doc.RootElement);
            } catch (JsonException) {
                return null;
            }
        }

        private static object ToObject(JsonElement e) {
            switch (e.ValueKind) {
                case JsonValueKind.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) dict[p.Name] = ToObject(p.Value);
                    return dict;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray()) list.Add(ToObject(item));
                    return list;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        public static string Serialize(object obj) {
            using (MemoryStream ms = new MemoryStream()) {
                using (Utf8JsonWriter w = new Utf8JsonWriter(ms)) Write(w, obj);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        private static void Write(Utf8JsonWriter w, object value) {
            if (value == null) w.WriteNullValue();
            else if (value is string || value is char || value is Enum) w.WriteStringValue(value.ToString());
            else if (value is bool) w.WriteBooleanValue((bool)value);
            else if (value is IDictionary) {
                w.WriteStartObject();
                foreach (DictionaryEntry entry in (IDictionary)value) {
                    w.WritePropertyName(entry.Key.ToString());
                    Write(w, entry.Value);
                }
                w.WriteEndObject();
            } else if (value is IEnumerable) {
                w.WriteStartArray();
                foreach (object item in (IEnumerable)value) Write(w, item);
                w.WriteEndArray();
            } else if (value is float || value is double || value is decimal) w.WriteNumberValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            else if (value is IConvertible && value.GetType().IsPrimitive) w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            else w.WriteStringValue(value.ToString());
        }
    }
}
