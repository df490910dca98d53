using UnityEngine;

using DriftwoodIsland;

namespace DriftwoodIsland
{
	/// <summary>
	/// This class is used to reference constant resource Ids across the c# scripts,
	/// and avoid using magic strings.
	/// </summary>
	public sealed class ResourceId
	{
		public const string GEM = "resource_gem";
		public const string FOOD = "resource_food";
		public const string WOOD = "resource_wood";
		public const string STONE = "resource_stone";
		public const string ROPE = "resource_rope";
		public const string METAL = "resource_metal";
		public const string COAL = "resource_coal";
        public const string ESSENCE = "resource_essence";
    }
}
