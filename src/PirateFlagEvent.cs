/*
 * UnityEvent that hands a PirateFlagData to its listeners.
 */
using UnityEngine;
using DriftwoodIsland;
using DriftwoodIsland.Data;

public class PirateFlagEvent : UnityEngine.Events.UnityEvent<PirateFlagData>
	{
	}
