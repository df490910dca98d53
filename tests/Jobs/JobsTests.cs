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
        public void Dispose ()
        {
            GameHarness.Quit ();
        }

        // Presses the top card, drags it by the given world offset and lets go.
        private static PersonView Drag (Vector3 offset)
        {
            PersonView card = Game.PeopleView.CurrentView;
            Camera cam = Camera.allCameras[0];
            Vector2 from = cam.WorldToScreenPoint (card.transform.position);
            Vector2 to = cam.WorldToScreenPoint (card.transform.position + offset);
            card.OnPointerDown (new PointerEventData (null) { position = from });
            GameHarness.Seconds (0.2f);
            card.OnDrag (new PointerEventData (null) { position = to });
            GameHarness.Seconds (0.2f);
            card.OnPointerUp (new PointerEventData (null) { position = to });
            return card;
        }

        // Lets the game run until the condition holds: work goes on once a second, but not while
        // the game saves (on a worker thread, in real time).
        private static void WaitFor (Func<bool> condition)
        {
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
            dial.Refresh ();
            dial.Get (model).GetComponent<UnityEngine.UI.Button> ().onClick.Invoke ();
            Assert.Same (model, dial.CurrentModel);
        }

        // Drags the top card by the offset and lets the job run out; returns who worked.
        private static Person WorkOnce (Vector3 offset, Location location)
        {
            Person person = Game.PeopleView.CurrentModel;
            Drag (offset);
            Assert.Same (location, person.Assignment?.Location);
            WaitFor (() => person.Assignment?.State != AssignmentState.Queue);
            GameHarness.Skip (DurationExtension.Duration (location) + TimeSpan.FromSeconds (1));
            WaitFor (() => person.Assignment == null);
            return person;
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
            float before = wood.Amount.Current;

            WorkOnce (new Vector3 (-300, 0, 0), forage);
            Assert.Equal (before, wood.Amount.Current);
            Assert.True (berries.IsLocked ()); // the want's check (driftwood complete) fails yet
            Assert.Equal (1, want.Amount.Current);

            WorkOnce (new Vector3 (-300, 0, 0), forage);
            WorkOnce (new Vector3 (-300, 0, 0), forage);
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
            Pick (Game.ForageView, wreck);
            Person person = Game.PeopleView.CurrentModel;
            float skill = person.FindSkill (SkillType.Forage).Current;

            WorkOnce (new Vector3 (-300, 0, 0), wreck);

            Assert.Same (Collection.GetObject<Tool> ("tool_knife"), person.Equipment.Tool);
            Assert.Equal (skill + 2, person.FindSkill (SkillType.Forage).Current);
        }
    }
}
