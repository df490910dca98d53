/*
 * A shop entry that sells a refill of one resource. Refresh builds a deal with no cost item, asks
 * ShopManager for the gain and then for the cost derived from that gain, and fills the title,
 * price, amount, icon and best-value badge. Update watches the amount of the cost item and
 * refreshes whenever it changes. OnEnable also refreshes if a deal exists and the game is ready.
 * OnBuyClick pays, adds the resource, unlocks it if needed and plays the fly-to-bar animation; if
 * the player can't pay, it opens the missing-resources view instead.
 */
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using UnityEngine;
using UnityEngine.UI;

namespace DriftwoodIsland
{
    public class ResourceShopItemView : ShopItemView<ShopItem>
    {
        [SerializeField]
        private TMPro.TextMeshProUGUI titleText;

        [SerializeField]
        private TMPro.TextMeshProUGUI priceText;

        [SerializeField]
        private TMPro.TextMeshProUGUI resourceText;

        [SerializeField]
        private Image icon;

        [SerializeField]
        private Animation _animation;

        [SerializeField]
        private ParticleSystem buyParticles;

        [SerializeField]
        private Image bestValue;

        /// <summary>
        /// The same object as the base costGain. Clear nulls both, which makes Update and OnEnable
        /// skip their work.
        /// </summary>
        private ShopCostGain shopCostGain;
        /// <summary>
        /// Starts at float.MinValue so the first Update with a valid cost item always triggers a
        /// Refresh.
        /// </summary>
        private float cachedCurrentResource = float.MinValue;

        protected override void OnEnable()
        {
            base.OnEnable();

            // Refreshing only after a deal has been built keeps an entry that was never filled
            // from refreshing on enable.
            if (shopCostGain != null && Game.IsReady)
            {
                this.Refresh();
            }
        }

        public override void Refresh()
        {
            base.Refresh();

            costGain = shopCostGain = new ShopCostGain(model, null);

            if (shopCostGain == null)
            {
                return;
            }

            // The gain comes from ShopManager.CalculateRefill, and the cost is computed from that
            // gain, so the cost line must follow the gain line.
            shopCostGain.GainItemModifier = ShopManager.instance.CalculateRefill(shopCostGain, 0.2f);
            shopCostGain.CostItemModifier = ShopManager.instance.CalculateCost(shopCostGain.GainItemModifier);

            switch (Localization.currentCode)
            {
                case "ko":
                    {
                        // Korean puts the item title before the text with id 206; other languages
                        // put it after. Both are upper-cased.
                        titleText.text = string.Format("{1} {0}", Localization.Get(206), Localization.Get(shopCostGain.GainItemModifier.Item.DescriptionInfo.TitleId)).ToUpper();
                    }
                    break;
                default:
                    {
                        titleText.text = string.Format("{0} {1}", Localization.Get(206), Localization.Get(shopCostGain.GainItemModifier.Item.DescriptionInfo.TitleId)).ToUpper();
                    }
                    break;
            }


            foreach (var priceTag in ShopManager.instance.GetPriceTags(CostGain))
            {
                // The price is the rounded-up absolute cost, so -12.3 shows as 13. Each tag
                // overwrites the text, leaving the last tag's icon.
                priceText.text = string.Format("{0}<i><b><sprite name=\"{1}\"></i></b>", Mathf.CeilToInt(Mathf.Abs(shopCostGain.CostItemModifier.Current)), priceTag.icon.name);
            }
            resourceText.text = string.Format("{0} <i><b><sprite name=\"{1}\"></i></b>", Mathf.CeilToInt(Mathf.Abs(shopCostGain.GainItemModifier.Current)), Collection.GetIcon(Collection.GetObject<Base>(CostGain.gainId), Collection.IconType.Id).name);

            // The icon is picked by the gain id, and the best-value badge is shown only for wood.
            // Ids not listed keep their previous icon and badge state.
            switch (CostGain.gainId)
            {

                case "resource_food":
                    icon.sprite = Collection.GetIcon("store_food", Collection.IconType.Id);
                    if (bestValue != null && bestValue.gameObject.activeSelf)
                    {
                        bestValue.gameObject.SetActive(false);
                    }
                    break;
                case "resource_wood":
                    icon.sprite = Collection.GetIcon("store_wood", Collection.IconType.Id);
                    if (bestValue != null && !bestValue.gameObject.activeSelf)
                    {
                        bestValue.gameObject.SetActive(true);
                    }
                    break;
                case "resource_stone":
                    icon.sprite = Collection.GetIcon("store_stone", Collection.IconType.Id);
                    if (bestValue != null && bestValue.gameObject.activeSelf)
                    {
                        bestValue.gameObject.SetActive(false);
                    }
                    break;
                case "resource_rope":
                    icon.sprite = Collection.GetIcon("store_rope", Collection.IconType.Id);
                    if (bestValue != null && bestValue.gameObject.activeSelf)
                    {
                        bestValue.gameObject.SetActive(false);
                    }
                    break;
                case "resource_metal":
                    icon.sprite = Collection.GetIcon("store_metal", Collection.IconType.Id);
                    if (bestValue != null && bestValue.gameObject.activeSelf)
                    {
                        bestValue.gameObject.SetActive(false);
                    }
                    break;
                case "resource_coal":
                    icon.sprite = Collection.GetIcon("store_coal", Collection.IconType.Id);
                    if (bestValue != null && bestValue.gameObject.activeSelf)
                    {
                        bestValue.gameObject.SetActive(false);
                    }
                    break;
            }
            // Resizes the image to the chosen sprite's own size.
            icon.SetNativeSize();
        }

