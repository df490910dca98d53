// Stand-in for the game's billing service (the app store behind BillingManager): the store knows
// every sku the game asks for but gives it no price, and every purchase answers unpaid on the
// frame loop through OnPurchase.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class BillingManager
{
    public static readonly BillingManager instance = new BillingManager();

    public readonly UnityEvent<bool, BillingProduct> OnPurchase = new UnityEvent<bool, BillingProduct>();

    private readonly Dictionary<string, BillingProduct> products = new Dictionary<string, BillingProduct>();

    public bool IsInitialized
    {
        get { return true; }
    }

    public BillingProduct GetProductWithSku(string sku)
    {
        if (string.IsNullOrEmpty(sku)) return null;
        BillingProduct product;
        if (!products.TryGetValue(sku, out product))
        {
            product = new BillingProduct { sku = sku };
            products.Add(sku, product);
        }
        return product;
    }

    public void Purchase(string sku)
    {
        BillingProduct product = GetProductWithSku(sku);
        EngineLoop.Post(() =>
        {
            Debug.Log("[Billing] purchase of " + sku + " not paid");
            OnPurchase.Invoke(false, product);
        });
    }
}
