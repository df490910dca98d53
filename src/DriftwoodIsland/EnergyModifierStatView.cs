/*
 * Feeds an energy modifier into the signed change display. Setting the modifier refreshes, and
 * Refresh uses Current if it is nonzero, else Max, else zero, before the base refresh.
 */
using DriftwoodIsland.Data;
using UnityEngine;
using UnityEngine.UI;

namespace DriftwoodIsland
{
	public class EnergyModifierStatView : ChangableStatView
	{
		protected EnergyModifier energyModifier = null;

		public EnergyModifier EnergyModifier
		{
			set
			{
				energyModifier = value;
				Refresh();
			}
		}

		public override void Refresh()
		{
			if (energyModifier.Current != 0f)
			{
				change = energyModifier.Current;
			}
			else if (energyModifier.Max != 0f)
			{
				change = energyModifier.Max;
			}
			else
			{
				change = 0f;
			}

			base.Refresh();
		}
	}
}
