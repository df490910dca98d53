namespace DriftwoodIsland
{
	/// <summary> Which minigame a story's garden plays (garden/levels/@type). </summary>
	public enum GardenType
	{
		Garden,
		Winter
	}
}
