/*
 * A serializable Unity event that hands its listeners a GameDataInfo save game.
 */
using System;
using UnityEngine.Events;

[Serializable]
public class PlayfabGameDataInfoEvent : UnityEvent<GameDataInfo>
{
}
