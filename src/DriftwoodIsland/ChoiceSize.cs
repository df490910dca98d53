/*
 * The two sizes a choice can take, small or big.
 */
namespace DriftwoodIsland
{
	public enum ChoiceSize
	{
		Small,
		Big
	}
}
