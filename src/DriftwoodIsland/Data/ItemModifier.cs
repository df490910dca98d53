namespace DriftwoodIsland.Data
{
    public partial class ItemModifier
    {
        /// <summary>
        /// What the item lacks to bear this modifier: a negative Current, or 0 when it can.
        /// </summary>
        public ItemModifier Missing()
        {
            ItemModifier missing = new ItemModifier();
            missing.Item = Item;

            float left = Item.Amount.Unlimited ? 0 : Item.Amount.Current + Current;
            missing.Current = left < 0 ? left : 0;

            return missing;
        }
    }
}
