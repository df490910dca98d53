/*
 * Drives the running game through GameHarness to check live events, live packs, achievements and
 * the count of days since a purchase. The helpers simulate input (Drag, WorkUntil), rewrite title
 * data under GameHarness.DataRoot and build event JSON; the tests then restart the game so it
 * reads the new data. Wait advances game time and keeps stepping the engine loop while a save is
 * in progress, so later assertions see settled state. Each test starts its own new game and
 * Dispose quits it, so no game is shared between tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using DriftwoodIsland.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace DriftwoodIsland.Tests.Live
{
    public class LiveTests : IDisposable
    {
        /// <summary>
        /// xUnit builds one instance per test and disposes it afterwards, so Quit runs after every
        /// test, including a failing one.
        /// </summary>
        public void Dispose ()
        {
            GameHarness.Quit ();
        }

        // Drags the top card by offset (up: explore, down: build) and lets go.
        internal static void Drag (Vector3 offset)
        {
            // Pointer events carry screen coordinates, so the card's world position and the target
            // are converted through the first camera.
            PersonView card = Game.PeopleView.CurrentView;
            Camera cam = Camera.allCameras [0];
            Vector3 from = card.transform.position;
            // Down at the card, then drag and up at the same offset point, so the card sees a drag
            // of exactly offset.
            card.OnPointerDown (new PointerEventData (null) { position = cam.WorldToScreenPoint (from) });
            card.OnDrag (new PointerEventData (null) { position = cam.WorldToScreenPoint (from + offset) });
            card.OnPointerUp (new PointerEventData (null) { position = cam.WorldToScreenPoint (from + offset) });
            // One second lets the release play out before anything else touches the card.
            Wait (1);
        }

        // Sends people by offset until done holds, letting each trip's time pass.
        internal static void WorkUntil (Vector3 offset, Func<bool> done)
        {
            // done is checked before each round so nothing is sent once it holds, and the cap of
            // 12 rounds turns an unreachable goal into the assertion failure below rather than a
            // hang.
            for (int i = 0; i < 12 && !done (); i++) {
                Wait (0);
                Drag (offset);
                // A minute of game time lets the trip just sent finish.
                GameHarness.Skip (TimeSpan.FromMinutes (1));
                Wait (0);
            }
            Assert.True (done ());
        }

        internal static bool Discovered (string id)
        {
            // A place counts as discovered once its Discover amount is full.
            return Collection.GetObject<DriftwoodIsland.Data.Explore> (id).Discover.Amount.IsFull ();
        }

        // Puts title data beside the PlayFab stand-in's store: the shipped one with key set to json.
        internal static void TitleData (string key, string json)
        {
            // The copy next to the test binaries is the base, so every other key keeps its shipped
            // value and only key is replaced or added.
            string shipped = Path.Combine (AppContext.BaseDirectory, "PlayFab", "TitleData.json");
            JsonObject data = JsonNode.Parse (File.ReadAllText (shipped)).AsObject ();
            // json is parsed so that it goes in as a JSON node rather than a quoted string.
            data [key] = JsonNode.Parse (json);
            // CreateDirectory does nothing if the folder exists; the tests call Restart after this
            // so the game reads the new file.
            Directory.CreateDirectory (Path.Combine (GameHarness.DataRoot, "playfab"));
            File.WriteAllText (Path.Combine (GameHarness.DataRoot, "playfab", "TitleData.json"), data.ToJsonString ());
        }

        /// <summary>
        /// Builds a liveEvents value holding one event; name is pasted in unescaped, so it must not
        /// contain quotes.
        /// </summary>
        internal static string Event (string name, TimeSpan fromNow, TimeSpan length)
        {
            // Day, month, year and 24-hour time; ToString with only a format uses the current
            // culture's date conventions.
            string format = "dd/MM/yyyy HH:mm:ss";
            // Times are relative to the real UTC clock: fromNow of -1 day and length of 2 days
            // gives an event that began a day ago and ends a day from now.
            DateTime start = DateTime.UtcNow + fromNow;
            return "{\"events\":[{\"name\":\"" + name + "\",\"start\":\"" + start.ToString (format) + "\",\"end\":\"" + (start + length).ToString (format) + "\",\"state\":\"\",\"reset\":\"\"}]}";
        }

        // Lets game time pass, and a save on the worker thread finish (the live events wait for it).
        internal static void Wait (float seconds)
        {
            // Game time passes first, then up to 1000 polls of 5 ms each (about 5 seconds) run
            // while a save is in progress, stepping the engine loop between polls.
            GameHarness.Seconds (seconds);
            for (int i = 0; i < 1000 && Game.IsSaving; i++) {
                System.Threading.Thread.Sleep (5);
                EngineLoop.Step ();
            }
            // A further second of game time passes once the save is done or the polls run out.
            GameHarness.Seconds (1);
        }

        // The player leaves the game and comes back.
        internal static void LeaveAndReturn ()
        {
            // A pause then resume is how leaving and coming back is simulated; 61 seconds is just
            // over a minute.
            EngineLoop.Pause (true);
            EngineLoop.Pause (false);
            Wait (61);
        }

        [Fact]
        public void AWinterEventInItsDatesOpensItsPlaceOnTheMapWithItsIntroAndTellsItsEndOnceOver ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            var place = Collection.GetObject<DriftwoodIsland.Data.Explore> ("explore_snowfield");
            // Before any event data is written, the snowfield is blacklisted.
            Assert.True (place.IsBlacklisted ());
            WorkUntil (new Vector3 (0, 200, 0), () => Discovered ("explore_shore"));
            // The event began a day ago and lasts two days, so it is active now with one day left.
            TitleData ("liveEvents", Event ("winter", TimeSpan.FromDays (-1), TimeSpan.FromDays (2)));
            // Restart makes the game load the rewritten title data.
            GameHarness.Restart ();
            Wait (61); // the events are looked at again a minute later

            // Looked up again after the restart rather than reusing the earlier reference.
            place = Collection.GetObject<DriftwoodIsland.Data.Explore> ("explore_snowfield");
            Assert.False (place.IsBlacklisted () || place.IsLocked ());
            Assert.True (Game.ExploreView.Get (place).gameObject.activeSelf);
            Assert.True (Collection.GameData.Stories.ContainsKey ("story_winter_intro"));

            // Two days is more than the one day left, so the event's end has passed.
            GameHarness.Skip (TimeSpan.FromDays (2));
            LeaveAndReturn ();
            Assert.Equal (LiveEventState.Ended, LiveEventManager.instance.GetLiveEventTriggerByName ("winter").LiveEvent.State);
            Assert.True (Collection.GameData.Stories.ContainsKey ("story_winter_fail"));
        }

        [Fact]
        public void AChristmasEventOpensItsPlaceOnceTheSwampIsDiscoveredAndClosesItAfterItsEnd ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            // Unlike the winter test, the event data goes in before the shore is discovered; the
            // fir grove is only checked once the swamp is found.
            TitleData ("liveEvents", Event ("christmas", TimeSpan.FromDays (-1), TimeSpan.FromDays (2)));
            GameHarness.Restart ();
            WorkUntil (new Vector3 (0, 200, 0), () => Discovered ("explore_shore"));
            // Selecting the swamp makes the following upward trips go there.
            Game.ExploreView.Select (Collection.GetObject<DriftwoodIsland.Data.Explore> ("explore_swamp"));
            WorkUntil (new Vector3 (0, 200, 0), () => Discovered ("explore_swamp"));
            // Just over a minute so the events are looked at again after the swamp's discovery.
            Wait (61);

            var place = Collection.GetObject<DriftwoodIsland.Data.Explore> ("explore_fir_grove");
            Assert.False (place.IsBlacklisted () || place.IsLocked ());
            Assert.True (Game.ExploreView.Get (place).gameObject.activeSelf);

            GameHarness.Skip (TimeSpan.FromDays (2));
            LeaveAndReturn ();
            // Past the end, the grove is blacklisted again and its map view hidden.
            Assert.True (place.IsBlacklisted ());
            Assert.False (Game.ExploreView.Get (place).gameObject.activeSelf);
        }

        [Fact]
        public void AnEventIsWaitingBeforeItsStartActiveUntilItsEndAndEndedAfterOnlyOnceTheTimeIsEnforced ()
        {
            GameHarness.StartNew ();
            var trigger = new LiveEventTrigger ();
            // Times are relative to the game clock Hourglass.ProjectedNow, which AddOffset moves,
            // not to the real UTC clock.
            DateTime now = Hourglass.ProjectedNow;
            trigger.Load (new LiveEvent { Start = now.AddHours (1), End = now.AddHours (2) });
            Assert.Equal (LiveEventState.Waiting, trigger.GetState ());
            // One hour lands exactly on the start, which already counts as Active.
            Hourglass.AddOffset (TimeSpan.FromHours (1));
            Assert.Equal (LiveEventState.Active, trigger.GetState ());
            // A total of 2.01 hours puts the clock just past the end.
            Hourglass.AddOffset (TimeSpan.FromHours (1.01));
            Assert.Equal (LiveEventState.Ended, trigger.GetState ());
            // With EnforceServerTime called with false, GetState reports None even though the
            // window has passed.
            Hourglass.EnforceServerTime (false, DateTime.UtcNow);
            Assert.Equal (LiveEventState.None, trigger.GetState ());
        }

        [Fact]
        public void CompletingABuildAndAnExploreCountsAndTheSettingsButtonShowsTheCompletedAchievements ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            // Downward drags build; upward drags explore.
            WorkUntil (new Vector3 (0, -200, 0), () => Collection.GetObject<Build> ("build_campfire").Amount.IsFull ());
            WorkUntil (new Vector3 (0, 200, 0), () => Discovered ("explore_shore"));
            // Two seconds so the completions are counted before they are read.
            GameHarness.Seconds (2);

            var done = AchievementManager.instance.achievements.Where (a => a.IsCompleted).Select (a => a.id).ToList ();
            Assert.Contains ("achievement_adventurer_1", done);
            Assert.Contains ("achievement_architect_1", done);
            // counters is private and is read by reflection; if the field is renamed, GetField
            // returns null and this line throws.
            var counters = (CounterView[]) typeof (SettingsButton).GetField ("counters", BindingFlags.NonPublic | BindingFlags.Instance).GetValue (SettingsButton.instance);
            // The first counter's total must equal the number of completed achievements.
            Assert.Equal (done.Count, counters [0].Total);
            Assert.True (counters [0].gameObject.activeSelf);
        }

        // Waits for the live pack's button (its images come from this machine's server) and taps it.
        internal static LivePackBanner OpenLivePack (Func<LivePackButton, bool> check = null)
        {
            // The campfire is built before the pack button is looked for.
            WorkUntil (new Vector3 (0, -200, 0), () => Collection.GetObject<Build> ("build_campfire").Amount.IsFull ());
            // Passing true includes inactive children, needed because the button starts hidden.
            var button = UnityEngine.Object.FindObjectOfType<LivePackManager> ().GetComponentInChildren<LivePackButton> (true);
            // Up to 10 rounds, each sleeping 200 ms of real time for the pictures to load and
            // skipping 6 seconds of game time.
            for (int i = 0; i < 10 && !button.gameObject.activeSelf; i++) { System.Threading.Thread.Sleep (200); GameHarness.Skip (TimeSpan.FromSeconds (6)); Wait (0); }
            Assert.True (button.gameObject.activeSelf && (check == null || check (button)));
            button.OnClick ();
            Wait (1);
            // The banner of the view opened by the tap is returned for the caller to press its
            // buttons.
            return UnityEngine.Object.FindObjectOfType<LivePackView> ().livePackBanner;
        }

        [Fact]
        public void TheLivePackButtonShowsWithItsTimeLeftAndItsGiftIsCollectedOnce ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            var gems = Collection.GetObject<Resource> ("resource_gem").Amount;
            // The check requires the button's time text to start with "1".
            var banner = OpenLivePack (b => b.GetComponentsInChildren<TMPro.TextMeshProUGUI> (true).First (t => t.name == "timeText").text.StartsWith ("1"));
            float before = gems.Current;
            // The gift is tapped twice but gems rise by 25 only once.
            banner.buttons [0].onClick.Invoke ();
            Wait (2);
            banner.buttons [0].onClick.Invoke ();
            Wait (2);
            Assert.Equal (before + 25, gems.Current);
            Assert.False (UnityEngine.Object.FindObjectOfType<LivePackManager> ().GetComponentInChildren<LivePackButton> (true).gameObject.activeSelf);
            // the gift comes back once its delay is over
            GameHarness.Skip (TimeSpan.FromHours (3.1));
            // Six seconds so the button can reappear.
            Wait (6);
            Assert.True (UnityEngine.Object.FindObjectOfType<LivePackManager> ().GetComponentInChildren<LivePackButton> (true).gameObject.activeSelf);
        }

        [Fact]
        public void APackWhoseConditionsFailIsPassedOverAndAnInAppPackAsksBillingForItsSku ()
        {
            string shipped = File.ReadAllText (Path.Combine (AppContext.BaseDirectory, "PlayFab", "TitleData.json"));
            JsonNode packs = JsonNode.Parse (shipped) ["livePackData"];
            // The first pack's first condition is made to fail, so that pack is passed over and
            // the one after it is offered.
            packs ["members"] [0] ["conditions"] [0] ["conditionType"] = "disable";
            // The game is started before writing so DataRoot is in place; Restart then loads the
            // changed packs.
            GameHarness.StartNew ();
            TitleData ("livePackData", packs.ToJsonString ());
            GameHarness.Restart ();
            GameHarness.SkipTutorial ();
            string asked = null;
            // The listener records the sku billing is asked for and is removed afterwards so it
            // stays out of later purchases.
            UnityEngine.Events.UnityAction<bool, BillingProduct> ask = (paid, product) => asked = product.sku;
            BillingManager.instance.OnPurchase.AddListener (ask);
            OpenLivePack ().buttons [0].onClick.Invoke ();
            Wait (2);
            BillingManager.instance.OnPurchase.RemoveListener (ask);
            Assert.Equal ("gems_small", asked);
        }

        [Fact]
        public void AnXmasEventInItsDatesSetsItsFlavourAndAConditionsTextLeavesTheUnlockCheckOnItsOwnPlace ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            WorkUntil (new Vector3 (0, 200, 0), () => Discovered ("explore_shore"));
            TitleData ("liveEvents", Event ("xmas", TimeSpan.FromDays (-1), TimeSpan.FromDays (2)));
            GameHarness.Restart ();
            Wait (61);
            // The xmas event, started a day ago, is active after the restart and the minute's
            // recheck, and it sets the collection's flavour.
            Assert.Equal (LiveEventState.Active, LiveEventManager.instance.GetLiveEventTriggerByName ("xmas").LiveEvent.State);
            Assert.Equal (XmasLiveEvent.TAG, Collection.Flavor);

            // shown after the swamp, opened by the shore
            var xmas = new XmasLiveEvent { unlockLocationId = "explore_shore", displayLocationId = "explore_swamp" };
            // The text's value is ignored; the test checks that building it leaves HasConditions
            // true.
            xmas.GetConditionsText ();
            Assert.True (xmas.HasConditions ());
            // The winter event is given an empty locations list and then loaded with an empty
            // LiveEvent before its conditions are checked.
            var winter = new WinterLiveEvent { unlockLocationId = "explore_shore", displayLocationId = "explore_swamp", locations = new System.Collections.Generic.List<string> () };
            winter.GetConditionsText ();
            winter.Load (new LiveEvent ());
            Assert.True (winter.HasConditions ());
        }

        [Fact]
        public void AnEventsDatesReadAlikeOnADeviceSetToAnotherCulture ()
        {
            // The JSON is written in the test's current culture, before the switch below.
            string json = Event ("winter", TimeSpan.FromDays (-1), TimeSpan.FromDays (2));
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            try {
                // The dates are read under a culture whose date conventions differ from those they
                // were written in.
                System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo ("ar-SA");
                LiveEventSetting setting = JsonUtility.FromJson<LiveEventsSettings> (json).events [0];
                // Start must be within 0.01 of a day (about 14 minutes) of one day ago, and end
                // within the same of one day ahead.
                Assert.InRange (setting.StartDate, DateTime.UtcNow.AddDays (-1.01), DateTime.UtcNow.AddDays (-0.99));
                Assert.InRange (setting.EndDate, DateTime.UtcNow.AddDays (0.99), DateTime.UtcNow.AddDays (1.01));
            } finally {
                // The culture is restored in finally so a failing assertion doesn't leave it for
                // other tests.
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AfterAGiftTheNextLivePackWaitsForItsOwnPictures ()
        {
            string shipped = File.ReadAllText (Path.Combine (AppContext.BaseDirectory, "PlayFab", "TitleData.json"));
            JsonNode packs = JsonNode.Parse (shipped) ["livePackData"];
            // the gift shows twice; the next pack's picture isn't on the server
            packs ["members"] [0] ["repeat"] = "1";
            packs ["members"] [1] ["spriteNames"] [0] = "lp_gems_later.png";
            GameHarness.StartNew ();
            TitleData ("livePackData", packs.ToJsonString ());
            GameHarness.Restart ();
            GameHarness.SkipTutorial ();
            // The gift is collected once, then again after its 3.1-hour delay.
            OpenLivePack ().buttons [0].onClick.Invoke ();
            Wait (2);

            GameHarness.Skip (TimeSpan.FromHours (3.1));
            OpenLivePack ().buttons [0].onClick.Invoke ();
            Wait (2);
            // After the second collection and another delay, the next pack's button must stay
            // hidden because its picture cannot be loaded.
            GameHarness.Skip (TimeSpan.FromHours (3.1));
            Wait (6);
            Assert.False (UnityEngine.Object.FindObjectOfType<LivePackManager> ().GetComponentInChildren<LivePackButton> (true).gameObject.activeSelf);
        }

        [Fact]
        public void TheDaysSinceTheLastPurchaseAreCountedAndKeptInTheSave ()
        {
            GameHarness.StartNew ();
            // The purchase date is set to now and two game days pass, so the count read back is 2.
            LivePackEvents.LivePackEventHandler.SetPurchaseDate ();
            Wait (0);
            GameHarness.Skip (TimeSpan.FromDays (2));
            LivePackEvents.LivePackEventHandler.CheckDaysSincePurchased ();
            Wait (0);
            Assert.Equal (2, PlayerPrefs.GetInt ("daysSincePurchase", -1));

            // the device's own copy is lost, the save still has it
            PlayerPrefs.DeleteKey ("lastPurchaseDate");
            PlayerPrefs.DeleteKey ("daysSincePurchase");
            GameHarness.Skip (TimeSpan.FromDays (1));
            LivePackEvents.LivePackEventHandler.CheckDaysSincePurchased ();
            Wait (0);
            Assert.Equal (3, PlayerPrefs.GetInt ("daysSincePurchase", -1));
        }
    }
}
