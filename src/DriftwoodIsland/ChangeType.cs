/*
 * Tells whether a change is something gained or something paid.
 */
namespace DriftwoodIsland
{
    public enum ChangeType
    {
        Gain,
        Cost
    }
}
