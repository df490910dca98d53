/*
 * Tracks which captain story a location should show next. It advances that story from the
 * "pirates" meta of end choices made in stories at that location and reports each advance through
 * onComplete. TriggerStory and TriggerFailStory create stories by id with a "story_pirate_"
 * prefix.
 */
using System;
using System.Collections.Generic;

using DriftwoodIsland;
using DriftwoodIsland.Data;

using UnityEngine;

[Serializable]
public class CaptainPartData
{
	public string previousStory;
	public string currentStory;
}
public class CaptainChallenge
{
	public const string CAPTAIN_FAIL_STORY = "captain_failed_return";
	public const string INTRO_CAPTAIN_STORY = "captain_1_3";

	CaptainPartData _data;
	private Location origin;

	private ChallengeType challengeType = ChallengeType.CAPTAIN;
	public PirateEvent onComplete = new PirateEvent();

	public CaptainChallenge(Location origin)
	{
		this.origin = origin;
		StoryManager.onChoice.AddListener(OnStoryChoice);
	}

	/// <summary>
	/// force is not read; every call resets progress to the intro story through Load.
	/// </summary>
	public void Create(bool force = false)
	{
		var data = new CaptainPartData();
		data.currentStory = INTRO_CAPTAIN_STORY;
		Load(data);
	}

	/// <summary>
	/// Null data or an empty currentStory falls back to Create, so _data ends up holding a story
	/// id.
	/// </summary>
	public void Load(CaptainPartData data)
	{
		if(data == null || string.IsNullOrEmpty(data.currentStory))
		{
			Create(true);
			return;
		}
		_data = data;
	}

	public CaptainPartData Save()
	{
		if(_data == null)
		{
			Create(true);
		}
		return _data;
	}

	/// <summary>
	/// content may be the Location itself or a dictionary whose "origin" Story carries it.
	/// Exceptions in the meta handling, such as a missing "value" entry, are swallowed without
	/// logging.
	/// </summary>
	private void OnStoryChoice(StoryChoice choice)
	{
		if(!choice.HasFlag(ChoiceType.End))
		{
			return;
		}

		Location content = null;

		if(choice.content == null)
		{
			return;
		}

		content = choice.content as Location;
		if(content == null)
		{
			var contentDict = choice.content as Dictionary<string, object>;
			object valueObject;
			contentDict.TryGetValue("origin", out valueObject);
			Story storyCheck = valueObject as Story;
			content = storyCheck.Location;
		}

		if(content != origin)
		{
			return;
		}

		try
		{
			var meta = choice.GetMeta("pirates");
			if(meta != null)
			{
				var metaValues = meta as Dictionary<string, object>;
				Handle(metaValues["value"] as string);
			}
		}
		catch
		{
		}
	}

	public void Handle(string value)
	{
		// The replaced step stays in previousStory until TriggerFailStory clears it.
		_data.previousStory = _data.currentStory;
		_data.currentStory = value;
		onComplete.Invoke(challengeType, true);
	}

	public void TriggerFailStory(Location location, List<Person> people)
	{
		StoryManager.CreateStory(string.Format("story_pirate_{0}", CAPTAIN_FAIL_STORY), location, null, 0, true);
		_data.previousStory = null;
	}

	public void TriggerStory(Location location, List<Person> people)
	{
		StoryManager.CreateStory(string.Format("story_pirate_{0}", _data.currentStory), location, null, 0, true);
	}

	public void Destroy()
	{
		StoryManager.onChoice.RemoveListener(OnStoryChoice);
	}
}
