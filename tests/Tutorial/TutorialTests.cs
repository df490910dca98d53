using System;
using DriftwoodIsland.Data;
using DriftwoodIsland.Tutorial;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace DriftwoodIsland.Tests.Tutorial
{
    public class TutorialTests : IDisposable
    {
        private static readonly Vector3 Left = new Vector3 (-300, 0, 0), Up = new Vector3 (0, 300, 0), Down = new Vector3 (0, -300, 0);

        public void Dispose ()
        {
            GameHarness.Quit ();
        }

        // Presses the top card, drags it by the given world offset and lets go; gives the person.
        private static Person Drag (Vector3 offset)
        {
            PersonView card = Game.PeopleView.CurrentView;
            Person person = Game.PeopleView.CurrentModel;
            Camera cam = Camera.allCameras[0];
            Vector2 from = cam.WorldToScreenPoint (card.transform.position);
            Vector2 to = cam.WorldToScreenPoint (card.transform.position + offset);
            card.OnPointerDown (new PointerEventData (null) { position = from });
            GameHarness.Seconds (0.2f);
            card.OnDrag (new PointerEventData (null) { position = to });
            GameHarness.Seconds (0.2f);
            card.OnPointerUp (new PointerEventData (null) { position = to });
            GameHarness.Seconds (1);
            return person;
        }

        private static void Tap (HandleView handle)
        {
            handle.OnPointerDown (new PointerEventData (null));
            GameHarness.Seconds (2);
        }

        private static void StartNew ()
        {
            GameHarness.StartNew ();
            GameHarness.Seconds (1);
        }

        [Fact]
        public void TheFirstStepShowsAndOnlyItsActionIsAllowed ()
        {
            StartNew ();

            Assert.IsType<OpenForageTutorialPart> (Game.Tutorial.Current);
            Assert.True (Game.Tutorial.Current.isActiveAndEnabled);
            Assert.False (Game.Instance.TutorialCanOpen ("shop"));
            Tap (Game.ExploreView.HandleView);
            Assert.False (Game.ExploreView.IsOpen);
            Assert.Null (Drag (Left).Assignment);
            Assert.Null (Drag (Up).Assignment);
            Tap (Game.ForageView.HandleView);
            Assert.True (Game.ForageView.IsOpen);
        }

        [Fact]
        public void EachStepsActionEndsItAndShowsTheNextAndTheStepSurvivesARestart ()
        {
            StartNew ();

            Tap (Game.ForageView.HandleView);
            Assert.IsType<ForageTutorialPart> (Game.Tutorial.Current);
            GameHarness.Restart ();
            GameHarness.Seconds (1);
            Assert.IsType<ForageTutorialPart> (Game.Tutorial.Current);
            Assert.Null (Drag (Down).Assignment);
            Assert.Same (Game.ForageView.CurrentModel, Drag (Left).Assignment?.Location);
        }

        [Fact]
        public void FourTapsOnSkipEndTheTutorialAndEveryActionIsAllowed ()
        {
            StartNew ();

            for (int i = 0; i < 3; i++) {
                Game.Tutorial.skipButton.onClick.Invoke ();
            }
            GameHarness.Seconds (1);
            Assert.NotNull (Game.Tutorial.Current);
            Game.Tutorial.skipButton.onClick.Invoke ();
            GameHarness.Seconds (1);

            Assert.Null (Game.Tutorial.Current);
            Assert.True (Game.Instance.TutorialCanOpen ("shop"));
            Tap (Game.ExploreView.HandleView);
            Assert.True (Game.ExploreView.IsOpen);
            Assert.NotNull (Drag (Up).Assignment);
        }
    }
}
