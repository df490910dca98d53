/*
 * Plays the explore dial through its views on a new game past the tutorial. Person cards are
 * dragged upward onto the dial, the handle opens a map of unlocked locations, and the harness
 * pushes the game clock forward so trips end. The tests check what stays selected when a location
 * locks, how a discovered shore turns into a search, how a finished search's story adds the find,
 * and which drops bounce back with a bubble. DragUp is internal so other tests can reuse it;
 * Dispose quits the game after each test.
 */
using System;
using System.Linq;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Spot = DriftwoodIsland.Data.Explore;

namespace DriftwoodIsland.Tests.Exploring
{
    public class ExploreTests : IDisposable
    {
        public void Dispose ()
        {
            GameHarness.Quit ();
        }

        // Drags the top person card upwards (onto the explore dial) and lets go.
        internal static void DragUp ()
        {
            // Settle afterwards waits out any save on a worker thread, since work does not tick
            // while the game saves.
            GameHarness.Drag (new Vector3 (0, 200, 0));
            GameHarness.Seconds (1);
            GameHarness.Settle ();
        }

        private static void PressHandle ()
        {
            // A pointer event with no event system is enough for the handle's press; two seconds
            // of frames let the map open.
            Game.ExploreView.HandleView.OnPointerDown (new PointerEventData (null));
            GameHarness.Seconds (2);
        }

        [Fact]
        public void TheHandleOpensTheMapOfUnlockedLocationsWherePickingOneSelectsItAndBackClosesIt ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            // Unlocking the cliffs adds a second entry next to the shore, and Refresh rebuilds the
            // dial so the map can show it.
            Collection.GetObject<Spot> ("explore_cliffs").Unlock ();
            Game.ExploreView.Refresh ();

            PressHandle ();

            Assert.True (Game.ExploreView.IsOpen);
            // Inactive entries are left out, so only the shown locations are compared, sorted by
            // id.
            var items = Game.ExploreView.GetComponentsInChildren<ExploreView> (true).Where (x => x.gameObject.activeSelf).ToList ();
            Assert.Equal (new [] { "explore_cliffs", "explore_shore" }, items.Select (x => x.Model.Id).OrderBy (x => x));
            items.First (x => x.Model.Id == "explore_cliffs").GetComponent<UnityEngine.UI.Button> ().onClick.Invoke ();
            Assert.Equal ("explore_cliffs", Game.ExploreView.CurrentModel.Id);

            Game.Navigation.Back ();
            GameHarness.Seconds (2);
            Assert.False (Game.ExploreView.IsOpen);

            // the picked location locks again: the last location shown takes the selection
            var woods = Collection.GetObject<Spot> ("explore_woods");
            woods.Unlock ();
            Pick ("explore_woods");
            LockExtension.Lock (woods);
            Game.ExploreView.Refresh ();
            Assert.Equal ("explore_cliffs", Game.ExploreView.CurrentModel.Id);
        }

        [Fact]
        public void APersonDraggedUpExploresTheShoreUntilItIsDiscoveredAndBecomesASearch ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            var shore = Collection.GetObject<Spot> ("explore_shore");
            // On a new game the shore is the dial's selection, so every upward drag goes there.
            Assert.Same (shore, Game.ExploreView.CurrentModel);

            // Each round sends the top card and skips 31 seconds so its trip ends; at most six
            // rounds run, stopping early once the shore is a search.
            for (int i = 0; i < 6 && !shore.IsSearch (); i++) {
                Person person = Game.PeopleView.CurrentModel;
                DragUp ();
                // The dropped person holds the very assignment object that the shore holds.
                Assert.Same (shore.Assignment, person.Assignment);
                GameHarness.Skip (TimeSpan.FromSeconds (31));
                GameHarness.Settle ();
            }

            Assert.True (shore.Discover.Amount.IsFull ());
            Assert.True (shore.IsSearch ());
        }
    

        [Fact]
        public void AFinishedSearchQueuesAStoryNamingTheFindWhoseChoiceAddsItToTheCollection ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            var shore = Collection.GetObject<Spot> ("explore_shore");
            // Filling the discover amount by its raw value and calling the change by hand makes
            // the shore a search without playing the discovery rounds.
            shore.Discover.Amount.RawCurrent = shore.Discover.Amount.Max;
            shore.ChangeFromDiscoverToSearch ();
            var items = Collection.GetGroup<Item> ("resource").Concat (Collection.GetGroup<Item> ("part")).ToList ();
            // Dragging until no card is left sends every free person to the search.
            while (Game.PeopleView.CurrentModel != null) {
                DragUp ();
            }
            // Amounts are recorded after the drops, so anything paid on sending does not count;
            // only rises from the story count as found.
            var before = items.ToDictionary (x => x, x => x.Amount.Current);
            GameHarness.Skip (TimeSpan.FromSeconds (31));
            GameHarness.Settle ();

            // Exactly one story must name the shore, and it is marked as generated by a search.
            Story story = Collection.GetStories ().Single (x => x.Location == shore);
            Assert.Equal ("search", story.Generated);
            // StepUntil waits for an active logbook button to appear, and the first one is clicked
            // to take the story's choice.
            GameHarness.StepUntil (() => LogbookView.instance.GetComponentsInChildren<LogbookButton> (false).Any ());
            LogbookView.instance.GetComponentsInChildren<LogbookButton> (false).First ().Click ();
            GameHarness.Seconds (2);

            var found = items.Where (x => x.Amount.Current > before [x]).ToList ();
            Assert.NotEmpty (found);
            // Each item whose amount rose must be named by its id in the story's content, and
            // afterwards no story is left.
            Assert.All (found, x => Assert.Contains ("id=\"" + x.Id + "\"", story.Content));
            Assert.Empty (Collection.GetStories ());
        }
    

        private static void Pick (string id)
        {
            Game.ExploreView.Select (Collection.GetObject<Spot> (id));
        }

        [Fact]
        public void DropsOnABusyAnUnaffordableOrAUsedUpLocationBounceBackWithTheirBubble ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            // All free cards go to the shore first, so it is busy when Cora is dropped on it.
            while (Game.PeopleView.CurrentModel != null) {
                DragUp ();
            }
            Person cora = Collection.GetObject<Person> ("person_cora");
            cora.Unlock ();
            Game.PeopleView.Refresh ();

            DragUp ();
            Assert.Null (cora.Assignment);
            Assert.Contains ("Someone is already working here.", GameHarness.Bubbles ());
            GameHarness.Seconds (2);
            // A refused card springs back: two seconds later it is within one unit of its rest
            // position.
            Assert.True (Game.PeopleView.CurrentView.transform.localPosition.magnitude < 1f);

            Collection.GetObject<Spot> ("explore_cliffs").Unlock ();
            // With food at 0 the cliffs can't be paid for, so that drop is refused for resources.
            Collection.GetObject<Resource> ("resource_food").Amount.RawCurrent = 0;
            Pick ("explore_cliffs");
            DragUp ();
            Assert.Null (cora.Assignment);
            Assert.Contains ("Not enough resources.", GameHarness.Bubbles ());

            var woods = Collection.GetObject<Spot> ("explore_woods");
            woods.Unlock ();
            // Raising the woods' amount to its max makes it used up, so this drop is refused as
            // well.
            woods.Amount.RawCurrent = woods.Amount.Max;
            Pick ("explore_woods");
            DragUp ();
            Assert.Null (cora.Assignment);
        }
    }
}
