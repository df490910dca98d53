/*
 * Unlocks the marble part item if it is still locked, then raises its current amount by 1000 as a
 * dev tool gain and refreshes the build view.
 */
using UnityEngine;
using DriftwoodIsland.Data;
using static DriftwoodIsland.Game;
using DriftwoodIsland.Logic;


public class GetMarbleDev : MonoBehaviour
{
	string part = "part_damsel_marble";

	public void GainMarble()
	{
		var item = Collection.GetObject<Item>(part);
		if(item.IsLocked())
		{
			item.Unlock();
		}

		item.Change(new Change{ current = item.Amount.Current + 1000 }, ResourceChangeType.Gain, "Dev Tool Gain");

		BuildView.Refresh();
	}
}
