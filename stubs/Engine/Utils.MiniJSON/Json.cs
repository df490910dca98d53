// Stand-in for the MiniJSON helper (Utils.MiniJSON.Json): JSON text to plain objects
// (Dictionary<string, object>, List<object>, long, double, string, bool, null), parsed by
// System.Text.Json. Text that isn't JSON deserializes to null.
using System.Collections.Generic;
using System.Text.Json;

namespace Utils.MiniJSON {
    public static class Json {
        public static object Deserialize(string json) {
            if (json == null) return null;
            try {
                // Stricter than MiniJSON, which reads the first value and ignores anything after
                // it: here trailing text, or nesting deeper than 64 levels, throws and gives null.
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
    }
}
