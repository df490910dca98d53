/*
 * Names the states a dialog can be in: closed, open or closing.
 */
namespace DriftwoodIsland
{
	public enum DialogState
	{
		CLOSED,
		OPEN,
		CLOSING
	}
}
