using System.Collections.Generic;
using DriftwoodIsland.Data;

namespace DriftwoodIsland
{
	/// <summary> What one logbook entry shows. </summary>
	public class LogbookData
	{
		public Base owner;
		public StoryPageType type;
		public List<StoryChoice> choices;
		public string text;
		public string imageId;
		public string personId;
		public Location location;
	}
}
