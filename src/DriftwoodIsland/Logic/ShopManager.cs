using System.Collections.Generic;
using DriftwoodIsland.Data;
using UnityEngine;

namespace DriftwoodIsland.Logic
{
    /// <summary>
    /// Prices and pays the shop items of the cookbook and whatever else is bought with resources
    /// and gems (price rules in PayUtil). A cost gain with an sku is real money: it goes to billing,
    /// and a paid sku comes back through OnPurchase to a value pack or to the shop items it names.
    /// </summary>
    public class ShopManager : MonoBehaviour
    {
        [System.Serializable]
        public struct PriceTag
        {
            public float value;

            // fallback to display
            public string text;

            public Sprite icon;

            public Modifier mod;
        }

        public static ShopManager instance;

        // raised once a cost gain has been paid and given
        public ShopManagerEvent onCostGain = new ShopManagerEvent();

        private List<ShopItem> shopItems = new List<ShopItem>();
        private Dictionary<ShopItem, ShopCostGain> costGains = new Dictionary<ShopItem, ShopCostGain>();

        public List<ShopItem> ShopItems { get { return shopItems; } }

        private void Awake()
        {
            instance = this;
            BillingManager.instance.OnPurchase.AddListener(OnPurchase);
        }

        private void OnDestroy()
        {
            BillingManager.instance.OnPurchase.RemoveListener(OnPurchase);
        }

        public void Load()
        {
            shopItems = Collection.GetShopItems();
            costGains.Clear();
            foreach (var shopItem in shopItems)
            {
                costGains[shopItem] = new ShopCostGain(shopItem, shopItem);
            }
        }

        #region Lookup
        public ShopItem Get(string id)
        {
            return Collection.GetShopItem(id);
        }

        public ShopCostGain Get(ShopItem shopItem)
        {
            return shopItem == null ? null : new ShopCostGain(shopItem, shopItem);
        }

        public ShopItem GetBySku(string sku)
        {
            foreach (var pair in costGains)
            {
                if (!string.IsNullOrEmpty(sku) && pair.Value.sku == sku)
                {
                    return pair.Key;
                }
            }
            return null;
        }

        /// <summary>
        /// The shop item that sells obj (or obj itself when it is a shop item).
        /// </summary>
        public ShopCostGain GetCostGainForObject(Base obj)
        {
            if (obj is ShopItem)
            {
                return Get(obj as ShopItem);
            }
            foreach (var pair in costGains)
            {
                if (obj != null && pair.Value.gainId == obj.Id)
                {
                    return Get(pair.Key);
                }
            }
            return null;
        }

        public List<PriceTag> GetPriceTags(CostGain costGain)
        {
            return PayUtil.PriceTags(costGain);
        }

        public List<PriceTag> PriceTags(CostGain costGain)
        {
            return PayUtil.PriceTags(costGain);
        }
        #endregion

        #region Prices
        public ItemModifier CalculateCost(ItemModifier gainModifier)
        {
            return PayUtil.CalculateCost(gainModifier);
        }

        public ItemModifier CalculateCost(float amount, Resource resource)
        {
            return PayUtil.CalculateCost(new ItemModifier { Item = resource, Current = amount });
        }

        public ItemModifier CalculateGain(int gems, Resource resource)
        {
            return new ItemModifier { Item = resource, Current = PayUtil.CalculateGain(gems, resource.Id) };
        }

        /// <summary>
        /// What fills the storage of the item that the shop item gives; nothing when less than
        /// minimum (a share of the storage) is missing.
        /// </summary>
        public ItemModifier CalculateRefill(ShopCostGain shopCostGain, float minimum)
        {
            var item = shopCostGain.GainItemModifier.Item;
            var refill = PayUtil.CalculateRefill(new ItemModifier { Item = item });
            if (refill.Current < item.Amount.Max * minimum)
            {
                refill.Current = 0;
            }
            return refill;
        }

        public float GetResourceWeight(Resource resource)
        {
            return PayUtil.ResourceFactor(resource.Id);
        }

        /// <summary>
        /// The gems to end a rehab's remaining time now.
        /// </summary>
        public ItemModifier CalculateHealCost(Rehab rehab)
        {
            return RushCost(rehab, 1f);
        }

        public ItemModifier CalculateHalfCost(Rehab rehab)
        {
            return RushCost(rehab, 0.5f);
        }

        private ItemModifier RushCost(Location location, float scale)
        {
            var minutes = 0.0;
            if (location.Assignment != null)
            {
                minutes = System.Math.Max(0, (location.Assignment.End - Hourglass.ProjectedNow).TotalMinutes);
            }
            return new ItemModifier { Item = Collection.GetObject<Resource>(ResourceId.GEM), Current = -PayUtil.RushCost((float)minutes, scale) };
        }

        /// <summary>
        /// A gift of gems between min and max, the higher amounts rarer as exp grows.
        /// </summary>
        public ItemModifier GenerateGems(int min, int max, int exp)
        {
            var amount = min + Mathf.FloorToInt((max - min + 1) * Mathf.Pow(Random.value, Mathf.Max(exp, 1)));
            return new ItemModifier { Item = Collection.GetObject<Resource>(ResourceId.GEM), Current = Mathf.Min(amount, max) };
        }

