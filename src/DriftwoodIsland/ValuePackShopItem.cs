/*
 * UpdateContent keeps a pack and copies its title, price, discount and time left into the labels.
 * The buy and more buttons pass that kept pack on through onBuy or onMore. StartBuyAnimation plays
 * the character unlock animation for a person inside animationContainer. Nothing happens on a
 * click until UpdateContent has run.
 */
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using TMPro;
using UnityEngine;

namespace DriftwoodIsland
{
    /// <summary>
    /// A value pack on sale in the shop: title, price and time left; buy or open it in full.
    /// </summary>
    public class ValuePackShopItem : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI titleText;
        [SerializeField]
        private TextMeshProUGUI priceText;
        [SerializeField]
        private TextMeshProUGUI discountText;
        [SerializeField]
        private TextMeshProUGUI timeText;
        [SerializeField]
        private RectTransform animationContainer;

        public ValuePackEvent onBuy = new ValuePackEvent();
        public ValuePackEvent onMore = new ValuePackEvent();

        private ValuePackData data;

        public void UpdateContent(ValuePackData data)
        {
            this.data = data;
            titleText.text = data.BundleTitle;
            priceText.text = data.Price;
            discountText.text = data.Discount;
            // The time left is the discount's end minus Hourglass.ProjectedNow, computed once per
            // call, so the label changes only when UpdateContent runs again. It is empty when the
            // pack is not discounted.
            timeText.text = data.settings.isDiscounted ? DisplayUtil.ToString(data.settings.end - Hourglass.ProjectedNow) : string.Empty;
        }

        public void OnBuyClick()
        {
            if (data != null)
            {
                // The use type is set before the listeners run, so they can tell a shop purchase
                // from one made in ValuePackView, which sets BUY_FROM_VIEW.
                data.UseType = ValuePackUseType.BUY_FROM_SHOP_ITEM;
                onBuy.Invoke(data);
            }
        }

        public void OnMoreClick()
        {
            if (data != null)
            {
                onMore.Invoke(data);
            }
        }

        public void StartBuyAnimation(Person person)
        {
            Game.DialogNewCharacterUnlocked.Animate(person, animationContainer);
        }
    }
}
