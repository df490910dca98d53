/*
 * UnityEvent whose listeners receive the ValuePackData the event concerns.
 */
using UnityEngine.Events;

namespace DriftwoodIsland.Logic
{
    public class ValuePackEvent : UnityEvent<ValuePackData>
    {
        public ValuePackEvent()
        {
        }
    }
}
