/*
 * Shows and sells the card pack. Refresh looks up its cost and gain through the shop and writes
 * the price tags and the gain. OnBuy pays when the player can afford it; otherwise it opens the
 * missing-resources view and hands OnBuy on as the callback, so the purchase can be tried again
 * from there.
 */
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using TMPro;
using UnityEngine;

namespace DriftwoodIsland
{
    /// <summary>
    /// Offers the card pack, the shop item that sells essence for gems.
    /// </summary>
    public class CardPackView : DialogView
    {
        public const string CARD_PACK = "shop_item_card_pack";

        public static CardPackView instance;

        [SerializeField]
        private TextMeshProUGUI priceText;
        [SerializeField]
        private TextMeshProUGUI gainText;

        private ShopCostGain costGain;

        protected override void Awake()
        {
            base.Awake();
            instance = this;
        }

        public override void Show()
        {
            Refresh();
            base.Show();
        }

        public override void Refresh()
        {
            base.Refresh();
            // A null result leaves the texts as they were and makes OnBuy do nothing.
            costGain = ShopManager.instance.Get(ShopManager.instance.Get(CARD_PACK));
            if (costGain == null)
            {
                return;
            }
            var price = string.Empty;
            foreach (var priceTag in ShopManager.instance.GetPriceTags(costGain))
            {
                // Each price tag's text is appended with no separator between tags.
                price += DisplayUtil.ToString(priceTag, true, true);
            }
            priceText.text = price;
            gainText.text = costGain.gainValue.ToString();
        }

        public void OnBuy()
        {
            if (costGain == null)
            {
                return;
            }
            if (ShopManager.instance.CanPay(costGain))
            {
                ShopManager.instance.TryToPay(costGain, "Card pack", CARD_PACK);
                AudioController.Play("reward_collect");
                // After paying, the resources and shop views are redrawn and the dialog closes
                // through navigation.
                Game.ResourcesView.Refresh();
                Game.ShopView.Refresh();
                Game.Navigation.Back(gameObject);
            }
            else
            {
                var missing = MissingManager.instance.Buy(costGain);
                missing.callback = OnBuy;
                MissingView.instance.Show(missing);
            }
        }
    }
}