        /// <summary>
        /// The smallest gem pack that holds gems, else the biggest.
        /// </summary>
        public ShopCostGain GetClosestGemIAP(float gems)
        {
            ShopCostGain closest = null;
            ShopCostGain biggest = null;
            foreach (var costGain in costGains.Values)
            {
                if (costGain.ShopItem.Type != ShopItemType.Gem || string.IsNullOrEmpty(costGain.sku))
                {
                    continue;
                }
                if (biggest == null || costGain.gainValue > biggest.gainValue)
                {
                    biggest = costGain;
                }
                if (costGain.gainValue >= gems && (closest == null || costGain.gainValue < closest.gainValue))
                {
                    closest = costGain;
                }
            }
            var found = closest ?? biggest;
            return found == null ? null : Get(found.ShopItem);
        }
        #endregion

        #region Pay
        public bool CanPay(ItemModifier modifier)
        {
            return modifier == null || PayUtil.CanPay(modifier);
        }

        public bool CanPay(Queue<ItemModifier> queue)
        {
            return PayUtil.CanPay(queue);
        }

        public bool CanPay(CostGain costGain)
        {
            if (costGain == null)
            {
                return true;
            }

            costGain.canPay = true;
            foreach (var modifier in costGain.Modifiers)
            {
                costGain.canPay &= CanPay(modifier as ItemModifier);
            }
            costGain.canBuy = CanBuy(costGain);
            return costGain.canPay;
        }

        /// <summary>
        /// Whether what a cost lacks can be bought: resources and parts with gems, gems for money.
        /// </summary>
        public bool CanBuy(ItemModifier modifier)
        {
            if (modifier == null || modifier.Item == null)
            {
                return false;
            }
            if (modifier.Item.Id == ResourceId.GEM)
            {
                return GetClosestGemIAP(0) != null;
            }
            return PayUtil.RequiresToBuy(modifier) != null;
        }

        public bool CanBuy(CostGain costGain)
        {
            if (costGain == null)
            {
                return false;
            }
            foreach (var modifier in costGain.Modifiers)
            {
                var itemModifier = modifier as ItemModifier;
                if (itemModifier != null && !CanPay(itemModifier) && !CanBuy(itemModifier))
                {
                    return false;
                }
            }
            return true;
        }

        public Queue<ItemModifier> PurchaseQueue(ItemModifier input)
        {
            return PayUtil.PurchaseQueue(input);
        }

        public Queue<ItemModifier> PurchaseQueue(List<ItemModifier> input)
        {
            return PayUtil.PurchaseQueue(input);
        }

        public bool TryToPay(ItemModifier modifier, string reason = null, string context = null)
        {
            if (!CanPay(modifier))
            {
                return false;
            }
            modifier.Item.Change(modifier.Add(), ResourceChangeType.Cost, reason, context);
            Game.ResourcesView.Refresh(modifier.Item as Resource);
            return true;
        }

        /// <summary>
        /// Pays the price and gives the gain; an sku goes to billing instead and is given once paid.
        /// </summary>
        public bool TryToPay(CostGain costGain, string reason = null, string context = null)
        {
            if (costGain == null)
            {
                return true;
            }
            if (!string.IsNullOrEmpty(costGain.sku))
            {
                BillingManager.instance.Purchase(costGain.sku);
                return false;
            }
            if (!CanPay(costGain))
            {
                return false;
            }

            foreach (var modifier in costGain.Modifiers)
            {
                var itemModifier = modifier as ItemModifier;
                if (itemModifier != null)
                {
                    TryToPay(itemModifier, reason, context);
                }
            }
            costGain.ApplyGain();
            Game.ResourcesView.Refresh();
            onCostGain.Invoke(costGain);
            return true;
        }

        /// <summary>
        /// Buys what a purchase queue (PurchaseQueue) lacks: its head, the total price, must be
        /// payable; each further entry's shortfall is bought at its price. The costs themselves
        /// stay to be paid by the action that needed them.
        /// </summary>
        public bool TryToPay(Queue<ItemModifier> queue, string reason = null, string context = null)
        {
            if (queue == null || queue.Count < 2)
            {
                return true;
            }
            if (!CanPay(queue.Dequeue()))
            {
                return false;
            }
            while (queue.Count > 0)
            {
                var missing = queue.Dequeue().Missing();
                if (missing.Current >= 0)
                {
                    continue;
                }
                var price = PayUtil.RequiresToBuy(missing);
                if (price == null || !TryToPay(price, reason, context))
                {
                    return false;
                }
                missing.Item.Change(missing.Add().Inverse, ResourceChangeType.Buy, reason, context);
            }
            return true;
        }
        #endregion

        #region Money
        public void Purchase(ValuePackData valuePackData, string sku)
        {
            BillingManager.instance.Purchase(sku);
        }

        /// <summary>
        /// A paid sku: a value pack's, else the shop items that sell it.
        /// </summary>
        public void OnPurchase(bool success, BillingProduct product)
        {
            if (!success || product == null)
            {
                return;
            }

            var valuePack = ValuePackManager.instance == null ? null : ValuePackManager.instance.GetValuePackBySku(product.sku);
            if (valuePack != null)
            {
                ValuePackManager.instance.OnPurchase(true, valuePack, product.sku);
                return;
            }
            PayWithShopItems(product.sku);
        }

        /// <summary>
        /// Gives the gain of every shop item sold for sku, which has been paid.
        /// </summary>
        public void PayWithShopItems(string sku)
        {
            foreach (var shopItem in shopItems)
            {
                if (costGains[shopItem].sku != sku)
                {
                    continue;
                }
                var costGain = Get(shopItem);
                costGain.ApplyGain();
                Game.ResourcesView.Refresh();
                AnalyticsManager.EconomyTransaction("Buy Gems", string.Format("{0} {1}", costGain.gainValue, costGain.gainId), (int)costGain.gainValue, sku);
                onCostGain.Invoke(costGain);
            }
        }
        #endregion
    }
}
