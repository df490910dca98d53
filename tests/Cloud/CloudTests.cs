using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using DriftwoodIsland.Data;
using UnityEngine;
using UnityEngine.UI;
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
            // Joins every player file into one string so a test can look for text anywhere in the
            // store; before any player exists it is empty, so Contains checks fail instead of
            // throwing.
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

            // Skips ten minutes, then waits under a wider bound for a cloud save to appear in the
            // store.
            GameHarness.Skip (TimeSpan.FromMinutes (10));
            GameHarness.StepUntil (() => Store ().Contains ("saveGame"), 3000);
            Assert.Contains ("\"info\"", Store ());
            // Just after that save, the connection reports it cannot save again.
            Assert.False (connection.CanSave);
        }

        [Fact]
        public void WithTheLocalSaveGoneANewStartOffersTheCloudGameAndLoadsIt ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            // Wood and the first person's Forage skill as one string; after the two changes below
            // it reads "7/2", which the reloaded game must not match before recovery.
            Func<string> state = () => Collection.GetObject<Resource> ("resource_wood").Amount.Current + "/"
                + Collection.PeopleHelper.VanillaPeople () [0].FindSkill (SkillType.Forage).Current;
            Collection.GetObject<Resource> ("resource_wood").Amount.Change (new Change { current = 7 });
            Collection.PeopleHelper.VanillaPeople () [0].FindSkill (SkillType.Forage).Change (new Change { current = 2, max = 2 });
            string cloud = state ();
            var connection = SocialManager.GetConnection<PlayfabConnection> ();
            GameHarness.StepUntil (() => connection.IsConnected && Hourglass.IsEnforced && !connection.CanSave);
            GameHarness.Skip (TimeSpan.FromMinutes (10));
            // An autosave, settled step by step until CanSave drops, is taken as "7/2" having
            // reached the cloud.
            Game.Instance.ScheduleAutoSave ();
            GameHarness.StepUntil (() => { GameHarness.Settle (); return !connection.CanSave; }, 300);

            GameHarness.Quit ();
            // With the local save deleted, only the cloud copy is left, and the game is expected
            // to open the recovery view.
            File.Delete (SaveLoad.SavePath);
            GameHarness.Load ();
            GameHarness.StepUntil (() => RecoveryView.instance.gameObject.activeSelf, 600);
            Assert.NotEqual (cloud, state ());

            // Accepting must bring "7/2" back from the cloud.
            RecoveryView.instance.OnAccept ();
            GameHarness.StepUntil (() => { GameHarness.Settle (); return state () == cloud; }, 600);
        }

        [Fact]
        public void TheSignInButtonsShowLoggedOutAndATapIsDeclinedWithoutErrorWhileGameCenterHides ()
        {
            GameHarness.StartNew ();
            // Tapping the three sign-in buttons must log no error, and a second later each label
            // must still be its logged-out text, localization entries 109, 112 and 106.
            Assert.Empty (GameHarness.ErrorsLoggedBy (() => {
                var facebook = UnityEngine.Object.FindObjectOfType<FacebookButton> ();
                var google = UnityEngine.Object.FindObjectOfType<GoogleplayButton> ();
                var kongregate = UnityEngine.Object.FindObjectOfType<KongregateButton> ();
                facebook.GetComponentInChildren<Button> ().onClick.Invoke ();
                google.OnClick ();
                kongregate.GetComponentInChildren<Button> ().onClick.Invoke ();
                GameHarness.Seconds (1);

                Assert.Equal (Localization.Get (109), facebook.GetComponentInChildren<TMPro.TextMeshProUGUI> ().text);
                Assert.Equal (Localization.Get (112), google.GetComponentInChildren<TMPro.TextMeshProUGUI> ().text);
                Assert.Equal (Localization.Get (106), kongregate.GetComponentInChildren<TMPro.TextMeshProUGUI> ().text);
            }));
            Assert.Null (GameObject.Find ("GamecenterButton"));
            Assert.False (SocialManager.GetConnection<GamecenterConnection> ().isEnabled);
        }

        [Fact]
        public void TheCloudKeepsFiveSavesInTurnAndRefusesOneTooBig ()
        {
            GameHarness.StartNew ();
            var connection = SocialManager.GetConnection<PlayfabConnection> ();
            GameHarness.StepUntil (() => connection.IsConnected);
            connection.LoadGame (); // nothing saved in the cloud yet
            GameHarness.Seconds (1);
            // Six saves into five slots: saveGame0 to saveGame4 exist and saveGame5 never does,
            // while turn0 is gone and turn5 is kept, so the sixth save reused a slot.
            for (int i = 0; i < 6; i++) {
                connection.ForceSaveGame ();
                connection.SaveGame ("turn" + i);
                GameHarness.StepUntil (() => !connection.CanSave);
            }
            Assert.DoesNotContain ("turn0", Store ());
            Assert.Contains ("turn5", Store ());
            Assert.All (new [] { 0, 1, 2, 3, 4 }, i => Assert.Contains ("saveGame" + i, Store ()));
            Assert.DoesNotContain ("saveGame5", Store ());

            connection.ForceSaveGame ();
            // A save of 285001 characters must not reach the store; the check looks for a run of
            // its b's.
            connection.SaveGame (new string ('b', 285001));
            GameHarness.Seconds (1);
            Assert.DoesNotContain ("bbbb", Store ());
        }

        [Fact]
        public void AStoryGiftInTheInventoryStartsItsStoryWithThePeopleItNames ()
        {
            GameHarness.StartNew ();
            var connection = SocialManager.GetConnection<PlayfabConnection> ();
            GameHarness.StepUntil (() => connection.IsConnected);
            Person person = Collection.PeopleHelper.VanillaPeople () [0];
            string gift = "{\"story\":{\"storyId\":\"story_winter_intro\",\"locationId\":\"explore_shore\",\"peopleIds\":[\"" + person.Id + "\"]}}";
            string playfab = Path.Combine (GameHarness.DataRoot, "playfab");
            // Puts the gift item in the catalog and an instance of it in this player's inventory,
            // keeping whatever the player's file already holds.
            File.WriteAllText (Path.Combine (playfab, "Catalog.json"), new JsonArray (new JsonObject { ["ItemId"] = "gift_story", ["CustomData"] = gift }).ToJsonString ());
            string player = Path.Combine (playfab, "players", connection.PlayfabId + ".json");
            Directory.CreateDirectory (Path.GetDirectoryName (player));
            JsonObject data = File.Exists (player) ? JsonNode.Parse (File.ReadAllText (player)).AsObject () : new JsonObject ();
            data ["Inventory"] = new JsonArray (new JsonObject { ["ItemInstanceId"] = "gift1", ["ItemId"] = "gift_story", ["DisplayName"] = "A story" });
            File.WriteAllText (player, data.ToJsonString ());

            // With the gift in place, the engine loop is paused and resumed, then the test waits
            // for the named story to exist.
            EngineLoop.Pause (true);
            EngineLoop.Pause (false);
            GameHarness.StepUntil (() => Collection.GameData.Stories.ContainsKey ("story_winter_intro"));
            // The story's people must be exactly the person the gift named.
            Assert.Equal (new [] { person }, Collection.GameData.Stories ["story_winter_intro"].People);
        }
    }
}
