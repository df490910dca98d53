/*
 * Tests the garden minigames as the game reaches them. A choice in the campfire story opens the
 * winter garden, the garden button opens the other one, and each board is looked up once it
 * exists. The tests call the board's own methods to complete levels, close it and spend gems, then
 * check the story log, the rewards, the missing-gems dialog and garden saves that survive a
 * restart. Story helpers come from StoriesTests, and Dispose quits the game after each test.
 */
using System;
using System.Linq;
using DriftwoodIsland.Data;
using DriftwoodIsland.Tests.Stories;
using TinkerIsland.Game.Garden;
using Xunit;

namespace DriftwoodIsland.Tests.Garden
{
    public class GardenTests : IDisposable
    {
        public void Dispose ()
        {
            GameHarness.Quit ();
        }

        static GameGarden Board ()
        {
            // The board is created only after the story's choice, so frames step until it exists;
            // one more second lets it finish opening.
            GameHarness.StepUntil (() => UnityEngine.Object.FindObjectOfType<GameGarden> () != null);
            GameHarness.Seconds (1);
            return UnityEngine.Object.FindObjectOfType<GameGarden> ();
        }

        // Opens the campfire's story and plants the seeds: its garden node opens the winter garden.
        static GameGarden PlantTheSeeds ()
        {
            StoriesTests.Open ("story_campfire", Collection.GetObject<Location> ("build_campfire"));
            StoriesTests.Choose ("Plant the seeds");
            return Board ();
        }

        static void WinAllLevels (GameGarden board)
        {
            // Levels are completed until the winter dialog closes, capped at 20 rounds so a board
            // that never closes cannot loop forever.
            for (int i = 0; i < 20 && DialogGardenWinter.instance.gameObject.activeSelf; i++) {
                board.CompleteLevel ();
                GameHarness.Seconds (1);
            }
        }

        [Fact]
        public void AStoryGardenOpensTheWinterDialogWithTheMinigamesLevelAndPopup ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();

            GameGarden board = PlantTheSeeds ();

            Assert.True (DialogGardenWinter.instance.gameObject.activeSelf);
            Assert.IsType<GameGardenWinter> (board);
            // A fresh winter garden starts at level 1 with a popup waiting to be shown.
            Assert.Equal (1, board.model.level.level);
            Assert.True (board.popup.HasContent);

            // a popup opened while the last one slides out still closes
            board.popup.OnOkClick ();
            GameHarness.Seconds (0.2f);
            // OnShow runs only 0.2 seconds after OK, so the second popup is set up while the first
            // is still leaving; its OK must still leave the popup empty and inactive.
            board.OnShow ();
            GameHarness.Seconds (1);
            board.popup.OnOkClick ();
            GameHarness.Seconds (1);
            Assert.False (board.popup.HasContent);
            Assert.False (board.popup.gameObject.activeSelf);
        }

        [Fact]
        public void ClosingTheGardenSavesItAndLosesWhileCompletingItsLevelsRewardsAndWins ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            GameGarden board = PlantTheSeeds ();
            // One level is done and the board is closed: the story's telling is expected to store
            // the garden at level id 2, and the story logs the loss.
            board.CompleteLevel ();
            board.OnClose.Invoke ();
            GameHarness.Seconds (2);

            Assert.False (DialogGardenWinter.instance.gameObject.activeSelf);
            Assert.Contains ("\"levelId\":2", Collection.GameData.Stories["story_campfire"].Telling);
            Assert.Contains ("The seeds did not take.", StoriesTests.Log ());
            StoriesTests.Choose ("Okay");

            // Birds among the people are counted first, since winning every level is expected to
            // add at least one.
            int birds = Collection.GetGroup<Person> ("person").OfType<Bird> ().Count ();
            WinAllLevels (PlantTheSeeds ());

            Assert.True (Collection.GetGroup<Person> ("person").OfType<Bird> ().Count () > birds);
            Assert.Contains ("The garden grows.", StoriesTests.Log ());
            // Once the garden is won, no winter garden data is stored any more.
            Assert.Null (Collection.LoadGardenData ("winter"));
        }

        [Fact]
        public void BothGardensSavesSurviveARestart ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            // The garden button opens the other garden, which is saved under garden rather than
            // winter.
            GardenButton.instance.OnClick ();
            GameGarden board = Board ();
            board.CompleteLevel ();
            board.OnClose.Invoke ();
            GameHarness.Seconds (2);
            PlantTheSeeds ().CompleteLevel ();
            // Both gardens have one level completed at the restart; after loading, the winter
            // dialog is open again at level 2, and the garden save also holds level id 2.
            GameHarness.Restart ();

            Assert.Equal (2, Board ().model.level.level);
            Assert.True (DialogGardenWinter.instance.gameObject.activeSelf);
            Assert.Equal (2, GardenSaveGame.FromJson (Collection.LoadGardenData ("garden")).levelId);
        }
    
        [Fact]
        public void TheGardensGemSpendsArePaidOrOpenTheMissingDialog ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            GameGarden board = PlantTheSeeds ();
            Amount gems = Collection.GetObject<Resource> ("resource_gem").Amount;
            // With 25 gems, buying moves at the end costs 10, leaving 15.
            gems.RawCurrent = 25;

            board.SpecialBuyMovesEnd ();
            Assert.Equal (15, gems.Current);

            gems.RawCurrent = 5;
            // With only 5 gems the buy is refused: the gems stay at 5 and the missing dialog
            // opens.
            board.SpecialBuyMovesEnd ();
            Assert.Equal (5, gems.Current);
            Assert.True (MissingView.instance.gameObject.activeSelf);

            // the board asks for moves with a callback; the gems bought meanwhile pay on the retry
            var answers = new System.Collections.Generic.List<bool> ();
            // The callback is held while gems are short; after gems are raised to 25 and the
            // missing dialog's Purchase runs, it is answered true once and 10 gems are paid.
            board.OnSpendGems.Invoke (10, "garden", "moves", answers.Add);
            GameHarness.Seconds (1);
            Assert.Empty (answers);
            gems.RawCurrent = 25;
            MissingView.instance.Purchase ();
            Assert.Equal (new [] { true }, answers);
            Assert.Equal (15, gems.Current);
        }
    }
}
