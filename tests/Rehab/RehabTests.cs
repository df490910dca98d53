/*
 * Checks rehab: a person whose energy a job empties goes into rehab, is shown with the time left
 * and is kept off the people list. The tests cover the timed release at 85 percent energy and the
 * longer time after each death, capped at eight hours. They also cover rushing with gems and a
 * potion made while everyone heals. Every test reaches rehab through KillAnnaExploring, and
 * Dispose quits the game after each one.
 */
using System;
using System.Linq;
using DriftwoodIsland.Data;
using TMPro;
using UnityEngine.UI;
using DriftwoodIsland.Logic;
using Xunit;
using DriftwoodIsland.Tests.Exploring;

namespace DriftwoodIsland.Tests.Healing
{
    public class RehabTests : IDisposable
    {
        public void Dispose ()
        {
            GameHarness.Quit ();
        }

        // Anna, worn down to the last of her energy, explores the shore with Ben: the shore's want
        // takes 10 energy from everyone.
        private static Person KillAnnaExploring ()
        {
            Person anna = Collection.GetObject<Person> ("person_anna");
            anna.Energy.RawCurrent = 10;
            Game.ExploreView.Select (Collection.GetObject<DriftwoodIsland.Data.Explore> ("explore_shore"));
            // DragUp is repeated until no free card is left, so everyone, Ben included, goes
            // exploring.
            while (Game.PeopleView.CurrentModel != null) {
                ExploreTests.DragUp ();
            }
            // Skips past the exploring and settles the game so the results are in place when the
            // caller checks them.
            GameHarness.Skip (TimeSpan.FromSeconds (31));
            GameHarness.Settle ();
            return anna;
        }

        private static string[] Texts ()
        {
            // false leaves out inactive texts, so only what the rehab view shows is matched.
            return Game.RehabView.GetComponentsInChildren<TextMeshProUGUI> (false).Select (x => x.text).ToArray ();
        }

        private static DriftwoodIsland.Data.Rehab AnnasRehab { get { return Collection.GetObject<DriftwoodIsland.Data.Rehab> ("person_anna_rehab"); } }

        [Fact]
        public void APersonWhoseEnergyAJobEmptiesIsInRehabShownWithTheTimeLeftAndCantBeAssigned ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();

            Person anna = KillAnnaExploring ();

            Assert.True (anna.IsHealing ());
            Assert.Contains (Texts (), x => x.Contains ("Anna"));
            // The time text is accepted in any of three shapes, for just under an hour or for one
            // hour.
            Assert.Contains (Texts (), x => x.StartsWith ("59") || x.StartsWith ("1h") || x.Contains ("59m"));
            Assert.DoesNotContain (anna, Game.PeopleView.Group.VisibleModels);
        }

        [Fact]
        public void AfterTheTimeThePersonIsFreeWith85PercentEnergyAndASecondDeathTakesLonger ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            Person anna = KillAnnaExploring ();
            // The first death costs one hour; the second, after the release, costs two.
            Assert.Equal (TimeSpan.FromHours (1), AnnasRehab.ProjectedDuration ());

            GameHarness.Skip (TimeSpan.FromHours (1));

            Assert.False (anna.IsHealing ());
            // The release gives back 85 energy, and her rehab goes back to locked.
            Assert.Equal (85f, anna.Energy.Current);
            Assert.True (AnnasRehab.IsLocked ());
            Assert.Contains (anna, Game.PeopleView.Group.VisibleModels);

            KillAnnaExploring ();
            Assert.Equal (TimeSpan.FromHours (2), AnnasRehab.ProjectedDuration ());
        }

        [Fact]
        public void RushingWithEnoughGemsHealsAtOnceForTheCostAndWithoutIsRefusedWithTheMissingDialog ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            Person anna = KillAnnaExploring ();
            Resource gems = Collection.GetObject<Resource> ("resource_gem");
            // CalculateHealCost returns the price as a negative amount, so cost is its negation, a
            // positive number of gems.
            float cost = -ShopManager.instance.CalculateHealCost (AnnasRehab).Current;

            // One gem short: the rush is refused, nothing is taken and the missing dialog opens,
            // which Back then closes.
            gems.Amount.RawCurrent = cost - 1;
            Game.RehabView.rushButton.OnClick ();
            GameHarness.Seconds (1);
            Assert.True (anna.IsHealing ());
            Assert.Equal (cost - 1, gems.Amount.Current);
            Assert.True (MissingView.instance.gameObject.activeSelf);
            Game.Navigation.Back ();

            gems.Amount.RawCurrent = 100;
            Game.RehabView.rushButton.OnClick ();
            GameHarness.Seconds (1);
            Assert.False (anna.IsHealing ());
            // Precision 0 compares the two values rounded to whole gems.
            Assert.Equal (100 - cost, gems.Amount.Current, 0);
        }

        [Fact]
        public void TheHealTimeGrowsWithEachDeathUpToEightHoursAndItsPriceFallsAsTimePasses ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            // Setting DeathCounter to 11 first makes this death long enough to reach the
            // eight-hour cap.
            Collection.World.RehabEffect.DeathCounter = 11;
            KillAnnaExploring ();
            Assert.Equal (TimeSpan.FromHours (8), AnnasRehab.ProjectedDuration ());

            float before = ShopManager.instance.CalculateHealCost (AnnasRehab).Current;
            GameHarness.Skip (TimeSpan.FromHours (4));
            // The price is negative, so a greater Current is a lower price, just as -20 is greater
            // than -40.
            Assert.True (ShopManager.instance.CalculateHealCost (AnnasRehab).Current > before);
        }

        [Fact]
        public void AHealMadeWhileEveryoneIsInRehabHasANumberForItsAmount ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            // Ben also starts at 10 energy, so the shore trip puts both people into rehab.
            Collection.GetObject<Person> ("person_ben").Energy.RawCurrent = 10;
            KillAnnaExploring ();
            Assert.True (Collection.GetObject<Person> ("person_ben").IsHealing ());

            BuffTemplates.GeneratePotion ();
            Buff potion = Collection.GetGroup<Buff> ("buff").Single (x => x.Generated == "Potion");
            // The potion is built while no one is free, and neither its amount nor its description
            // may come out as NaN.
            Assert.False (float.IsNaN (potion.Modifiers [0].Current));
            Assert.DoesNotContain ("NaN", potion.DescriptionInfo.Description);
        }
    }
}
