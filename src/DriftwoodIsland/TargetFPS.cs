/*
 * Two named frame-rate levels, LOW (value 0) and HIGH (value 1).
 */
namespace DriftwoodIsland
{
    public enum TargetFPS
    {
        LOW,
        HIGH
    }
}
