/*
 * Drives the game's tutorial from start to finish through the test harness. It taps handles, drags
 * cards, lets game time pass, and checks which step is current and which actions that step allows.
 * Steps are identified by the runtime type of Game.Tutorial.Current. xUnit builds a new instance
 * for each test, and Dispose quits the harness after every one, so each test begins with StartNew.
 */
using System;
using System.Reflection;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using DriftwoodIsland.Tutorial;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace DriftwoodIsland.Tests.Tutorial
{
    public class TutorialTests : IDisposable
    {
        /// <summary>
        /// The drags are 300-unit offsets. The tests pair Left with forage work, Down with building
        /// and Up with exploring.
        /// </summary>
        private static readonly Vector3 Left = new Vector3 (-300, 0, 0), Up = new Vector3 (0, 300, 0), Down = new Vector3 (0, -300, 0);

        public void Dispose ()
        {
            GameHarness.Quit ();
        }

        // Drops the top card by the given offset and lets a second pass; gives the person.
        private static Person Drag (Vector3 offset)
        {
            Person person = GameHarness.Drag (offset);
            GameHarness.Seconds (1);
            return person;
        }

        private static void Tap (HandleView handle)
        {
            // The tap calls the pointer-down handler directly with an event that has no event
            // system, then waits two game seconds so the view can react before callers check it.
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
            // The pointing hand is a private field of the base TutorialPart, read here by
            // reflection. If the field is renamed, GetField returns null and this line throws a
            // NullReferenceException.
            Transform hand = (Transform)typeof (TutorialPart).GetField ("handTransform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue (Game.Tutorial.Current);
            Assert.True (hand.gameObject.activeSelf && hand.localScale.x > 0.5f);
            Assert.False (Game.Instance.TutorialCanOpen ("shop"));
            Tap (Game.ExploreView.HandleView);
            Assert.False (Game.ExploreView.IsOpen);
            // While the step only allows opening forage, cards dragged toward other locations stay
            // unassigned.
            Assert.Null (Drag (Left).Assignment);
            Assert.Null (Drag (Up).Assignment);
            Tap (Game.ForageView.HandleView);
            Assert.True (Game.ForageView.IsOpen);
            Assert.False (hand.gameObject.activeSelf);
        }

        // Drags every free card the given way and lets the work at the location run, round after
        // round, until the step changes.
        private static void WorkUntilTheStepChanges (Vector3 way, Location location)
        {
            Type step = Game.Tutorial.Current.GetType ();
            // Runs at most four rounds. It stops once the step type changes, including when the
            // tutorial ends, because a null Current yields a null type, which differs from step.
            for (int round = 0; round < 4 && Game.Tutorial.Current?.GetType () == step; round++) {
                // Drags until the top card gets an assignment, capped at four drags. A missing
                // model also reads as unassigned, so the cap is what ends the loop then.
                for (int i = 0; i < 4 && Game.PeopleView.CurrentModel?.Assignment == null; i++) {
                    Drag (way);
                }
                GameHarness.Settle ();
                // Skips the location's duration plus one extra second, so work started in this
                // round completes before the step is checked.
                GameHarness.Skip (DurationExtension.Duration (location) + TimeSpan.FromSeconds (1));
                GameHarness.Settle ();
                GameHarness.Seconds (1);
            }
        }

        [Fact]
        public void EachStepsActionEndsItAndShowsTheNextAndTheStepSurvivesARestart ()
        {
            StartNew ();

            Tap (Game.ForageView.HandleView);
            Assert.IsType<ForageTutorialPart> (Game.Tutorial.Current);
            // The forage step must still be current after a restart.
            GameHarness.Restart ();
            GameHarness.Seconds (1);
            Assert.IsType<ForageTutorialPart> (Game.Tutorial.Current);
            // During the forage step, a drag toward building is refused.
            Assert.Null (Drag (Down).Assignment);
            WorkUntilTheStepChanges (Left, Game.ForageView.CurrentModel);
            Assert.IsType<BuildTutorialPart> (Game.Tutorial.Current);
            WorkUntilTheStepChanges (Down, Game.BuildView.CurrentModel);
            Assert.IsType<OpenExploreTutorialPart> (Game.Tutorial.Current);
            Tap (Game.ExploreView.HandleView);
            Assert.IsType<ExploreTutorialPart> (Game.Tutorial.Current);
            Drag (Up);
            Drag (Up);
            GameHarness.Seconds (2);
            Assert.IsType<BuyPersonPart> (Game.Tutorial.Current);

            PeopleButton.instance.OnClick ();
            GameHarness.Seconds (1);
            ((PersonShopItemView)Game.ShopView.Get (ShopManager.instance.Get ("shop_person_cora"))).OnBuyClick ();
            GameHarness.Seconds (1);
            Assert.IsType<OpenRehabTutorialPart> (Game.Tutorial.Current);
            Game.ShopView.closeButton.onClick.Invoke ();
            GameHarness.Seconds (2);
            Assert.IsType<RushTutorialPart> (Game.Tutorial.Current);
            Assert.True (Game.ExploreView.HandleView.rushButton.shown);
            Game.ExploreView.HandleView.rushButton.OnClick ();
            GameHarness.Seconds (2);
            Assert.False (Collection.Tutorial.Enabled);
        }

        [Fact]
        public void FourTapsOnSkipEndTheTutorialAndEveryActionIsAllowed ()
        {
            StartNew ();

            // Three skip taps leave the tutorial running; the fourth tap ends it.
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
