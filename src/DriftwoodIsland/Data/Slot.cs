namespace DriftwoodIsland.Data
{
    public partial class Slot
    {
        public bool CanOwn(IBindable owner)
        {
            return Owner == null || Owner == owner;
        }

        /// <summary>
        /// Binds the owner here, and this slot to the owner.
        /// </summary>
        public void SetOwner(IBindable owner)
        {
            Owner = owner;
            if (owner != null)
            {
                owner.SlotId = SlotId;
            }
        }
    }
}
