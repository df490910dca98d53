/*
 * UpdateContent keeps the four offers and fills each section from them. The click handlers later
 * act on those kept offers through ValuePackManager or the reward's Claim. Before the first
 * UpdateContent every kept offer is null, so each handler does nothing. The daily and gem sections
 * also need their pack's Data to be present, while the value pack section only needs the pack
 * itself.
 */
using System.Collections.Generic;
using DriftwoodIsland.Logic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DriftwoodIsland
{
    /// <summary>
    /// The offers of the day side by side: the current value pack, the daily pack, the gem pack
    /// and the daily reward. Each section is shown while its offer stands.
    /// </summary>
    public class ValueOfferView : DialogView
    {
        [Header("Value Pack")]
        [SerializeField]
        private RectTransform standardSection;
        [SerializeField]
        private TextMeshProUGUI standardTitle;
        [SerializeField]
        private TextMeshProUGUI standardPrice;

        [Header("Daily Pack")]
        [SerializeField]
        private RectTransform dailySection;
        [SerializeField]
        private TextMeshProUGUI dailyContent;
        [SerializeField]
        private TextMeshProUGUI dailyPrice;

        [Header("Gem Pack")]
        [SerializeField]
        private RectTransform gemsSection;
        [SerializeField]
        private List<TextMeshProUGUI> gemPrices = new List<TextMeshProUGUI>();

        [Header("Daily Reward")]
        [SerializeField]
        private Button rewardButton;

        /// <summary>
        /// The offers from the last UpdateContent, read by the click handlers.
        /// </summary>
        private ValuePackData standard;
        private ValuePackDailyData daily;
        private DailyReward reward;
        private ValuePackGemData gems;

        public void UpdateContent(ValuePackData standard, ValuePackDailyData daily, DailyReward reward, ValuePackGemData gems)
        {
            this.standard = standard;
            this.daily = daily;
            this.reward = reward;
            this.gems = gems;

            standardSection.gameObject.SetActive(standard != null);
            if (standard != null)
            {
                standardTitle.text = standard.BundleTitle;
                standardPrice.text = standard.Price;
            }

            // A null daily pack, or one whose Data is null, hides the section and leaves its two
            // texts as they were.
            dailySection.gameObject.SetActive(daily != null && daily.Data != null);
            if (daily != null && daily.Data != null)
            {
                dailyContent.text = Describe(daily.PackItems);
                dailyPrice.text = daily.Price;
            }

            gemsSection.gameObject.SetActive(gems != null && gems.Data != null);
            if (gems != null && gems.Data != null)
            {
                var items = gems.GemItems;
                // Prices are filled pairwise up to the shorter list. With three labels and five
                // items, only three labels are set. Labels beyond the item count keep their old
                // text.
                for (int i = 0; i < gemPrices.Count && i < items.Count; i++)
                {
                    gemPrices[i].text = gems.GetPrice(items[i]);
                }
            }

            // The reward button works only while a reward exists and its state is not yet
            // collected.
            rewardButton.interactable = reward != null && !reward.State.isCollected;
        }

        /// <summary>
        /// One line per item: "description title", or the title alone when the description is null
        /// or empty. For example, items ("3x", "Wood") and ("", "Map") give "3x Wood" and "Map" on
        /// two lines.
        /// </summary>
        private static string Describe(List<PackItemData> items)
        {
            var lines = new List<string>();
            foreach (var item in items)
            {
                lines.Add(string.IsNullOrEmpty(item.description) ? item.title : string.Format("{0} {1}", item.description, item.title));
            }
            return string.Join("\n", lines);
        }

        public void OnStandardClick()
        {
            if (standard != null)
            {
                ValuePackManager.instance.View(standard);
            }
        }

        public void OnDailyBuyClick()
        {
            if (daily != null)
            {
                ValuePackManager.instance.Buy(daily);
            }
        }

        /// <summary>
        /// Buys the gem item at the button's index by its sku, provided the index is below the
        /// current item count.
        /// </summary>
        public void OnGemBuyClick(int index)
        {
            if (gems != null && index < gems.GemItems.Count)
            {
                ValuePackManager.instance.Buy(gems, gems.GemItems[index].sku);
            }
        }

        public void OnRewardClick()
        {
            if (reward != null)
            {
                reward.Claim();
            }
        }
    }
}
