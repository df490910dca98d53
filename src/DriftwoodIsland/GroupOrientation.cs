/*
 * The four sides a group can be placed at or face toward.
 */
namespace DriftwoodIsland
{
    public enum GroupOrientation
    {
        Top,
        Bottom,
        Left,
        Right
    }
}
