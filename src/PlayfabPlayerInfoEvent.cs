/*
 * A serializable Unity event that hands its listeners the GameStateInfo bookkeeping.
 */
using System;
using UnityEngine.Events;

[Serializable]
public class PlayfabPlayerInfoEvent : UnityEvent<GameStateInfo>
{
}
