/*
 * Plays the three job kinds by dragging person cards off the stack on a new game past the
 * tutorial: left to forage, down to build and right to labor. Helpers pick a location on a dial,
 * send every free card, and wait in real time while frames step, because work ticks once a second
 * and pauses while a save runs on a worker thread. Time jumps use the harness's clock offset. The
 * labor tests also restart or pause the game to check the gain shown in the offline dialog, and
 * Dispose quits the game after each test.
 */
using System;
using System.Linq;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace DriftwoodIsland.Tests.Jobs
{
    public class JobsTests : IDisposable
    {
        /// <summary>
        /// Each offset moves the card 300 world units from where it rests, enough to drop it on the
        /// dial on that side.
        /// </summary>
        private static readonly Vector3 Left = new Vector3 (-300, 0, 0), Right = new Vector3 (300, 0, 0), Down = new Vector3 (0, -300, 0);

        public void Dispose ()
        {
            GameHarness.Quit ();
        }

        // Lets the game run until the condition holds: work goes on once a second, but not while
        // the game saves (on a worker thread, in real time).
        private static void WaitFor (Func<bool> condition)
        {
            // The wait is bounded at 30 real seconds. Each round steps half a game second of
            // frames, then sleeps so a save on its worker thread can progress; the final assert
            // fails the test if the condition never held.
            DateTime until = DateTime.UtcNow.AddSeconds (30);
            while (!condition () && DateTime.UtcNow < until) {
                GameHarness.Seconds (0.5f);
                System.Threading.Thread.Sleep (10);
            }
            Assert.True (condition ());
        }

        // Taps the location's view in the dial, as a player picks the dial's location.
        private static void Pick<TModel, TView> (VerticalDialView<TModel, TView> dial, TModel model)
            where TModel : Location where TView : ContainerView<TModel>
        {
            // Refresh runs first so the dial has a view for a newly unlocked model before Get
            // looks it up; the Same check proves the tap selected it.
            dial.Refresh ();
            dial.Get (model).GetComponent<UnityEngine.UI.Button> ().onClick.Invoke ();
            Assert.Same (model, dial.CurrentModel);
        }

        // Drags every free card the same way (the work starts once the stack is empty); cards
        // that come back from work show once the people view has refreshed.
        private static Person[] SendAll (Vector3 offset, Location location)
        {
            // Cards that return from work appear only after the people view refreshes, so the
            // helper waits until the stack shows one.
            WaitFor (() => Game.PeopleView.Group.Count > 0);
            // The visible models are copied first, because each drag takes a card off the stack
            // the loop reads from.
            Person[] people = Game.PeopleView.Group.VisibleModels.ToArray ();
            foreach (Person person in people) {
                GameHarness.Drag (offset);
                // Right after its drop, each card's assignment must name the target location.
                Assert.Same (location, person.Assignment?.Location);
            }
            return people;
        }

        // Sends everyone to the location and lets its job run out.
        private static void WorkOnce (Vector3 offset, Location location)
        {
            Person[] people = SendAll (offset, location);
            // The clock jump waits until the first person's assignment has left the queue, that is
            // until the job has started.
            WaitFor (() => people[0].Assignment?.State != AssignmentState.Queue);
            // The jump is the location's duration plus one second, so the job's time has passed;
            // the next wait needs everyone back with no assignment.
            GameHarness.Skip (DurationExtension.Duration (location) + TimeSpan.FromSeconds (1));
            WaitFor (() => people.All (x => x.Assignment == null));
        }

        [Fact]
        public void ForageFromTheLeftDragGrowsItsResourceThenItsWantUnlocksTheNextForage ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            Forage forage = Game.ForageView.CurrentModel;
            Resource wood = Collection.GetObject<Resource> ("resource_wood");
            Forage berries = Collection.GetObject<Forage> ("forage_berries");
            Want want = Collection.CookBook.Wants.Values.First (w => w.Id == "want_driftwood_collected");
            // Wood is read before any trip, and the gains below are measured against this value.
            float before = wood.Amount.Current;

            WorkOnce (Left, forage);
            // After the first trip, wood is unchanged and the want's amount is 1.
            Assert.Equal (before, wood.Amount.Current);
            Assert.True (berries.IsLocked ()); // the want's check (driftwood complete) fails yet
            Assert.Equal (1, want.Amount.Current);

            WorkOnce (Left, forage);
            // The second trip completes the driftwood: wood grows by 30, berries unlock and the
            // want's amount falls to 0.
            Assert.Equal (before + 30, wood.Amount.Current);
            Assert.False (berries.IsLocked ());
            Assert.Equal (0, want.Amount.Current);
        }

        [Fact]
        public void AForageOfAToolEquipsItOnWhoIsSent ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            Forage wreck = Collection.GetObject<Forage> ("forage_wreck");
            wreck.Unlock ();
            // The wreck is unlocked and picked, so the next left drag goes there rather than to
            // the dial's default forage.
            Pick (Game.ForageView, wreck);
            Person person = Game.PeopleView.CurrentModel;
            // The forage skill is read before the trip; the knife is expected to add 2 to it.
            float skill = person.FindSkill (SkillType.Forage).Current;

            GameHarness.Drag (Left);
            // There is no clock jump here: WaitFor keeps stepping frames, for up to 30 real
            // seconds, until the person is free again.
            WaitFor (() => person.Assignment == null);

            Assert.Same (Collection.GetObject<Tool> ("tool_knife"), person.Equipment.Tool);
            Assert.Equal (skill + 2, person.FindSkill (SkillType.Forage).Current);
        }

        [Fact]
        public void AForageOfABuffAppliesItsModifierOnWhoIsSentAndIsUsedUp ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            Forage palm = Collection.GetObject<Forage> ("forage_coconut_palm");
            palm.Unlock ();
            Pick (Game.ForageView, palm);
            Person person = Game.PeopleView.CurrentModel;
            float skill = person.FindSkill (SkillType.Build).Current;

            GameHarness.Drag (Left);
            WaitFor (() => person.Assignment == null);

            // The build skill rises by 1, and the palm forage is gone, since GetObject now gives
            // null for its id.
            Assert.Equal (skill + 1, person.FindSkill (SkillType.Build).Current);
            Assert.Null (Collection.GetObject<Forage> ("forage_coconut_palm"));
        }

        [Fact]
        public void ABuildFromTheDownwardDragIsPaidOnceAndOnceBuiltUnlocksTheNextBuild ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            Build campfire = Game.BuildView.CurrentModel;
            Resource wood = Collection.GetObject<Resource> ("resource_wood");
            float before = wood.Amount.Current;

            // Every free card is sent, yet wood falls by 10 in total, and the resources view's
            // text shows the new amount.
            SendAll (Down, campfire);
            Assert.Equal (before - 10, wood.Amount.Current);
            Assert.Contains ((before - 10).ToString (), Game.ResourcesView.GetView (wood).GetComponentsInChildren<TMPro.TextMeshProUGUI> (true).Select (x => x.text));
            WaitFor (() => campfire.IsBusyWorking ());
            GameHarness.Skip (DurationExtension.Duration (campfire) + TimeSpan.FromSeconds (1));
            // After one job's duration the campfire is free, but the shelter is still locked, so a
            // second round of work follows.
            WaitFor (() => !campfire.IsOccupied ());
            Assert.True (Collection.GetObject<Build> ("build_shelter").IsLocked ());
            WorkOnce (Down, campfire);

            Assert.True (campfire.Amount.IsFull ());
            // The second round costs no more wood; the campfire's amount is full and the shelter
            // unlocks.
            Assert.Equal (before - 10, wood.Amount.Current);
            Assert.False (Collection.GetObject<Build> ("build_shelter").IsLocked ());
        }

        [Fact]
        public void ALaborGivesItsResourceHourlyWhileStaffedAndTheOfflineHourInADialogOnTheNextStart ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            Resource food = Collection.GetObject<Resource> ("resource_food");
            SendAll (Right, Game.LaborView.CurrentModel);
            Person cora = Collection.GetObject<Person> ("person_cora");
            // Cora is unlocked and refreshed onto the stack to try a drop on the full labor.
            cora.Unlock ();
            Game.PeopleView.Refresh ();
            GameHarness.Drag (Right); // its two places are taken
            Assert.Null (cora.Assignment);
            Assert.Contains ("No room for more workers.", GameHarness.Bubbles ());
            GameHarness.Seconds (2);
            // Food is read after the refusal, and its first rise shows that work is ticking.
            float before = food.Amount.Current;
            WaitFor (() => food.Amount.Current > before); // the start's offline check has run (after the start's save) and work ticks
            before = food.Amount.Current;

            GameHarness.Skip (TimeSpan.FromHours (1));
            WaitFor (() => food.Amount.Current > before + 100);
            float hourly = food.Amount.Current - before; // 30 food × (1 + 0.5 × best skill 4) × 2 people
            // The range of 180 to 182 leaves room for work ticked while frames step around the
            // jump.
            Assert.InRange (hourly, 180, 182);

            // The clock moves on an hour before the restart; on the next start, the labor tracker
            // dialog is expected to show one food gain in the same range.
            Hourglass.AddOffset (TimeSpan.FromHours (1));
            GameHarness.Restart ();
            food = Collection.GetObject<Resource> ("resource_food");
            before = food.Amount.Current;
            WaitFor (() => LaborTrackerView.instance.gameObject.activeSelf);
            LaborTrackerView dialog = LaborTrackerView.instance;
            // Single requires exactly one active stat view, and that view must be for food.
            ItemModifierStatView gain = dialog.GetComponentsInChildren<ItemModifierStatView> (false).Single ();
            Assert.Same (food, gain.ItemModifier.Item);
            Assert.InRange (gain.ItemModifier.Current, 180, 182);

            dialog.okButton.onClick.Invoke ();
            GameHarness.Seconds (1);
            // OK adds the shown gain to food; the values are compared to zero decimal places.
            Assert.Equal (before + gain.ItemModifier.Current, food.Amount.Current, 0);

            // the player leaves the app while the next start still loads: the offline hour stays one hour
            Hourglass.AddOffset (TimeSpan.FromHours (1));
            GameHarness.Quit ();
            // The scene is loaded by hand instead of through Load, so the test can stop once the
            // data is loaded but the game isn't ready, then pause and resume as a player who
            // leaves and returns.
            EngineLoop.LoadScene (Player.Scene.Roots ());
            GameHarness.StepUntil (() => Collection.IsGameDataLoaded);
            Assert.False (Game.IsReady);
            EngineLoop.Pause (true);
            EngineLoop.Pause (false);
            GameHarness.StepUntil (() => Game.IsReady, 600);
            WaitFor (() => LaborTrackerView.instance.gameObject.activeSelf);
            gain = LaborTrackerView.instance.GetComponentsInChildren<ItemModifierStatView> (false).Single ();
            // Pausing during loading must not add time, so the gain stays in one hour's range.
            Assert.InRange (gain.ItemModifier.Current, 180, 182);
        }

        [Fact]
        public void TwoLaborsOfOneResourceBothCountInTheOfflineDialog ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            Resource food = Collection.GetObject<Resource> ("resource_food");
            Labor fishing = Game.LaborView.CurrentModel;
            Labor second = Collection.GetObject<Labor> ("labor_woodcutting");
            second.Unlock ();
            // The woodcutting labor is pointed at food, so two labors produce the same resource.
            second.ItemModifier.Item = food;
            SendAll (Right, fishing);
            Person cora = Collection.GetObject<Person> ("person_cora");
            cora.Unlock ();
            Game.PeopleView.Refresh ();
            // With fishing full, Cora is sent to the second labor, which is picked on the dial
            // first.
            Pick (Game.LaborView, second);
            GameHarness.Drag (Right);
            Assert.Same (second, cora.Assignment?.Location);
            float before = food.Amount.Current;
            WaitFor (() => food.Amount.Current > before);

            // The hour passes while the game is paused; resuming is expected to open the tracker
            // with a single combined food gain.
            EngineLoop.Pause (true);
            Hourglass.AddOffset (TimeSpan.FromHours (1));
            EngineLoop.Pause (false);
            WaitFor (() => LaborTrackerView.instance.gameObject.activeSelf);
            ItemModifierStatView gain = LaborTrackerView.instance.GetComponentsInChildren<ItemModifierStatView> (false).Single ();
            DateTime now = DateTime.UtcNow;
            // The expected gain is the sum of both labors' production over one hour, with 2 of
            // slack for ticks during stepping.
            float both = fishing.Production (now, now.AddHours (1)).Current + second.Production (now, now.AddHours (1)).Current;
            Assert.InRange (gain.ItemModifier.Current, both - 2, both + 2);
        }

        [Fact]
        public void RefusedDropsSendTheCardBackBounceTheHandleAndSayWhy ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            // One card goes to forage and one to build, so the campfire is busy before Cora is
            // dropped on it.
            GameHarness.Drag (Left);
            GameHarness.Drag (Down);
            Person cora = Collection.GetObject<Person> ("person_cora");
            cora.Unlock ();
            Game.PeopleView.Refresh ();
            WaitFor (() => Game.BuildView.CurrentModel.IsBusyWorking ());

            GameHarness.Drag (Down);
            GameHarness.Seconds (0.1f);
            Assert.Null (cora.Assignment);
            Assert.Contains ("Someone is already working here.", GameHarness.Bubbles ());
            // Right after the refusal the build handle is scaled above 1 as it bounces; two
            // seconds later the card is back at rest.
            Assert.True (Game.BuildView.HandleView.transform.localScale.x > 1f);
            GameHarness.Seconds (2);
            Assert.True (Game.PeopleView.CurrentView.transform.localPosition.magnitude < 1f);

            // With no wood the shelter can't be paid for, so this drop is refused for resources.
            Collection.GetObject<Resource> ("resource_wood").Amount.RawCurrent = 0;
            Build shelter = Collection.GetObject<Build> ("build_shelter");
            shelter.Unlock ();
            Pick (Game.BuildView, shelter);
            GameHarness.Drag (Down);
            Assert.Null (cora.Assignment);
            Assert.Contains ("Not enough resources.", GameHarness.Bubbles ());
        }

        [Fact]
        public void AWantThatIsResetStartsAgainFromItsCookbookAmountEveryTime ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            Want want = Collection.CookBook.Wants.Values.First (w => w.Id == "want_driftwood_collected");
            float start = want.Amount.Current;

            // Resetting first makes the run begin from the cookbook amount read above.
            Collection.ResetWant (want.Id);
            WorkOnce (Left, Game.ForageView.CurrentModel);
            WorkOnce (Left, Game.ForageView.CurrentModel); // the driftwood is complete: the want is met
            Assert.Equal (start - 1, want.Amount.Current);

            // A second reset gives back the start amount, not the value lowered by the trips.
            Collection.ResetWant (want.Id);
            Assert.Equal (start, want.Amount.Current);
        }
    }
}
