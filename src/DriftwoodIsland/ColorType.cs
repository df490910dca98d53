/*
 * Named color kinds, with None as the default value.
 */
namespace DriftwoodIsland
{
	public enum ColorType
	{
		None,
		White,
		Black,
		Green,
		Purple,
		Red,
		Yellow
	}
}
