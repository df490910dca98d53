using System;
using System.IO;
using System.Linq;
using DriftwoodIsland.Data;
using Xunit;

namespace DriftwoodIsland.Tests.Cloud
{
    public class CloudTests : IDisposable
    {
        public void Dispose ()
        {
            GameHarness.Quit ();
        }

        // The player's store that the PlayFab stand-in keeps under the data root.
        private static string Store ()
        {
            string players = Path.Combine (GameHarness.DataRoot, "playfab", "players");
            return Directory.Exists (players) ? string.Concat (Directory.GetFiles (players).Select (File.ReadAllText)) : "";
        }

        [Fact]
        public void TheGameLogsInByDeviceIdEnforcesServerTimeAndKeepsItsSaveInTheCloud ()
        {
            GameHarness.StartNew ();
            var connection = SocialManager.GetConnection<PlayfabConnection> ();
            GameHarness.StepUntil (() => connection.IsConnected && Hourglass.IsEnforced);
            Assert.False (string.IsNullOrEmpty (connection.PlayfabId));

            GameHarness.Skip (TimeSpan.FromMinutes (10));
            GameHarness.StepUntil (() => Store ().Contains ("saveGame"), 3000);
            Assert.Contains ("\"info\"", Store ());
            Assert.False (connection.CanSave);
        }
    }
}
