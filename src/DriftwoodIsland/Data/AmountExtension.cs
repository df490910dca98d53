namespace DriftwoodIsland.Data
{
    /// <summary>
    /// Amount.IsEmpty is called both as a property and as a method; the method lives here.
    /// </summary>
    public static class AmountExtension
    {
        public static bool IsEmpty(this Amount amount)
        {
            return amount.IsEmpty;
        }
    }
}
