/*
 * Serializable record of a fight part's tier, winners, and pirate and pet ids.
 */
using System;

using DriftwoodIsland;
using DriftwoodIsland.Data;

using UnityEngine;

[Serializable]
public class FightPartData
{
	public int tier;
	public bool pirateWin;
	public bool petWin;
	public string pirateId;
	public string petId;
}
