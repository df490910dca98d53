using System.IO;

namespace DriftwoodIsland.Data
{
    public static class SaveLoadUtil
    {
        // The save game's name: its file name without the folder and extension.
        public static string GetNameFromPath(string path)
        {
            return Path.GetFileNameWithoutExtension(path);
        }
    }
}
