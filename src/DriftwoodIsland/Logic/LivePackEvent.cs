/*
 * A parameterless UnityEvent type that LivePackButton raises through its onClick field.
 */
using UnityEngine.Events;

namespace DriftwoodIsland.Logic
{
    public class LivePackEvent : UnityEvent
    {
        
    }
}
