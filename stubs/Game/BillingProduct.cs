// Stand-in for the billing service's product: its sku and the store's product, which is null
// because the stand-in store has no prices.
using UnityEngine.Purchasing;

public class BillingProduct
{
    public string sku;
    public Product product;
}
