/*
 * Checks the gem shop: opening it, buying resources and survivors, the price curve, paying through
 * a queue, the missing-gems dialog with a store purchase, and closing. Each test starts a new
 * game, mostly through OpenShop, which skips the tutorial and presses the shop button. Dispose
 * quits the game after each test.
 */
using System;
using System.Linq;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using Xunit;
using Object = UnityEngine.Object;

namespace DriftwoodIsland.Tests.Shop
{
    public class ShopTests : IDisposable
    {
        public void Dispose ()
        {
            GameHarness.Quit ();
        }

        private static Resource Gems { get { return Collection.GetObject<Resource> ("resource_gem"); } }

        private static T View<T> (string id) where T : ShopItemView
        {
            // Maps the id to its shop item and that item to its view; the cast throws if the view
            // is not a T.
            return (T)Game.ShopView.Get (ShopManager.instance.Get (id));
        }

        private static void OpenShop ()
        {
            GameHarness.StartNew ();
            GameHarness.SkipTutorial ();
            // The shop button found in the scene is pressed, then a second passes for the shop to
            // open.
            Object.FindObjectOfType<ShopButton> ().OnClick ();
            GameHarness.Seconds (1);
        }

        [Fact]
        public void TheShopButtonOpensThePeopleTabAndGemsBuyWoodAndASurvivor ()
        {
            OpenShop ();
            Assert.True (Game.ShopView.IsOpen (ShopItemType.Person));
            Gems.Amount.RawCurrent = 500;
            var wood = Collection.GetObject<Resource> ("resource_wood");

            // true finds the resource category even while it is inactive, since the shop opened on
            // the people tab.
            Game.ShopView.GetComponentInChildren<ResourceShopCategoryView> (true).Tab.onClick.Invoke ();
            var woodView = View<ResourceShopItemView> ("shop_wood");
            Assert.True (woodView.gameObject.activeInHierarchy);
            woodView.OnBuyClick ();
            Assert.Equal (wood.Amount.Max, wood.Amount.Current);
            // Buying fills wood to its maximum. The 460 is the storage maximum less the wood held
            // at the start, and its cost comes back negative, so adding it to 500 gives the gems
            // left.
            Assert.Equal (500 + PayUtil.CalculateCost (new ItemModifier { Item = wood, Current = 460 }).Current, Gems.Amount.Current);

            Game.ShopView.personCategory.Tab.onClick.Invoke ();
            var before = Gems.Amount.Current;
            View<PersonShopItemView> ("shop_person_cora").OnBuyClick ();
            GameHarness.Seconds (1);
            // A survivor costs 40 gems.
            Assert.Equal (before - 40, Gems.Amount.Current);
            Assert.Contains (Game.PeopleView.models, p => p.Id == "person_cora");
            Assert.True (Game.DialogNewCharacterUnlocked.gameObject.activeSelf);
            // The displayed count, 346, is 500 less the wood's cost less Cora's 40.
            Assert.Equal ("346", Game.ResourcesView.GetView (Gems).GetComponentInChildren<TMPro.TextMeshProUGUI> (true).text);
        }

        [Fact]
        public void PricesFollowTheGemCurveAndRefillsTheStorage ()
        {
            GameHarness.StartNew ();
            var shop = ShopManager.instance;
            var food = Collection.GetObject<Resource> ("resource_food");
            var wood = Collection.GetObject<Resource> ("resource_wood");
            // 25 gems buy 100 food and back; wood is worth less, so it costs more
            Assert.Equal (-25, shop.CalculateCost (100, food).Current);
            Assert.Equal (100, shop.CalculateGain (25, food).Current);
            Assert.Equal (-28, shop.CalculateCost (100, wood).Current);
            // a refill fills the storage, and offers nothing while less than the minimum is missing
            wood.Amount.RawCurrent = 450;
            var woodItem = shop.Get (shop.Get ("shop_wood"));
            Assert.Equal (50, shop.CalculateRefill (woodItem, 0.05f).Current);
            Assert.Equal (0, shop.CalculateRefill (woodItem, 0.2f).Current);
            // rushing: a gem for the last minute, a quarter a minute up to an hour, a tenth beyond
            Assert.Equal (22, PayUtil.RushCost (120, 1));
            Assert.Equal (11, PayUtil.RushCost (120, 0.5f));
            // missing gems are bought with the smallest gem pack that holds them, else the biggest
            Assert.Equal ("gems_small", shop.GetClosestGemIAP (80).sku);
            Assert.Equal ("gems.disc.20", shop.GetClosestGemIAP (100000).sku);
        }

