/*
 * Feeds a health modifier into the signed change display. Setting the modifier refreshes, and
 * Refresh takes Current when it is nonzero, otherwise Max when it is nonzero.
 */
using DriftwoodIsland.Data;
using UnityEngine;
using UnityEngine.UI;

namespace DriftwoodIsland
{
	public class HealthModifierStatView : ChangableStatView
	{
		protected HealthModifier healthModifier = null;

		public HealthModifier HealthModifier
		{
			set
			{
				healthModifier = value;
				Refresh();
			}
		}

		public override void Refresh()
		{
			if (healthModifier.Current != 0f)
			{
				change = healthModifier.Current;
			}
			else if (healthModifier.Max != 0f)
			{
				change = healthModifier.Max;
			}

			base.Refresh();
		}
	}
}
