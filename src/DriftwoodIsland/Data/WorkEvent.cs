using UnityEngine.Events;

namespace DriftwoodIsland.Data
{
    /// <summary>
    /// A step of a job: the location and the people at work there.
    /// </summary>
    public class WorkEvent<T0, T1> : UnityEvent<T0, T1>
    {
    }
}
