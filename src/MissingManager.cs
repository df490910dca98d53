/*
 * Works out what a cost lacks and how to get it with gems or money. Each Buy overload fills a
 * MissingInfo's cost list, most with only the amounts that can't be paid now, and Calculate checks
 * each can be bought, totals them per item into prices and asks ShopManager.PurchaseQueue for the
 * gem price, whose head becomes sum. Purchase then runs the callback when nothing is lacking, buys
 * what is lacking with gems (asking confirmation above a threshold), or, when gems lack, starts a
 * gem purchase through billing and tries again once it reports success. _currentInfo carries the
 * info across the confirmation and billing callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DriftwoodIsland;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using KongregateAPI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class MissingEvent : UnityEngine.Events.UnityEvent<MissingInfo>
{

}

public class MissingManager : MonoBehaviour
{
    public static MissingManager instance;

    public MissingEvent OnChange = new MissingEvent();

    private MissingInfo _currentInfo;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// A null modifier or item gives canBuy false with no lists; the missing view is shown only
    /// when the cost can be bought.
    /// </summary>
    public MissingInfo Buy(ItemModifier modifier)
    {
        var info = new MissingInfo();

        if (modifier == null || modifier.Item == null)
        {
            info.canBuy = false;
            info.buyGems = false;
            return info;
        }

        info.cost = new List<ItemModifier>();
        info.prices = new List<ItemModifier>();

        info.cost.Add(modifier);

        info = Calculate(info);

        if (info.canBuy)
        {
            MissingView.instance.Show(info);
        }

        return info;
    }

    public MissingInfo Buy(CostGain costGain)
    {
        var info = new MissingInfo();

        info.cost = new List<ItemModifier>();
        info.prices = new List<ItemModifier>();

        // Only the modifiers that can't be paid now are counted as lacking.
        foreach (var item in costGain.Modifiers)
        {
            var itemModifier = item as ItemModifier;

            if (itemModifier != null && !ShopManager.instance.CanPay(itemModifier))
            {
                info.cost.Add(itemModifier);
            }
        }

        info = Calculate(info);

        return info;
    }

    public MissingInfo Buy(ShopCostGain shopCostGain)
    {
        var info = new MissingInfo();

        info.cost = new List<ItemModifier>();
        info.prices = new List<ItemModifier>();

        // The whole cost of the shop item is priced, whether or not it can be paid.
        info.cost.Add(shopCostGain.CostItemModifier);

        info = Calculate(info);

        return info;
    }

    public MissingInfo Buy(ShopItem shopItem)
    {
        var shopCostGain = ShopManager.instance.GetCostGainForObject(shopItem);

        if (shopCostGain != null)
        {
            return Buy(shopCostGain);
        }

        // No shop item sells it: the info says it can't be bought and has no cost or price lists.
        return new MissingInfo { canBuy = false };
    }

    public MissingInfo Buy(Explore explore)
    {
        var info = new MissingInfo();

        info.cost = new List<ItemModifier>();
        info.prices = new List<ItemModifier>();

        foreach (var itemAmount in explore.Cost)
        {
            ItemModifier price = itemAmount.GetCostModifier();
            if (!itemAmount.CanPay())
            {
                info.cost.Add(price);
            }
        }

        info = Calculate(info);

        return info;
    }

    /// <summary>
    /// Prices every cost and part of the build, paid or not, so the result is the gem cost of the
    /// whole build; the id tells it apart.
    /// </summary>
    public MissingInfo CostInGems(Build build)
    {
        var info = new MissingInfo();

        info.cost = new List<ItemModifier>();
        info.prices = new List<ItemModifier>();

        // Costs
        foreach (var itemAmount in build.Cost)
        {
            ItemModifier price = itemAmount.GetCostModifier();
            info.cost.Add(price);
        }

        // Parts
        if (build.NumberOfParts() > 0)
        {
            foreach (var itemAmount in build.Parts)
            {
                ItemModifier price = itemAmount.GetCostModifier();
                info.cost.Add(price);
            }
        }

        info.id = build.Id;

        info = Calculate(info);
        return info;
    }

    public MissingInfo Buy(Build build)
    {
        var info = new MissingInfo();

        info.cost = new List<ItemModifier>();
        info.prices = new List<ItemModifier>();

        // Costs
        foreach (var itemAmount in build.Cost)
        {
            ItemModifier price = itemAmount.GetCostModifier();
            // An amount is lacking only when it can't be paid now and hasn't been paid already.
            if (!itemAmount.CanPay() && !itemAmount.IsPayed())
            {
                info.cost.Add(price);
            }
        }

        // Parts
        if (build.NumberOfParts() > 0)
        {
            foreach (var itemAmount in build.Parts)
            {
                ItemModifier price = itemAmount.GetCostModifier();
                if (!itemAmount.CanPay() && !itemAmount.IsPayed())
                {
                    info.cost.Add(price);
                }
            }
        }

        info = Calculate(info);

        return info;
    }

    /// <summary>
    /// A cost larger than the item's maximum storage can never be held, and an item no shop item
    /// sells can't be bought; either stops the loop with canBuy false. Otherwise costs are copied,
    /// so info.cost is left unchanged, and costs of the same item are added into one copy, so wood
    /// -30 and wood -20 become one entry of -50.
    /// </summary>
    public MissingInfo Calculate(MissingInfo info)
    { 
        info.canBuy = true;
        info.prices.Clear();

        Dictionary<string, ItemModifier> totalCost = new Dictionary<string, ItemModifier>();

        for (int i = 0; i < info.cost.Count; i++)
        {
            ItemModifier miscCost = info.cost[i];
            if (miscCost.Item.Amount.Max < Mathf.Abs(miscCost.Current))
            {
                info.canBuy = false;
                break;
            }
            else
            {
                ShopCostGain gainMiscCost = ShopManager.instance.GetCostGainForObject(miscCost.Item);

                if (gainMiscCost == null)
                {
                    // Something is wrong!
                    info.canBuy = false;
                    break;
                }


                ItemModifier copyMiscCostModifier = new ItemModifier();
                copyMiscCostModifier.Item = miscCost.Item;
                copyMiscCostModifier.Current = miscCost.Current;

                if (!totalCost.ContainsKey(copyMiscCostModifier.Item.Id))
                {
                    totalCost.Add(copyMiscCostModifier.Item.Id, copyMiscCostModifier);
                }
                else
                {
                    totalCost[copyMiscCostModifier.Item.Id].Change(copyMiscCostModifier.Add());
                }
            }
        }

        info.prices.Clear();

        foreach (var item in totalCost)
        {
            // Each total's Missing() goes to prices: what of that item the current stock does not
            // cover.
            info.prices.Add(item.Value.Missing());
        }

        totalCost.Clear();

        var purchaseQueue = ShopManager.instance.PurchaseQueue(info.cost);

        if (purchaseQueue.Count > 0)
        {
            // The queue's head is the total price of what is lacking, kept as sum.
            info.sum = purchaseQueue.Peek();
        }

        // buyGems tells whether the gems on hand can pay sum; an empty queue means nothing to buy.
        if (purchaseQueue.Count > 0 && ShopManager.instance.CanPay(info.sum))
        {
            info.buyGems = false;
        }
        else if (purchaseQueue.Count > 0 && !ShopManager.instance.CanPay(info.sum))
        {
            info.buyGems = true;
        }
        else
        {
            // Don't buy.
            info.canBuy = false;
        }

        return info;
    }

    public void LogMissingInfo(MissingInfo info)
    {
    }

    public void Purchase(MissingInfo info, bool allowedGemSpending)
    {
        // Recalculated first, as stock may have changed since the info was built.
        info = Calculate(info);

        // Free to Purchase
        if (!info.buyGems && ShopManager.instance.PurchaseQueue(info.cost).Count == 0)
        {
            // Nothing lacking: the callback runs at once and is cleared so it runs only once.
            if (info.callback != null)
            {
                info.callback();
                info.callback = null;
            }

            return;
        }

        _currentInfo = info;

        var iapQueue = ShopManager.instance.PurchaseQueue(_currentInfo.cost);

        if (_currentInfo.buyGems)
        {
            // IAP cycle.
            if (iapQueue.Count > 0)
            {
                var topItem = iapQueue.Peek();
                // The smallest gem pack that covers the gems needed, else the biggest; the
                // listener is removed before it is added so it is registered only once.
                var closestGemIAP = ShopManager.instance.GetClosestGemIAP(Mathf.Abs(topItem.Current));
                BillingManager.instance.OnPurchase.RemoveListener(OnPurchase);
                BillingManager.instance.OnPurchase.AddListener(OnPurchase);
                // A pack with an sku is sent to billing by TryToPay; the missing items are bought
                // once billing reports back.
                ShopManager.instance.TryToPay(closestGemIAP, "Missing Resources", "Purchased IAP");
            }
        }
        else
        {
            // Perform a free in game purchase.
            // We have to still check for allowedGemSpending because we could find ourselves in here if its within the threshhold.
            if (allowedGemSpending)
            {
                // Buys only what is lacking; the costs themselves are left for the callback's
                // action to pay.
                ShopManager.instance.TryToPay(iapQueue, "Missing Resources", "Buy Missing Resources");
                if (_currentInfo.callback != null)
                {
                    _currentInfo.callback();
                    _currentInfo.callback = null;
                }

                _currentInfo.canBuy = false;
                OnChange.Invoke(_currentInfo);
                Game.BuildView.Refresh();
                Game.ExploreView.Refresh();
            }
            else
            {
                // Need to confirm this action.
                int sumCurrent = Mathf.FloorToInt(_currentInfo.sum.Add().current);
                int confirmThreshold = GlobalSettings.GetValue(GlobalSettings.Category.RUSH_CONFIRM_THRESHOLD);
                if (sumCurrent < -confirmThreshold)
                { 
                    MissingView.instance.Hide();
                    ConfirmationView.instance.Show(
                        (bool result) =>
                        {
                            // The player's choice goes back into Purchase; on a refusal the
                            // missing view is shown again.
                            Purchase(_currentInfo, result);
                            if (!result)
                            {
                                MissingView.instance.Show(_currentInfo);
                            }
                        },
                        () =>
                        {
                            // Need to double check the price changes based on the purchases.
                            return Mathf.Abs(Mathf.CeilToInt(_currentInfo.sum.Add().current));
                        });
                }
                else
                {
                    Purchase(_currentInfo, true);
                }
            }
        }
    }

    /// <summary>
    /// The listener is removed on the first report, so each gem purchase is answered once.
    /// </summary>
    void OnPurchase(bool SUCCESS, BillingProduct PRODUCT)
    {
        BillingManager.instance.OnPurchase.RemoveListener(OnPurchase);
        StartCoroutine(CheckPurchase(SUCCESS));
    }

    /// <summary>
    /// Waits two frames, then on success recalculates and retries with allowedGemSpending false, so
    /// a large gem spend still asks for confirmation; a failed purchase leaves _currentInfo as it
    /// was.
    /// </summary>
    IEnumerator CheckPurchase(bool SUCCESS)
    {
        yield return null;
        yield return null;

        if (SUCCESS)
        {
            _currentInfo = Calculate(_currentInfo);
            Purchase(_currentInfo, false);
            OnChange.Invoke(_currentInfo);
        }
    }
}
