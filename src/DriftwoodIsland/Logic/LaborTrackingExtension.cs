using System;
using System.Collections.Generic;
using DriftwoodIsland.Data;
using UnityEngine;
namespace DriftwoodIsland.Logic
{
	public static class LaborTrackingExtension
	{
		public static List<ItemAmount> Gains(this LaborTracking laborTracking)
		{
			laborTracking.Gains = new List<ItemAmount>();

			// loop through labors to see how much labors gain since last closing
			List<Labor> laborList = DriftwoodIsland.Data.Collection.GetGroup<Labor>("labor");
			
			DateTime start = laborTracking.Start;
			DateTime end = Hourglass.ProjectedNow;

			// in seconds
			float totalTime = (float)(end - start).TotalSeconds;

			// look through all labors and calculate gains
			for(int i = 0; i < laborList.Count; i++)
			{
				Labor labor = laborList[i];

				// update the current worker count
				labor.Calculate();

				// how much is the resource type per second
				// multiply by total time to get gain amount
				float gain = labor.ItemModifier.Current * (totalTime / 3600);

				// check if tracking contains the resource already
				// cycle labor till it matches the resource type
				ItemAmount exist = null;
				for(int k = 0; k < laborTracking.Gains.Count; k++)
				{
					if(laborTracking.Gains[k].Item == labor.ItemModifier.Item)
					{
						exist = laborTracking.Gains[k];
						break;
					}
				}

				// if it is missing then add it
				if(exist == null)
				{
					exist = new ItemAmount();
					exist.Item = labor.ItemModifier.Item;
					
					exist.Unlimited = false;

					laborTracking.Gains.Add( exist );
				}

				// add gain amount
				Change valueChange = new Change();
				valueChange.max = gain;
				valueChange.current = gain;

				exist.Change(valueChange);
			}

			// remove items that are less than 1 such as 0.32343 wood
			// this prevent resource from showing up in resource popup and awards and locking issues
			for(int i = laborTracking.Gains.Count - 1; i >= 0; i--)
			{
				// remove if current is less than one
				if(Mathf.Floor(laborTracking.Gains[i].Current) < 1)
				{
					laborTracking.Gains.RemoveAt(i);
				}
			}

			return laborTracking.Gains;
		}
	}
}
