/*
 * Live event trigger that blacklists its listed locations in every state but Active and refreshes
 * the explore view pin after each update. Its gate is a fully discovered cavern exploration: only
 * then does activation mark the intro seen and ending mark the outro seen. A separate check on the
 * palms exploration backs DisplayCondition. The event is complete once the
 * "explore_spring_of_life" exploration exists and is unsealed, which also ends fog of war.
 */
using System;
using System.Collections.Generic;

using DriftwoodIsland;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using static DriftwoodIsland.Game;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[System.Serializable]
public class ValentinesLiveEvent : LiveEventTrigger {

	[Header("Locations")]
	public List<string> locations;

	[Header("Intro Story")]
	public string introStoryId;
	public string introStoryLocation;

	[Header("End Story")]
	public string failStoryId;
	public string failStoryLocation;

	[Header("Completed")]
	private Explore conditionLocation;

	private Explore displayAfterLocation;
	
	protected override void UpdateState()
	{
		LiveEventState previousState = liveEvent.State;
		
		base.UpdateState();
		
		switch(liveEvent.State)
		{
		case LiveEventState.Preview:
			
			Blacklist(locations ,true);
			break;
		case LiveEventState.Waiting:
			
			Blacklist(locations ,true);
			
			break;
		case LiveEventState.Active:
			
			Blacklist(locations ,false);

			break;
		case LiveEventState.Ended:
			
			Blacklist(locations ,true);

			break;
		}
		//update pin
		DriftwoodIsland.Game.ExploreView.SetLiveEvent(this);
	}
	
	public override void OnEventActive ()
	{
		base.OnEventActive ();
		
		if (!HasConditions()) return;
		
		Location storyLoc = Collection.GetObject<Location>(introStoryLocation);
		if (storyLoc != null && !liveEvent.SeenIntroStory) 
		{
			liveEvent.SeenIntroStory = true;
		}
	}
	
	public override void OnEventEnded ()
	{
		base.OnEventEnded ();
		
		
		if(!HasConditions()) return;
		
		Location storyLoc = Collection.GetObject<Location>(failStoryLocation);
		// A completed event marks the outro seen regardless. Otherwise it needs the intro seen,
		// the fail location resolved and the outro not yet seen. Example: an incomplete event with
		// no intro seen leaves it unchanged.
		if (storyLoc != null && !liveEvent.SeenOutroStory && liveEvent.SeenIntroStory && !IsComplete())
		{
			liveEvent.SeenOutroStory = true;
		}
		else if(IsComplete())
		{
			liveEvent.SeenOutroStory = true;
		}
	}
	
	public override bool HasFogOfWar()
	{
		return !IsComplete();
	}

	public bool DisplayCondition()
	{
		// This is a separate cache from conditionLocation. A null lookup is retried on the next
		// call.
		if (displayAfterLocation == null) displayAfterLocation = Collection.GetObject<Explore>("explore_palms");
		return displayAfterLocation != null && displayAfterLocation.Discover.Amount.IsFull();

	}
	
	public override bool HasConditions() {
		if (conditionLocation == null) {
			conditionLocation = Collection.GetObject<Explore>("explore_cavern");
		}
		
		return conditionLocation != null && conditionLocation.Discover.Amount.IsFull();
	}
	
	public string GetConditionsText() {
		if (conditionLocation == null) {
			conditionLocation = Collection.GetObject<Explore>("explore_cavern");
		}
		
		// This shares the cached field with HasConditions and fills localized template 644 with
		// the location's title.
		return string.Format(Localization.Get(644), conditionLocation.DescriptionInfo.Title);
	}
	
	public override bool IsComplete ()
	{
		// The exploration is looked up on every call, so completion follows its current sealed
		// flag. A missing exploration counts as not complete.
		Explore springOfLife = Collection.GetObject<Explore>("explore_spring_of_life");		
		return springOfLife != null && !springOfLife.IsSealed();
	}
	

}
