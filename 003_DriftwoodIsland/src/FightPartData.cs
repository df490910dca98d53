using System;

using DriftwoodIsland;
using DriftwoodIsland.Data;
using DriftwoodIsland.Extras;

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
