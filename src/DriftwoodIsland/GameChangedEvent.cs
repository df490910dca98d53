using UnityEngine.Events;

namespace DriftwoodIsland
{
    /// <summary>
    /// Raised when the game becomes ready (true) or stops being ready (false).
    /// </summary>
    public class GameChangedEvent : UnityEvent<bool>
    {
    }
}
