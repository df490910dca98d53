/*
 * The kinds of badge a Tag can carry, set through TagManager.AddTag.
 */
namespace DriftwoodIsland
{
    public enum TagType
    {
        Normal,
        Hunt,
        Pirates
    }
}
