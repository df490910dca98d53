namespace DriftwoodIsland.Data
{
    /// <summary>
    /// As a cost, Max is the price and Current what is paid of it.
    /// </summary>
    public partial class ItemAmount
    {
        public bool IsPayed()
        {
            return Current >= Max;
        }

        public bool CanPay()
        {
            return IsPayed() || Item.Amount.Unlimited || Item.Amount.Current >= Max - Current;
        }

        /// <summary>
        /// What is left to pay, as a modifier of the item.
        /// </summary>
        public ItemModifier GetCostModifier()
        {
            ItemModifier modifier = new ItemModifier();
            modifier.Item = Item;
            modifier.Current = -(Max - Current);
            return modifier;
        }

        public void Pay()
        {
            if (IsPayed())
            {
                return;
            }

            Item.Change(GetCostModifier().Add(), DriftwoodIsland.Logic.ResourceChangeType.Cost);
            RawCurrent = Max;
        }
    }
}
