/*
 * Holds a resource challenge's state: whether it was visited, the resource ids used before and
 * now, and the current challenge story key. FilteredResources returns the six known ids minus
 * those in prevResources.
 */
using System;
using System.Collections.Generic;

public class ResourceChallenge : IChallenge
{
	public bool isVisited = false;
	public List<string> prevResources = new List<string>();
	public List<string> currentResources = new List<string>();
	public List<string> AllResources
	{
		get
		{
			// A new list is built on every read, so callers may change it without affecting later
			// reads.
			return new List<string>() { "resource_food", "resource_wood", "resource_rope", "resource_stone", "resource_metal", "resource_coal" };
		}
	}

	public List<string> FilteredResources
	{
		get
		{
			return AllResources.FindAll(x => !prevResources.Contains(x));
		}
		
	}

	public string currentResource = "story_pirates_food_challange";
	public string returnString = "return";
}
