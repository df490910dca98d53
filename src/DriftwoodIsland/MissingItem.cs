/*
 * Displays one missing price: the item's icon at native size and the amount as a whole number.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DriftwoodIsland.Data;

namespace DriftwoodIsland
{
	public class MissingItem : BasicView
	{
		public Image image;
		public TextMeshProUGUI text;
		
		/// <summary>
		/// new hides the base class's itemModifier; Init clears both modifiers so a pooled view
		/// reused by MissingView starts empty.
		/// </summary>
		public new ItemModifier itemModifier;
		public ItemModifier priceModifier;
		public MissingItem() : base() {}

		public override void Init()
		{
			base.Init();
			itemModifier = null;
			priceModifier = null;
		}

		public override void Refresh()
		{
			base.Refresh();
			if (priceModifier != null)
			{
				image.overrideSprite = DriftwoodIsland.Data.Collection.GetIcon<Item>(priceModifier.Item, DriftwoodIsland.Data.Collection.IconType.Id);
				DisplayUtil.SetNativeSizeFromSprite(image, image.overrideSprite); 
				// Takes the absolute value and then truncates, so -12.7 shows as 12.
				text.text = ((int)Mathf.Abs(priceModifier.Current)).ToString();
			}		
		}

		public override void Clear()
		{
			base.Clear();
		}
		
	}
}
