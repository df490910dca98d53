/*
 * A pack whose only reward is gems. The amount comes from the cost/gain data of a shop item, which
 * Init finds by shopItemId. OnPurchase refreshes the resources view, saves the settings as bought
 * and not discounted, applies the gain's change to the gem resource, then shows a toast with the
 * amount. OnPurchase and PackItems both read shopCostGain, so Init must run first.
 */
using System;
using System.Collections.Generic;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace DriftwoodIsland.Logic
{
    [Serializable]
    public class ValuePackSevenData : ValuePackData
    {
        public string shopItemId;

        public Sprite packIcon;

        /// <summary>
        /// Hidden in the Inspector; Init assigns it from the shop item.
        /// </summary>
        [HideInInspector]
        public ShopCostGain shopCostGain;

        /// <summary>
        /// The title is fixed and does not depend on any person.
        /// </summary>
        public override string BundleTitle
        {
            get { return string.Format("{0} {1}", Localization.Get(120), Localization.Get(BUNDLE_TRANSLATION_ID)); }
        }

        public override string BundleDescription
        {
            get { return Localization.Get(658); }
        }

        public override void Init()
        {
            base.Init();
            var shopItem = ShopManager.instance.Get(shopItemId);
            shopCostGain = ShopManager.instance.Get(shopItem);
        }

        public override void OnPurchase(string sku)
        {
            Game.ResourcesView.Refresh();

            settings.isBought = true;
            settings.isDiscounted = false;
            Save();

            Resource gem = Collection.GetObject<Resource>("resource_gem");
            // GainItemModifier.Add() supplies the Change that is applied to the gem resource as a
            // Buy.
            gem.Change(shopCostGain.GainItemModifier.Add(),
                ResourceChangeType.Buy, "ValuePack purchase");

            string message = string.Format(Localization.Get(212),
                (int) shopCostGain.GainItemModifier.Current);
            ToastView.AddToastMessage(message);
            AudioController.Play("reward_collect");
        }

        public override List<PackItemData> PackItems
        {
            get
            {
                return new List<PackItemData>
            {
                new PackItemData
                {
                    // A single gem row whose description is the current value from
                    // GainItemModifier.Add(), cast to int.
                    title = Localization.Get(Collection.GetObject<Resource>("resource_gem").DescriptionInfo.TitleId),
                    description = ((int)shopCostGain.GainItemModifier.Add().current).ToString(),
                    iconId = "gems_bucket"
                }
            };
            }
        }
    }
}
