// Stand-in for PlayFab.Json (PlayFab client SDK): the JSON serializer that the SDK uses for its
// files, here System.Text.Json over the models' public fields.
using System.Text.Json;

namespace PlayFab.Json {
    public static class JsonWrapper {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        public static string SerializeObject(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), options); }

        public static T DeserializeObject<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
    }
}
