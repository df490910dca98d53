/*
 * Drives a running game through the pirate, hunt, damsel and temple explores, then checks their
 * state, the marks on the map and what survives a restart. Each test begins with Start, which
 * opens a new game past the tutorial, unlocks one explore through a gain and waits for its manager
 * to load. Work then sends the free people there, and Choose taps the logbook choice that the
 * finished work brings up. The helpers share the harness's static game, which Dispose quits after
 * each test so the next test starts its own game.
 */
using System;
using System.Linq;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace DriftwoodIsland.Tests.Pirates
{
    public class PiratesTests : IDisposable
    {
        public void Dispose ()
        {
            GameHarness.Quit ();
        }

        /// <summary>
        /// Parses the unlock gain only after Hourglass.IsEnforced holds, then waits for loaded,
        /// which defaults to a check that holds at once. One more second runs before the explore is
        /// looked up by the same id.
        /// </summary>
        static Explore Start (string id, Func<bool> loaded = null)
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            Until (() => Hourglass.IsEnforced);
            Gain.Parse ("<gain><unlock><one id=\"" + id + "\"/></unlock></gain>");
            Until (loaded ?? (() => true));
            GameHarness.Seconds (1);
            return Collection.GetObject<Explore> (id);
        }

        /// <summary> Sends every free person to the explore, as drops on the explore dial do, and lets the work end. </summary>
        static void Work (Explore explore)
        {
            // Refresh is the loop's step, so CurrentModel is read again after each assignment and
            // the loop ends when no free person is left. The assert fails the test at once if the
            // explore refuses anyone.
            for (Person person; (person = Game.PeopleView.CurrentModel) != null; Game.PeopleView.Refresh ()) {
                Assert.True (LocationManager<Explore>.Instance.CanAssign (explore, person));
                LocationManager<Explore>.Instance.Assign (explore, person);
            }
            // Time is skipped only once the assignment reaches Working, so the 31 seconds count
            // from work that is already running.
            Until (() => explore.Assignment.State == AssignmentState.Working);
            GameHarness.Skip (TimeSpan.FromSeconds (31));
        }

        /// <summary> Steps frames until cond holds; a save on its worker thread may hold the game for a while. </summary>
        static void Until (Func<bool> cond)
        {
            GameHarness.StepUntil (cond, 20000);
        }

        /// <summary> Taps the logbook's choice whose title is text. </summary>
        static void Choose (string text)
        {
            // Waiting for the button first means a logbook that is still opening does not yield
            // null. Button is called again for the click because the wait keeps only the bool.
            Until (() => Button (text) != null);
            Button (text).Click ();
            GameHarness.Seconds (1);
        }

        static bool Pirates ()
        {
            // Holds once the pirate state has data; Start uses it as the load check for
            // explore_pirates.
            return PirateManager.GetState ().Data != null;
        }

        static LogbookButton Button (string text)
        {
            // FindObjectsOfType returns only active objects, and buttons without Data are skipped.
            // The result is null when no title matches, which several callers test for.
            return UnityEngine.Object.FindObjectsOfType<LogbookButton> ().FirstOrDefault (b => b.Data != null && b.Data.look.Text == text);
        }

        static void OpenMap ()
        {
            // A pointer-down on the explore view's handle, built with no event system, is how
            // these tests open the map; the tests then check the new marks that opening clears.
            Game.ExploreView.HandleView.OnPointerDown (new PointerEventData (null));
            GameHarness.Seconds (4);
        }

        /// <summary>
        /// Read before and after a choice to measure the food the choice took or gave.
        /// </summary>
        static float Food { get { return Collection.GetObject<Resource> ("resource_food").Amount.Current; } }

        [Fact]
        public void TheCaptainsEndChoiceCompletesHisChallengeAndQueuesHisNextStory ()
        {
            // Start waits on Pirates, so the pirate state exists before the first Work.
            var pirates = Start ("explore_pirates", Pirates);
            float food = Food;

            Work (pirates);
            Choose ("Hand over the food");

            var data = PirateManager.GetState ().Data;
            Assert.Equal (food - 20, Food);
            Assert.Equal ("captain_2", data.captain.currentStory);
            Assert.Equal (ChallengeType.BET, data.challenge);
        }

        [Fact]
        public void ABetLetsThePlayerPickAContestantPaysTheStakeAndItsWinOrLoseStoryFollows ()
        {
            var pirates = Start ("explore_pirates", Pirates);
            Work (pirates);
            Choose ("Hand over the food");
            // Passing the captain's end choice first makes the bet the current challenge. Every
            // possible stake is then filled to its maximum, so whichever one the bet asks for can
            // be paid.
            var stakes = new [] { "resource_food", "resource_rope", "resource_wood", "resource_metal", "resource_coal", "resource_stone" }
                .Select (id => Collection.GetObject<Resource> (id)).ToList ();
            stakes.ForEach (r => r.Amount.RawCurrent = r.Amount.Max);

            Work (pirates);
            Choose ("Look at the crabs");
            Choose ("Bet on the red crab");

            Assert.Equal ("red", PirateManager.GetState ().Data.bet.challenger);
            // A stake below its maximum shows the bet was paid, without naming which resource it
            // was.
            Assert.Contains (stakes, r => r.Amount.Current < r.Amount.Max);
            // Either button proves that the win or the lose story followed, whichever the contest
            // produced.
            Until (() => Button ("Collect") != null || Button ("Too bad") != null);
        }

        [Fact]
        public void ABetThatThePlayerCannotPayIsNotTaken ()
        {
            var pirates = Start ("explore_pirates", Pirates);
            Work (pirates);
            Choose ("Hand over the food");
            // With every resource at zero, no stake can be paid.
            foreach (var r in Collection.GetGroup<Resource> ("resource")) r.Amount.RawCurrent = 0;

            Work (pirates);
            Choose ("Look at the crabs");
            Button ("Bet on the red crab").Click ();
            GameHarness.Seconds (1);

            // A refused bet must leave challenger unset and bring up neither the win story nor the
            // lose story.
            Assert.Null (PirateManager.GetState ().Data.bet.challenger);
            Assert.Null (Button ("Collect") ?? Button ("Too bad"));
        }

        [Fact]
        public void ABetOfThreeWinsWhoseEndingWasLeftPlaysTheEndingAgain ()
        {
            var pirates = Start ("explore_pirates", Pirates);
            Work (pirates);
            Choose ("Hand over the food");
            // bet.count is set straight to 3, the state the test name calls three wins. The wait
            // below accepts either button, so a wrong outcome fails on the assert instead of
            // timing out.
            PirateManager.GetState ().Data.bet.count = 3;

            Work (pirates);
            Until (() => Button ("Farewell") != null || Button ("Look at the crabs") != null);
            Assert.NotNull (Button ("Farewell"));
        }

        [Fact]
        public void ADestroyedCaptainOrBetChallengeNoLongerAnswersTheStoryChoices ()
        {
            var pirates = Start ("explore_pirates", Pirates);
            int heard = 0;
            // Both challenges are built, given a counting listener and destroyed before the story
            // is played, so any call from them would raise heard.
            var captain = new CaptainChallenge (pirates);
            captain.Create ();
            captain.onComplete.AddListener ((type, complete) => heard++);
            captain.Destroy ();
            var bet = new BetChallenge (pirates);
            bet.Create (0, new System.Collections.Generic.List<string> { "pirate_bet_1" });
            bet.onComplete.AddListener ((type, complete) => heard++);
            bet.Destroy ();

            Work (pirates);
            Choose ("Hand over the food");
            foreach (var r in Collection.GetGroup<Resource> ("resource")) r.Amount.RawCurrent = r.Amount.Max;
            Work (pirates);
            Choose ("Look at the crabs");
            Choose ("Bet on the red crab");

            // The challenger shows the choices did run, yet neither destroyed challenge heard
            // them.
            Assert.Equal ("red", PirateManager.GetState ().Data.bet.challenger);
            Assert.Equal (0, heard);
        }

        [Fact]
        public void AnActiveHuntIsTaggedOnTheMapAndItsHuntEndGrantsTheRewardAndCountsTheKillAcrossARestart ()
        {
            // The hunt is loaded but still waiting, so no hunt is current yet.
            var hunt = Start ("explore_hunt", () => HuntManager.GetState ().Data != null);
            Assert.Equal (HuntStateType.Waiting, HuntManager.GetState ().Type);
            Assert.Null (HuntManager.GetCurrentHunt ());

            // 3.1 hours of game time make this hunt current. The map then carries a Hunt tag whose
            // key is the explore view of this hunt.
            GameHarness.Skip (TimeSpan.FromHours (3.1));
            Assert.Same (hunt, HuntManager.GetCurrentHunt ());
            Assert.Contains (UnityEngine.Object.FindObjectsOfType<Tag> (), t => t.Type == TagType.Hunt && (t.Key as ExploreView)?.Model == hunt);

            float food = Food;
            Work (hunt);
            Choose ("Hunt it");
            // Attacks every 0.2 seconds until the trophy choice shows. The cap of 100 stops a
            // fight that never ends from looping forever, and Choose then fails on its wait.
            for (int i = 0; i < 100 && Button ("Take the trophy") == null; i++) {
                FightView.instance.OnAttack ();
                GameHarness.Seconds (0.2f);
            }
            Choose ("Take the trophy");

            // The trophy gives 20 food, counts one kill in KillCount[0] and ends the current hunt.
            Assert.Equal (food + 20, Food);
            Assert.Equal (1, HuntManager.GetState ().Data.KillCount [0]);
            Assert.Null (HuntManager.GetCurrentHunt ());
            // The next start time is kept so the restart can be checked against it exactly.
            DateTime next = HuntManager.GetState ().Data.HuntStart;
            GameHarness.Restart ();
            Until (() => HuntManager.GetState ().Data != null);
            Assert.Equal (1, HuntManager.GetState ().Data.KillCount [0]);
            Assert.Equal (next, HuntManager.GetState ().Data.HuntStart);
        }

        [Fact]
        public void TheDamselTimerCountsDownToHerVisitAndHerIsleShowsWhenItStarts ()
        {
            // Waiting on HasStarted means the damsel is active and her isle is marked new when the
            // asserts run.
            var damsel = Start ("explore_damsel", () => DamselManager.instance.HasStarted ());
            var isle = DamselManager.instance.IsleView;
            Assert.Equal (DamselStateType.Active, DamselManager.instance.GetCurrentState ());
            Assert.True (isle.markedForNew);
            Assert.True (damsel.HasStories ());

            // Opening the map clears the isle's new mark and shows the isle.
            OpenMap ();
            Assert.False (isle.markedForNew);
            Assert.True (isle.gameObject.activeInHierarchy);

            // Three hours later she is waiting: she has no stories, and the timer shows the wait.
            GameHarness.Skip (TimeSpan.FromHours (3));
            Assert.Equal (DamselStateType.Waiting, DamselManager.instance.GetCurrentState ());
            Assert.False (damsel.HasStories ());
            // true takes in inactive children as well. The pattern accepts 1250m to 1269m.
            var texts = Game.ExploreView.damselTimer.GetComponentsInChildren<TextMeshProUGUI> (true).Select (t => t.text);
            Assert.Contains (texts, t => t != null && System.Text.RegularExpressions.Regex.IsMatch (t, "^12[56][0-9]m$"));
        }

        [Fact]
        public void TheDamselsCompleteChoiceEndsHerVisits ()
        {
            var damsel = Start ("explore_damsel", () => DamselManager.instance.HasStarted ());
            // Her complete choice ends the visits altogether, leaving state None and no stories.
            Work (damsel);
            Choose ("Take her to the camp");

            Assert.True (DamselManager.instance.IsCompleted ());
            Assert.Equal (DamselStateType.None, DamselManager.instance.GetCurrentState ());
            Assert.False (damsel.HasStories ());
        }

        [Fact]
        public void TheTemplesOpenedExploresAreMarkedAndTheMapRevealsThem ()
        {
            // No load check is passed, so the temple's init and new mark are checked right after
            // the unlock.
            Start ("explore_temple_1");
            Assert.True (TempleManager.instance.IsInitialized);
            Assert.True (TempleManager.instance.MarkedForNew);

            OpenMap ();
            Assert.False (TempleManager.instance.MarkedForNew);
        }

        [Fact]
        public void ThePiratesTheDamselAndTheTempleKeepTheirStateAcrossARestart ()
        {
            // Opening the map first clears the temple's new mark, which must stay cleared after
            // the restart.
            Start ("explore_temple_1");
            OpenMap ();
            // One gain unlocks both explores, and the wait covers both managers.
            Gain.Parse ("<gain><unlock><one id=\"explore_pirates\"/><one id=\"explore_damsel\"/></unlock></gain>");
            Until (() => Pirates () && DamselManager.instance.HasStarted ());
            Work (Collection.GetObject<Explore> ("explore_pirates"));
            Choose ("Hand over the food");
            var damsel = Collection.GetObject<Explore> ("explore_damsel");
            Work (damsel);
            // Asking about the castle is the damsel step whose ShownCastle flag is checked after
            // the restart.
            Choose ("Ask about the castle");
            DateTime start = DamselManager.instance.GetStart ();

            GameHarness.Restart ();
            Until (() => Pirates () && DamselManager.instance.HasStarted ());

            var data = PirateManager.GetState ().Data;
            Assert.Equal ("captain_2", data.captain.currentStory);
            Assert.Equal (ChallengeType.BET, data.challenge);
            // After the restart, bet.templates must hold three entries, alongside the captain's
            // story, the challenge and the damsel's start time.
            Assert.Equal (3, data.bet.templates.Count);
            Assert.True (DamselManager.instance.ShownCastle ());
            Assert.Equal (start, DamselManager.instance.GetStart ());
            Assert.False (TempleManager.instance.MarkedForNew);
        }
    }
}
