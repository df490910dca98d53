// Stand-in for UnityEngine.Resources. A GameObject is a prefab asset named after the component type
// it carries (Prefabs.Create as a template, brought to life by Instantiate); a TextAsset reads the
// data files shipping with the game under AppContext.BaseDirectory/Resources (the path without
// extension: .xml, .json, .txt or .bytes); other assets (textures) are blank assets of that name.
using System;
using System.IO;

namespace UnityEngine {
    public class ResourceRequest : AsyncOperation {
        public Object asset { get; internal set; }
    }

    public static class Resources {
        private static readonly string[] Extensions = { ".xml", ".json", ".txt", ".bytes" };

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        private static Object Load(string path, Type t) {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (t == typeof(GameObject)) return Prefabs.FindType(name) != null ? Prefabs.Create(path, null, true) : null;
            if (t == typeof(TextAsset)) {
                foreach (string ext in Extensions) {
                    string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                    if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = name };
                }
                return null;
            }
            Object asset = (Object)Activator.CreateInstance(t, true);
            asset.name = name;
            return asset;
        }

        // Loads on the next frame, as an asynchronous load completes later.
        public static ResourceRequest LoadAsync<T>(string path) where T : Object {
            Type type = typeof(T);
            ResourceRequest request = new ResourceRequest();
            EngineLoop.Post(() => {
                try { request.asset = Load(path, type); } catch (Exception e) { Debug.LogException(e); }
                request.Complete();
            });
            return request;
        }

        public static AsyncOperation UnloadUnusedAssets() {
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        public static void UnloadAsset(Object assetToUnload) { }
    }
}
