/*
 * Checks the value-offer screens: which pack is shown and when, what billing is asked for, what a
 * paid daily pack grants, and the once-a-day reward. StartWithOffers turns on the new buyer packs
 * with Gain.Parse and then waits until the offer button's badge has text. Tests open
 * ValueOfferView through its button and read texts by child name, moving game time with
 * GameHarness.Skip and Seconds.
 */
using System;
using System.IO;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace DriftwoodIsland.Tests.Offers
{
    public class OffersTests : IDisposable
    {
        public void Dispose ()
        {
            GameHarness.Quit ();
        }

        private static string Text (Component view, string field)
        {
            return view.transform.Find (field).GetComponent<TextMeshProUGUI> ().text;
        }

        private static ValueOfferView OpenOffers ()
        {
            // Clicking the button and letting a second pass opens the offer view before it is
            // looked up.
            Object.FindObjectOfType<ValuePackButton> ().OnClick ();
            GameHarness.Seconds (1);
            return Object.FindObjectOfType<ValueOfferView> ();
        }

        private static void StartWithOffers ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            // Turns on the new buyer packs for this world.
            Gain.Parse ("<world useNewBuyerPack=\"true\"/>");
            WaitForOffers ();
        }

        // the offers are scheduled once the game isn't saving
        private static void WaitForOffers ()
        {
            var badge = Object.FindObjectOfType<ValuePackButton> ().transform.Find ("badgeText").GetComponent<TextMeshProUGUI> ();
            // Up to 100 rounds of 0.1 game seconds and 10 ms of real time; if the badge never
            // fills, the loop ends quietly and the tests' own assertions fail.
            for (int i = 0; i < 100 && string.IsNullOrEmpty (badge.text); i++) {
                GameHarness.Seconds (0.1f);
                System.Threading.Thread.Sleep (10);
            }
        }

        [Fact]
        public void TheOfferButtonShowsTheCurrentPackAndTheNextFollowsItsDiscountWindow ()
        {
            StartWithOffers ();
            Assert.NotEqual ("0", Text (Object.FindObjectOfType<ValuePackButton> (), "badgeText"));
            // A fresh window shows less than a day left.
            Assert.StartsWith ("23h", Text (Object.FindObjectOfType<ValuePackButton> (), "timeText"));
            var offers = OpenOffers ();
            Assert.StartsWith ("Cora", Text (offers, "standardTitle"));
            // The price text is localization entry 206.
            Assert.Equal (Localization.Get (206), Text (offers, "standardPrice"));

            offers.OnStandardClick ();
            GameHarness.Seconds (1);
            var pack = Object.FindObjectOfType<ValuePackView> ();
            Assert.StartsWith ("23h", Text (pack, "timeText"));
            Assert.Equal (Localization.Get (206), Text (pack, "priceText"));

            // Two days cover the current window and the one-day wait after it; 61 seconds then
            // lets the schedule move on.
            GameHarness.Skip (TimeSpan.FromDays (2));
            GameHarness.Seconds (61);
            Assert.StartsWith ("Dora", Text (OpenOffers (), "standardTitle"));
            // After a restart the offers still show the second pack.
            GameHarness.Restart ();
            WaitForOffers ();
            Assert.StartsWith ("Dora", Text (OpenOffers (), "standardTitle"));
        }

        [Fact]
        public void PacksWaitADayBetweenWindowsAndTheCycleStartsOverAfterItsRepeatDelay ()
        {
            StartWithOffers ();
            // At 25 hours the first window is over and the next hasn't begun, so the standard
            // section is hidden.
            GameHarness.Skip (TimeSpan.FromHours (25));
            GameHarness.Seconds (61);
            Assert.False (OpenOffers ().transform.Find ("standardSection").gameObject.activeSelf);
            // eight packs of a day each a day apart, then six days' rest
            GameHarness.Skip (TimeSpan.FromDays (8 * 2 + 6));
            // After another 22 days (8 × 2 + 6) the cycle is back at its first pack.
            GameHarness.Seconds (61);
            Assert.StartsWith ("Cora", Text (OpenOffers (), "standardTitle"));
        }

        [Fact]
        public void BuyingAPackAsksBillingWhichAnswersUnpaidAndNothingIsGranted ()
        {
            StartWithOffers ();
            var offers = OpenOffers ();
            offers.OnStandardClick ();
            GameHarness.Seconds (1);
            // Three purchases are tried: the pack, the daily pack and the first gem offer.
            Object.FindObjectOfType<ValuePackView> ().OnBuyClick ();
            offers.OnDailyBuyClick ();
            offers.OnGemBuyClick (0);
            GameHarness.Seconds (2);
            // Billing answered unpaid, so gems stay at 50, Cora stays locked and the same pack is
            // still offered.
            Assert.Equal (50, Collection.GetObject<Resource> ("resource_gem").Amount.Current);
            Assert.True (Collection.GetObject<Person> ("person_cora").IsLocked ());
            Assert.StartsWith ("Cora", Text (OpenOffers (), "standardTitle"));
        }

        [Fact]
        public void APaidDailyPackComesBackToItsPackGivesItsContentAndOffersTheNextSize ()
        {
            StartWithOffers ();
            var offers = OpenOffers ();
            var content = Text (offers, "dailyContent");
            offers.OnDailyBuyClick ();
            float gems = Collection.GetObject<Resource> ("resource_gem").Amount.Current;
            // the store answers paid (the stand-in never does)
            BillingManager.instance.OnPurchase.Invoke (true, BillingManager.instance.GetProductWithSku ("offer.daily.small"));
            GameHarness.Seconds (2);
            // The paid answer grants the daily pack's content, and its text moves on to the next
            // size.
            Assert.True (Collection.GetObject<Resource> ("resource_gem").Amount.Current > gems);
            Assert.NotEqual (content, Text (offers, "dailyContent"));
        }

        [Fact]
        public void TheDailyRewardIsClaimedOnceADay ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            // The woods are discovered and the game restarted so the daily reward view shows.
            Collection.GetObject<Explore> ("explore_woods").Discover.Unlock ();
            GameHarness.Restart ();
            var view = DailyRewardView.instance;
            Assert.True (view.gameObject.activeSelf);
            float before = Total ();
            view.OnClaimClick ();
            GameHarness.Seconds (2);
            Assert.True (Total () > before);
            before = Total ();
            // Claiming again from the offers screen and the view, then restarting, hides the view
            // and grants nothing.
            OpenOffers ().OnRewardClick ();
            view.OnClaimClick ();
            GameHarness.Restart ();
            Assert.False (DailyRewardView.instance.gameObject.activeSelf);
            Assert.Equal (before, Total ());

            // the next day: the game's clock moves on and the title data names the next day
            GameHarness.Skip (TimeSpan.FromDays (1));
            var titleData = File.ReadAllText (Path.Combine (AppContext.BaseDirectory, "PlayFab", "TitleData.json"));
            // The day number is the whole days since the Unix epoch plus one: 20000.4 days gives
            // 20001.
            var day = (int)(DateTime.UtcNow - DateTime.UnixEpoch).TotalDays + 1;
            // dailyRewardId is put in as the first member and the rest of the shipped file is
            // copied after its first brace.
            File.WriteAllText (Path.Combine (GameHarness.DataRoot, "playfab", "TitleData.json"), "{ \"dailyRewardId\": \"" + day + "\"," + titleData.Substring (titleData.IndexOf ('{') + 1));
            GameHarness.Restart ();
            Assert.True (DailyRewardView.instance.gameObject.activeSelf);
        }

        private static float Total ()
        {
            float total = 0;
            // Passing true takes every resource in the group; the sum shows whether any reward was
            // granted.
            foreach (var resource in Collection.GetGroup<Resource> ("resource", true)) {
                total += resource.Amount.Current;
            }
            return total;
        }
    }
}
