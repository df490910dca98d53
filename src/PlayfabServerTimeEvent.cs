/*
 * A serializable Unity event that hands its listeners a DateTime value.
 */
using System;
using UnityEngine.Events;

[Serializable]
public class PlayfabServerTimeEvent : UnityEvent<DateTime>
{
}
