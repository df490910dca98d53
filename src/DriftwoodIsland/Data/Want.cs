namespace DriftwoodIsland.Data
{
    public partial class Want
    {
        /// <summary>
        /// A want that has fired as often as its amount allows.
        /// </summary>
        public bool CanRemove()
        {
            return Amount == null || Amount.IsEmpty;
        }
    }
}
