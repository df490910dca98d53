namespace DriftwoodIsland.Logic
{
    /// <summary>
    /// Where a value pack was bought, for the buy animation that follows the purchase.
    /// </summary>
    public enum ValuePackUseType
    {
        BUY_FROM_SHOP_ITEM,
        BUY_FROM_VIEW
    }
}