        public void OnBuyClick()
        {
            if (ShopManager.instance.CanPay(shopCostGain.CostItemModifier))
            {
                // A zero cost is not paid or granted. When the payment goes through, the gain is
                // added as a Buy change.
                if (!Mathf.Approximately(shopCostGain.CostItemModifier.Current, 0) && ShopManager.instance.TryToPay(shopCostGain.CostItemModifier, "Buy resources with gems", costGain.ShopItem.Id))
                {
                    shopCostGain.GainItemModifier.Item.Change(shopCostGain.GainItemModifier.Add(), ResourceChangeType.Buy);

                    if (CostGain.GainItemModifier.Item.IsLocked())
                    {
                        CostGain.GainItemModifier.Item.Unlock();
                    }

                    int gems = (int)CostGain.CostItemModifier.Current;
                    int amount = (int)CostGain.GainItemModifier.Current;
                    // Amounts are cast to int, so a gain of 0.7 becomes 0 and skips the report and
                    // the animation.
                    if (amount != 0)
                    {
                        AnalyticsManager.EconomyTransaction("Buy Resource", string.Format("{0} {1}, {2} {3} ", gems, CostGain.CostItemModifier.Item.Id, amount, costGain.GainItemModifier.Item.Id), gems, "Shop Screen - Resources section");
                        DelayedAnimation();
                    }

                    // The resources bar is refreshed so its shown amounts change.
                    Game.ResourcesView.Refresh();
                }
            }
            else
            {
                // MissingManager receives the whole deal, not only its cost modifier as CanPay
                // does.
                MissingInfo missingInfo = MissingManager.instance.Buy(shopCostGain);

                missingInfo.callback = OnBuyClick;

                MissingView.instance.Show(missingInfo);
            }
        }

        private void DelayedAnimation()
        {
            _animation.Play(PlayMode.StopAll);
            // The resource's icon flies from this entry's icon to the matching ResourceView's
            // AnimationTarget in the resources bar.
            AnimationSequence.AnimateIcon(Collection.GetObject(costGain.GainItemModifier.Item.Id), icon.rectTransform, Game.ResourcesView.GetView(Collection.GetObject<Resource>(costGain.GainItemModifier.Item.Id)).AnimationTarget, 5, 1f, 0f, true);
            if (buyParticles != null)
            {
                buyParticles.Play();
            }
        }

        /// <summary>
        /// Each frame the whole chain down to the cost item's Amount is checked, and the entry
        /// refreshes only when that amount differs from the cached one, such as after gems are
        /// spent elsewhere.
        /// </summary>
        private void Update()
        {
            if (CostGain == null)
            {
                return;
            }

            if (CostGain.CostItemModifier == null)
            {
                return;
            }

            if (CostGain.CostItemModifier.Item == null)
            {
                return;
            }

            if (CostGain.CostItemModifier.Item.Amount == null)
            {
                return;
            }

            if (!Mathf.Approximately(CostGain.CostItemModifier.Item.Amount.Current, cachedCurrentResource))
            {
                cachedCurrentResource = CostGain.CostItemModifier.Item.Amount.Current;
                Refresh();
            }
        }

        public override void Clear()
        {
            this.shopCostGain = null;
            this.costGain = null;
            base.Clear();
        }
    }
}
