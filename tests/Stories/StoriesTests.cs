/*
 * Plays stories in a running game. A story is queued at a location with its people, the runner
 * opens it in the logbook, and the player taps choices that pay costs, give gains, start fights or
 * end the story. Open and ForageAll are the two ways into a story, while Buttons, Log and Choose
 * read and press the logbook; these helpers are internal so other test classes can share them.
 * Each test starts a new game past the tutorial, and Dispose quits it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace DriftwoodIsland.Tests.Stories
{
    public class StoriesTests : IDisposable
    {
        public void Dispose ()
        {
            GameHarness.Quit ();
        }

        internal static LogbookButton[] Buttons ()
        {
            // Only active buttons are found, and those without Data are dropped, so an empty array
            // means no choice is showing.
            return UnityEngine.Object.FindObjectsOfType<LogbookButton> ().Where (b => b.Data != null).ToArray ();
        }

        internal static string Log ()
        {
            // Joins only the active texts, one per line, so a test can search the whole page with
            // Contains.
            return string.Join ("\n", LogbookView.instance.GetComponentsInChildren<TextMeshProUGUI> (false).Select (t => t.text));
        }

        // Taps the logbook's choice with the given title.
        internal static void Choose (string title)
        {
            // Single throws when no button or several buttons carry the title, so a missing choice
            // fails at once rather than after a wait.
            Buttons ().Single (b => b.Data.look.Text == title).Click ();
            GameHarness.Seconds (1);
        }

        // Queues a story as the story tester does and lets the runner open it.
        internal static Story Open (string id, Location location, params Person[] people)
        {
            // Waits until choices show or a fight opens, since a story can begin straight in a
            // fight. The story returned is the one stored under the same id.
            StoryManager.CreateStory (id, location, people.ToList ());
            GameHarness.StepUntil (() => Buttons ().Length > 0 || FightOpen);
            return Collection.GameData.Stories[id];
        }

        static bool FightOpen { get { return FightView.instance.gameObject.activeSelf; } }

        static Person Anna { get { return Collection.GetObject<Person> ("person_anna"); } }
        static Forage Driftwood { get { return Collection.GetObject<Forage> ("forage_driftwood"); } }
        static float Amount (string id) { return Collection.GetObject<Resource> (id).Amount.Current; }

        // Drags every free card onto the forage dial (the work starts once none is left) and waits for the work.
        internal static void ForageAll ()
        {
            // Makes at most four drags, each only while the current card is free; a drag of 300 to
            // the left puts the card on the dial.
            for (int i = 0; i < 4 && Game.PeopleView.CurrentModel != null && Game.PeopleView.CurrentModel.Assignment == null; i++) {
                GameHarness.Drag (new Vector3 (-300, 0, 0));
                GameHarness.Seconds (1);
            }
            GameHarness.Settle ();
            // Waits for the work to start, then skips its duration plus one second so the work is
            // sure to end.
            GameHarness.StepUntil (() => Driftwood.IsBusyWorking ());
            GameHarness.Skip (DurationExtension.Duration (Driftwood) + TimeSpan.FromSeconds (1));
            GameHarness.Settle ();
            GameHarness.Seconds (1);
        }

        [Fact]
        public void FinishingWorkAtTheDriftwoodOpensItsStoryInTheLogbook ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            // After the tutorial, the driftwood is the selected forage.
            Assert.Same (Driftwood, Game.ForageView.CurrentModel);

            // The story may not come after the first work, so foraging repeats up to four times
            // until choices show.
            for (int i = 0; i < 4 && Buttons ().Length == 0; i++) {
                ForageAll ();
            }

            Assert.True (LogbookView.instance.gameObject.activeSelf);
            Assert.Contains ("A stranger in a small boat offers wood for some food.", Log ());
            // The choices must appear in this order.
            Assert.Equal (new[] { "Trade 10 food for 25 wood", "Decline" }, Buttons ().Select (b => b.Data.look.Text));
        }

        [Fact]
        public void APaidChoiceTakesItsCostGivesItsGainAndGoesOnWhileAnUnpaidOneOpensTheMissingDialog ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            // Five food is short of the trade's ten.
            Collection.GetObject<Resource> ("resource_food").Amount.RawCurrent = 5;
            Story story = Open ("story_stranger", Driftwood, Anna);

            Choose ("Trade 10 food for 25 wood");
            // The unpaid choice opens the missing dialog and leaves the same story open with both
            // of its choices.
            Assert.True (MissingView.instance.gameObject.activeSelf);
            Assert.Same (story, Collection.GameData.Stories["story_stranger"]);
            Assert.Equal (2, Buttons ().Length);

            Game.Navigation.Back ();
            GameHarness.Seconds (1);
            Collection.GetObject<Resource> ("resource_food").Amount.RawCurrent = 15;
            float wood = Amount ("resource_wood");
            Choose ("Trade 10 food for 25 wood");

            // Fifteen food less the ten paid leaves five, and the gain adds 25 wood.
            Assert.Equal (5, Amount ("resource_food"));
            Assert.Equal (wood + 25, Amount ("resource_wood"));
            Assert.Contains ("The stranger rows away", Log ());
            Assert.Equal ("Okay", Buttons ().Single ().Data.look.Text);
        }

        [Fact]
        public void AnEndChoiceClosesTheStoryWhileAnEscapeKeepsItAtItsLocationAtTheSameNode ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            Story story = Open ("story_stranger", Driftwood, Anna);
            // Decline is an end choice: the story leaves the stored stories and the driftwood, and
            // the logbook closes.
            Choose ("Decline");
            Assert.Empty (Collection.GameData.Stories);
            Assert.DoesNotContain (story, Driftwood.Stories);
            Assert.False (LogbookView.instance.gameObject.activeSelf);

            story = Open ("story_crab", Driftwood, Anna);
            Choose ("Fight it");
            Assert.True (FightOpen);
            // Escaping drops the story from the running ones but leaves it at the driftwood.
            FightView.instance.OnEscape ();
            GameHarness.Seconds (1);
            Assert.False (FightOpen);
            Assert.Empty (Collection.GameData.Stories);
            Assert.Contains (story, Driftwood.Stories);

            GameHarness.Restart ();
            // After the restart the kept story is still at its fight node, so the next forage
            // opens the fight again.
            Assert.Contains ("<fight", Driftwood.Stories.Single ().Telling);
            ForageAll ();
            Assert.True (FightOpen);
        }

        [Fact]
        public void AFightIsWonByAttackingUntilTheEnemyIsDeadAndGoesOnAtTheWinNode ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            // With fight skill 30, up to thirty attacks half a second apart should end the fight.
            Anna.FindSkill (SkillType.Fight).RawCurrent = 30;
            Open ("story_crab", Driftwood, Anna);
            Choose ("Fight it");

            for (int i = 0; i < 30 && FightOpen; i++) {
                FightView.instance.OnAttack ();
                GameHarness.Seconds (0.5f);
            }

            GameHarness.StepUntil (() => Buttons ().Length > 0);
            Assert.Contains ("The crab scuttles off", Log ());
            // A won fight leaves her some energy.
            Assert.True (Anna.Energy.Current > 0);
        }

        [Fact]
        public void ALostFightEmptiesTheFightersEnergyAndGoesOnAtTheLoseNode ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            // With no fight skill and 6 energy the test expects a loss; the 200 attacks bound the
            // loop.
            Anna.FindSkill (SkillType.Fight).RawCurrent = 0;
            Anna.Energy.RawCurrent = 6;
            Open ("story_crab", Driftwood, Anna);
            Choose ("Fight it");

            for (int i = 0; i < 200 && FightOpen; i++) {
                FightView.instance.OnAttack ();
                GameHarness.Seconds (0.2f);
            }

            GameHarness.StepUntil (() => Buttons ().Length > 0);
            Assert.Contains ("The crab is too strong", Log ());
            Assert.Equal (0, Anna.Energy.Current);
            // The emptied energy sends her into rehab.
            Assert.True (Anna.IsHealing ());
        }

        [Fact]
        public void APageWithAnImageShowsInTheLogbookAndItsStoryEndsWithoutAnException ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            // ErrorsLoggedBy runs the block and collects what it logs as errors, which must be
            // none; the shore story is opened with no people.
            Assert.Empty (GameHarness.ErrorsLoggedBy (() => {
                Open ("story_shore", Collection.GetObject<Explore> ("explore_shore"));
                Assert.Contains ("A rusty gear from a wreck.", Log ());
                Choose ("Okay");
                Assert.False (LogbookView.instance.gameObject.activeSelf);
            }));
        }

        [Fact]
        public void AStoryQueuedWhileAnotherIsOpenWaitsUntilThatOneEnds ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            Open ("story_stranger", Driftwood, Anna);
            // Queued while the stranger's story is open, the shore story must wait, so a second
            // later its text is still absent.
            StoryManager.CreateStory ("story_shore", Driftwood);
            GameHarness.Seconds (1);
            Assert.DoesNotContain ("Among the wreckage", Log ());

            Choose ("Decline");

            // Ending the stranger's story lets the queued story open.
            Assert.Contains ("Among the wreckage", Log ());
            Assert.Equal ("Okay", Buttons ().Single ().Data.look.Text);
        }

        [Fact]
        public void AChoicesGainGivesEachItemOfItsFilterAndTakesHealthFromTheStorysPeople ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            // Adding the recipe to the cookbook lets Open create the story by id. Its item
            // modifier lists two resources, and its health modifier lists the person group.
            Collection.CookBook.Recipes["story_storm"] = new Recipe { Id = "story_storm", Group = "story", Content =
                "<story id=\"story_storm\"><description>A storm washes planks and fish ashore.</description>" +
                "<choice id=\"gather\"><title>Gather them</title><gain>" +
                "<itemModifier current=\"5\"><one id=\"resource_wood\"/><one id=\"resource_food\"/></itemModifier>" +
                "<healthModifier current=\"-5\"><group id=\"person\"/></healthModifier>" +
                "</gain></choice></story>" };
            float wood = Amount ("resource_wood"), food = Amount ("resource_food"), health = Anna.Health.Current;
            Open ("story_storm", Driftwood, Anna);
            Choose ("Gather them");

            Assert.Equal (wood + 5, Amount ("resource_wood"));
            Assert.Equal (food + 5, Amount ("resource_food"));
            // Each listed resource gains 5, and Anna, the story's person, loses 5 health.
            Assert.Equal (health - 5, Anna.Health.Current);
        }

        [Fact]
        public void AnAdChoiceSelectedWithoutAFallbackIsDisabledOnceNoVideoWasWatched ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            var story = new System.Xml.XmlDocument ();
            story.LoadXml ("<story id=\"story_bottle\"><description>A bottle drifts ashore.</description><choice id=\"open\"><title>Open it</title><ad/></choice></story>");
            // The choice is built straight from the XML by ChoiceHandler, with the story element
            // as its parent.
            StoryChoice choice = new ChoiceHandler ().Create (story.DocumentElement, story.DocumentElement.SelectSingleNode ("choice"));
            Assert.True (choice.HasFlag (ChoiceType.Ad));

            Assert.Empty (GameHarness.ErrorsLoggedBy (() => {
                // With no video watched, Select refuses and logs no errors, and half a second
                // later the choice is disabled.
                Assert.False (choice.Select ());
                GameHarness.Seconds (0.5f);
            }));
            Assert.Equal (ChoiceType.Disabled, choice.look.Type);
        }
    }
}
