using System;

namespace DriftwoodIsland
{
	/// <summary> How a choice shows: its title, the title with its icons and prices, and the kind of button. </summary>
	[Serializable]
	public struct ChoiceLook
	{
		public string Text;
		public string RefinedText;
		public ChoiceType Type;
	}
}