        [Fact]
        public void PaymentIsRefusedWhenShortBuysWhatIsMissingAndSendsSkusToBilling ()
        {
            GameHarness.StartNew ();
            var shop = ShopManager.instance;
            Gems.Amount.RawCurrent = 30;
            // 30 gems fall short of Cora's 40, so she stays locked. The gem pack is refused as
            // well, and a second later the gems are still 30.
            Assert.False (shop.TryToPay (shop.Get (shop.Get ("shop_person_cora"))));
            Assert.True (Collection.GetObject<Person> ("person_cora").IsLocked ());
            Assert.False (shop.TryToPay (shop.Get (shop.Get ("shop_gems_small"))));
            GameHarness.Seconds (1);
            Assert.Equal (30, Gems.Amount.Current);

            // 100 wood with 40 in store: 60 are bought for 17 gems, the cost itself stays to pay
            var wood = Collection.GetObject<Resource> ("resource_wood");
            var queue = shop.PurchaseQueue (new ItemModifier { Item = wood, Current = -100 });
            // The queue's first entry is the gem price of the 60 missing wood: at 28 gems per 100
            // wood, 60 cost 16.8, which comes to 17.
            Assert.Equal (-17, queue.Peek ().Current);
            Assert.True (shop.TryToPay (queue));
            // 30 less 17 leaves 13 gems, and the wood stands at 100 as the 60 bought join the 40
            // held.
            Assert.Equal (13, Gems.Amount.Current);
            Assert.Equal (100, wood.Amount.Current);
        }

        [Fact]
        public void AShortPurchaseIsRefusedAndTheMissingDialogBuysTheDifference ()
        {
            OpenShop ();
            Gems.Amount.RawCurrent = 0;
            var cora = View<PersonShopItemView> ("shop_person_cora");
            cora.OnBuyClick ();
            GameHarness.Seconds (1);
            Assert.True (Collection.GetObject<Person> ("person_cora").IsLocked ());
            Assert.Equal (0, Gems.Amount.Current);
            Assert.True (MissingView.instance.gameObject.activeSelf);
            // Only one missing item is active, priced at Cora's 40 gems.
            Assert.Equal (-40, MissingView.instance.GetComponentsInChildren<MissingItem> (false).Single ().priceModifier.Current);

            MissingView.instance.Purchase ();
            // the store answers paid (the stand-in never does)
            BillingManager.instance.OnPurchase.Invoke (true, BillingManager.instance.GetProductWithSku ("gems_small"));
            GameHarness.Seconds (2);
            // The confirmation then finishes Cora's purchase, and the pack's gems less her 40
            // leave 60.
            ConfirmationView.instance.OnConfirm ();
            GameHarness.Seconds (1);
            Assert.False (Collection.GetObject<Person> ("person_cora").IsLocked ());
            Assert.Equal (60, Gems.Amount.Current);
        }

        [Fact]
        public void AGemPackWithNoStorePriceShowsNoPrice ()
        {
            OpenShop ();
            Game.ShopView.GetComponentInChildren<GemShopCategoryView> (true).Tab.onClick.Invoke ();
            GameHarness.Seconds (1);
            var pack = View<GemShopItemView> ("shop_gems_small");
            // The price is compared with the localized string itself, so the check holds in any
            // language.
            Assert.Equal (Localization.Get (206), pack.transform.Find ("priceText").GetComponent<TMPro.TextMeshProUGUI> ().text);
        }

        [Fact]
        public void TheBackButtonClosesTheShop ()
        {
            OpenShop ();
            // Two seconds pass for the close to finish before IsOpen is checked.
            Game.ShopView.closeButton.onClick.Invoke ();
            GameHarness.Seconds (2);
            Assert.False (Game.ShopView.IsOpen ());
        }
    }
}
