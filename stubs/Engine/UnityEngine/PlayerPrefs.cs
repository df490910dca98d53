// Stand-in for UnityEngine.PlayerPrefs: int and string values kept in
// Application.persistentDataPath/playerprefs.json, read on first use and written by Save() (and
// by EngineLoop.Quit). A key holds one type; reading it as another gives the default.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
    public static class PlayerPrefs {
        private static readonly object gate = new object();
        private static Dictionary<string, JsonElement> values;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        private static Dictionary<string, JsonElement> Values {
            get {
                if (values != null) return values;
                values = new Dictionary<string, JsonElement>();
                string path = FilePath;
                if (File.Exists(path)) {
                    try {
                        using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                            foreach (JsonProperty p in doc.RootElement.EnumerateObject()) values[p.Name] = p.Value.Clone();
                    } catch (Exception e) { Debug.LogWarning("PlayerPrefs unreadable, starting empty: " + e.Message); }
                }
                return values;
            }
        }

        // Values are stored as {"i": int} or {"s": string}.
        private static void Set(string key, string tag, object value) {
            lock (gate) Values[key] = JsonSerializer.SerializeToElement(new Dictionary<string, object> { { tag, value } });
        }

        private static bool TryGet(string key, string tag, out JsonElement value) {
            lock (gate) {
                JsonElement entry;
                value = default(JsonElement);
                return Values.TryGetValue(key, out entry) && entry.TryGetProperty(tag, out value);
            }
        }

        /// <summary>
        /// Unity's PlayerPrefs also has float values, HasKey, DeleteAll and one-argument getters;
        /// this stub has only these int and string members.
        /// </summary>
        public static void SetInt(string key, int value) { Set(key, "i", value); }
        public static void SetString(string key, string value) { Set(key, "s", value ?? ""); }

        public static int GetInt(string key, int defaultValue) { JsonElement v; return TryGet(key, "i", out v) ? v.GetInt32() : defaultValue; }
        public static string GetString(string key, string defaultValue) { JsonElement v; return TryGet(key, "s", out v) ? v.GetString() : defaultValue; }

        public static void DeleteKey(string key) { lock (gate) Values.Remove(key); }

        public static void Save() {
            lock (gate) {
                if (values == null) return;
                string path = FilePath, temp = path + ".tmp";
                File.WriteAllText(temp, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
                File.Move(temp, path, true);
            }
        }

        // Forgets the loaded values without saving (tests that move the data root).
        internal static void Unload() { lock (gate) values = null; SystemInfo.Forget(); }
    }
}
