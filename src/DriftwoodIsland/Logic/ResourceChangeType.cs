namespace DriftwoodIsland.Logic
{
    /// <summary>
    /// Why an item's amount changes: bought, gained, paid or lost.
    /// </summary>
    public enum ResourceChangeType
    {
        Buy,
        Gain,
        Cost,
        Lose
    }
}
