/*
 * Test helpers that unlock resources and set their amounts directly. One resource by id, or every
 * resource in the "resource" group, is set to zero or to its max capped at 100000. The resources
 * view is then refreshed.
 */
using UnityEngine;
using DriftwoodIsland.Data;
using static DriftwoodIsland.Game;
using DriftwoodIsland.Logic;


public class ResourceTester : MonoBehaviour
{
	public void Fill(string resourceId)
	{
		var res = Collection.GetObject<Resource>(resourceId);
		// An unknown id skips the change, but the view is still refreshed.
		if(res != null)
		{
			res.Unlock();
			// A Max of 250 gives 250, while a Max of 200000 gives 100000.
			res.Amount.RawCurrent = Mathf.Min(res.Amount.Max, 100000);
		}

		ResourcesView.Refresh();
	}

	public void EmptyAll()
	{
		var resources = Collection.GetGroup<Resource>("resource", true);
		foreach(var res in resources)
		{
			res.Unlock();
			res.Amount.RawCurrent = 0f;
		}

		ResourcesView.Refresh();
	}

	public void FillAll()
	{
		var resources = Collection.GetGroup<Resource>("resource", true);
		foreach(var res in resources)
		{
			res.Unlock();
			res.Amount.RawCurrent = Mathf.Min(res.Amount.Max, 100000);
		}

		ResourcesView.Refresh();
	}
}
