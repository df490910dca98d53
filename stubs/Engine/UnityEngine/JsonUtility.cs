// Stand-in for UnityEngine.JsonUtility with Unity's rules: public and [SerializeField] fields (no
// properties, no dictionaries), enums as numbers, nested [Serializable] classes and structs, lists
// and arrays; a null string is written "", a null nested class as a default one. Missing keys keep
// the target's values; FromJson's new objects hold no nulls ("" strings, empty lists, default
// nested classes), as Unity's serializer leaves them. System.Text.Json does the reading and writing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine {
    public static class JsonUtility {
        private const int MaxDepth = 10;

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint) {
            if (obj == null) return "";
            using (MemoryStream stream = new MemoryStream()) {
                using (Utf8JsonWriter w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                    WriteObject(w, obj, 0);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type) {
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object target = Activator.CreateInstance(type, true);
            using (JsonDocument doc = Parse(json)) Populate(target, doc.RootElement, 0);
            NoNulls(target, 0);
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite) {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            using (JsonDocument doc = Parse(json)) Populate(objectToOverwrite, doc.RootElement, 0);
        }

        private static JsonDocument Parse(string json) {
            try { return JsonDocument.Parse(json); } catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        private static IEnumerable<FieldInfo> Fields(Type type) {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                chain.Insert(0, t);
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Filler.IsSerialized(f) && Supported(f.FieldType)) yield return f;
        }

        private static bool Supported(Type t) {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            if (t.IsArray) return t.GetArrayRank() == 1 && Supported(t.GetElementType());
            if (Filler.IsList(t)) return Supported(t.GetGenericArguments()[0]);
            if (t.IsValueType) return t.IsSerializable && t.Assembly != typeof(object).Assembly;
            return Filler.IsSerializableClass(t);
        }

        private static void NoNulls(object target, int depth) {
            if (depth > MaxDepth) return;
            foreach (FieldInfo f in Fields(target.GetType())) {
                Type t = f.FieldType;
                object value = f.GetValue(target);
                if (value == null) {
                    if (t == typeof(string)) f.SetValue(target, "");
                    else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                    else if (Filler.IsList(t)) f.SetValue(target, Activator.CreateInstance(t));
                    else if (Filler.IsSerializableClass(t)) f.SetValue(target, value = Activator.CreateInstance(t, true));
                }
                if (value != null && Filler.IsSerializableClass(t)) NoNulls(value, depth + 1);
                else if (value is IList && !typeof(Object).IsAssignableFrom(t.IsArray ? t.GetElementType() : Filler.IsList(t) ? t.GetGenericArguments()[0] : typeof(object)))
                    foreach (object item in (IList)value) if (item != null && Filler.IsSerializableClass(item.GetType())) NoNulls(item, depth + 1);
            }
        }

        private static void WriteObject(Utf8JsonWriter w, object obj, int depth) {
            w.WriteStartObject();
            if (depth <= MaxDepth)
                foreach (FieldInfo f in Fields(obj.GetType())) {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.GetValue(obj), f.FieldType, depth);
                }
            w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter w, object value, Type t, int depth) {
            if (t == typeof(string)) { w.WriteStringValue((string)value ?? ""); return; }
            if (t == typeof(bool)) { w.WriteBooleanValue((bool)value); return; }
            if (t.IsEnum) { w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture)); return; }
            if (t == typeof(float)) { w.WriteRawValue(((float)value).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (t == typeof(double)) { w.WriteRawValue(((double)value).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (t == typeof(ulong)) { w.WriteNumberValue((ulong)value); return; }
            if (t == typeof(char)) { w.WriteNumberValue((char)value); return; }
            if (t.IsPrimitive) { w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture)); return; }
            if (typeof(Object).IsAssignableFrom(t)) {
                w.WriteStartObject();
                w.WriteNumber("instanceID", Object.Alive((Object)value) ? ((Object)value).GetInstanceID() : 0);
                w.WriteEndObject();
                return;
            }
            if (t.IsArray || Filler.IsList(t)) {
                Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                w.WriteStartArray();
                if (value != null) foreach (object item in (IList)value) WriteValue(w, item, element, depth + 1);
                w.WriteEndArray();
                return;
            }
            WriteObject(w, value ?? Activator.CreateInstance(t, true), depth + 1);
        }

        private static void Populate(object target, JsonElement e, int depth) {
            if (e.ValueKind != JsonValueKind.Object || depth > MaxDepth) return;
            foreach (FieldInfo f in Fields(target.GetType())) {
                JsonElement v;
                if (!e.TryGetProperty(f.Name, out v)) continue;
                if (typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                f.SetValue(target, Read(v, f.FieldType, f.GetValue(target), depth));
            }
        }

        private static object Read(JsonElement e, Type t, object current, int depth) {
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? null : e.GetRawText();
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
            if (t.IsEnum) {
                if (e.ValueKind == JsonValueKind.String) return Enum.Parse(t, e.GetString(), true);
                return Enum.ToObject(t, e.ValueKind == JsonValueKind.Number ? (long)e.GetDouble() : 0L);
            }
            if (t.IsPrimitive) {
                if (e.ValueKind != JsonValueKind.Number) return Activator.CreateInstance(t);
                if (t == typeof(long)) { long l; return e.TryGetInt64(out l) ? l : (long)e.GetDouble(); }
                if (t == typeof(ulong)) { ulong u; return e.TryGetUInt64(out u) ? u : (ulong)e.GetDouble(); }
                if (t == typeof(float)) return e.GetSingle();
                if (t == typeof(double)) return e.GetDouble();
                if (t == typeof(char)) return (char)e.GetInt32();
                return Convert.ChangeType(Math.Truncate(e.GetDouble()), t, CultureInfo.InvariantCulture);
            }
            if (t.IsArray || Filler.IsList(t)) {
                Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                if (e.ValueKind == JsonValueKind.Array)
                    foreach (JsonElement item in e.EnumerateArray()) list.Add(Read(item, element, null, depth + 1));
                if (!t.IsArray) return list;
                Array array = Array.CreateInstance(element, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            object instance = Activator.CreateInstance(t, true);
            Populate(instance, e, depth + 1);
            return instance;
        }
    }
}
