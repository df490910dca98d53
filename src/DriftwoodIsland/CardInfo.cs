using System;
using DriftwoodIsland.Data;

namespace DriftwoodIsland
{
	/// <summary> A reward card: a bird of that rarity, or that much essence. </summary>
	[Serializable]
	public class CardInfo
	{
		public CardType cardType;
		public RarityType rarity;
		public int amount;
	}
}
