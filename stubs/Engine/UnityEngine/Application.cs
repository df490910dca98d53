// Stand-in for UnityEngine.Application: the app's data folders live under a data root that the
// environment variable DRIFTWOOD_DATA can move (tests point it at a temporary folder).
using System;
using System.IO;

namespace UnityEngine {
    public static partial class Application {
        public static string DataRoot {
            get {
                string root = Environment.GetEnvironmentVariable("DRIFTWOOD_DATA");
                if (string.IsNullOrEmpty(root))
                    root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DriftwoodIsland");
                return root;
            }
        }

        public static string persistentDataPath { get { return Folder("persistent"); } }

        public static string temporaryCachePath { get { return Folder("cache"); } }

        private static string Folder(string name) {
            string path = Path.Combine(DataRoot, name);
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
