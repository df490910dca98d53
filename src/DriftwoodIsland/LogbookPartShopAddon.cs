using System.Text;
using TMPro;
using UnityEngine;
using DriftwoodIsland.Data;

namespace DriftwoodIsland
{
	/// <summary> Shows beside a search story's choices how many of each part the explore still holds. </summary>
	public class LogbookPartShopAddon : LogbookAddon<Explore>
	{
		[SerializeField] private TextMeshProUGUI text;

		protected override void Refresh()
		{
			StringBuilder builder = new StringBuilder();
			if (Data != null && Data.Search != null && Data.Search.Parts != null)
			{
				foreach (ItemAmount part in Data.Search.Parts)
				{
					if (part.Item == null) continue;
					builder.AppendLine(string.Format("{0} {1}/{2}", BasicView.Title(part.Item.DescriptionInfo), part.Current, part.Max));
				}
			}
			text.text = builder.ToString();
		}
	}
}
