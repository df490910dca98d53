namespace DriftwoodIsland
{
	/// <summary> What a reward card of the garden gives. </summary>
	public enum CardType
	{
		Bird,
		Essence
	}
}
