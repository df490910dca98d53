using UnityEngine;
using UnityEngine.Events;

// The part of a social connection that others see: the event that buttons listen to for changes
// of the connection's state. BaseConnection hides it from the connections themselves (see there).
public class ConnectionBehaviour : MonoBehaviour
{
    public UnityEvent OnUpdate = new UnityEvent();
}
