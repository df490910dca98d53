using System;
using System.IO;

namespace DriftwoodIsland.Tests
{
    /// <summary>
    /// Points the game's data root at a fresh temporary folder.
    /// </summary>
    public static class TestData
    {
        public static string UseTemporaryDataRoot ()
        {
            string root = Path.Combine (Path.GetTempPath (), "driftwood-tests-" + Guid.NewGuid ().ToString ("N"));
            Directory.CreateDirectory (root);
            Environment.SetEnvironmentVariable ("DRIFTWOOD_DATA", root);
            return root;
        }
    }
}
