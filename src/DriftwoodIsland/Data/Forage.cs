namespace DriftwoodIsland.Data
{
    /// <summary>
    /// A forage whose item is a tool, a hat or a buff hands one out to each person sent.
    /// </summary>
    public partial class Forage
    {
        public bool HasConsumables()
        {
            return ItemAmount != null && (ItemAmount.Item is Tool || ItemAmount.Item is Hat || ItemAmount.Item is Buff);
        }

        public int NumOfConsumables()
        {
            return HasConsumables() ? (int)ItemAmount.Current : 0;
        }
    }
}
