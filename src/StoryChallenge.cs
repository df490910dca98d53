/*
 * Story challenge that keeps a current story key and a path of story keys. Handle replaces the
 * key, and IsNewStory checks whether the key is missing from storyPath.
 */
using System;
using System.Collections.Generic;

using DriftwoodIsland.Data;
using DriftwoodIsland;
using UnityEngine;

[Serializable]
public class StoryChallenge : IChallenge
{
	public List<string> storyPath = new List<string> ();
	public string currentStory = "captain_1_3";


	public void Handle (string value)
	{
		currentStory = value;
	}

	public bool IsNewStory { get { return !storyPath.Contains (currentStory); } }

	public void TriggerStory (Location location, List<Person> people)
	{
		// The story id is the key prefixed with story_pirate_, so "captain_1_3" creates
		// "story_pirate_captain_1_3" at the location.
		StoryManager.CreateStory (string.Format ("story_pirate_{0}", currentStory), location);
	}
	/// <summary>
	/// This challenge never reports itself complete.
	/// </summary>
	public bool IsComplete { get { return false; } }
}
