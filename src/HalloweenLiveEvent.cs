/*
 * Live event trigger whose listed locations are blacklisted outside the Active state, with the
 * explore view pin refreshed after each update. The event is gated on the meadow exploration being
 * fully discovered. It is complete when the person named by personId exists and is unsealed, and
 * fog of war holds until then. When the event ends, every listed exploration that resolves is
 * locked, and if the event was completed, any occupied one has its work cancelled first. Story,
 * part and exploration ids for the event's content are kept as private string fields.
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
public class HalloweenLiveEvent : LiveEventTrigger {
	
	[Header("Map")]
	public bool mapNew = false;
	
	public bool showMonster = false;
	
	[Header("People")]
	public bool useZombies = false;
	
	[Header("Locations")]
	public List<string> locations;
	
	[Header("Stories")]
	[Header("Intro Story")]
	public string introStoryId;
	public string introStoryLocation;
	
	[Header("Fail Story")]
	public string failStoryId;
	public string failStoryLocation;
	
	[Header("Completed")]
	public string personId;
	
	
	public const string TAG = "halloween";
	
	
	//explore
	private List<string> graveyardStories = new List<string>() {
		"create_story_halloween_bridge",
		"create_story_halloween_bridge_return",
		"create_story_halloween_cliff",
		"create_story_halloween_cliff_return",
		"create_story_halloween_graveyard",
		"create_story_halloween_graveyard_chest",
		"create_story_halloween_graveyard_chest_return",
		"create_story_halloween_graveyard_chest_opened",
		"create_story_halloween_graveyard_return",
		"create_story_halloween_graveyard_zombie",
	};
	
	private List<string> columnsStories = new List<string>() {
		"create_story_halloween_columns_cathedral_1",
		"create_story_halloween_columns_cathedral_1_return",
		"create_story_halloween_columns_cathedral_2",
		"create_story_halloween_columns_cathedral_2_return",
		"create_story_halloween_columns_cathedral_3",
		"create_story_halloween_columns_door",
		"create_story_halloween_columns_door_return",
		"create_story_halloween_columns_intro",
	};
	
	private List<string> timberStories = new List<string>() {
		"create_story_halloween_timber_battle",
		"create_story_halloween_timber_cackling",
		"create_story_halloween_timber_captured",
		"create_story_halloween_timber_captured_return",
		"create_story_halloween_timber_finish",
		"create_story_halloween_timber_finish_return",
		"create_story_halloween_timber_intro",
		"create_story_halloween_timber_iron_lock",
		"create_story_halloween_timber_iron_lock_return",
		"create_story_halloween_timber_listen",
		"create_story_halloween_timber_lock",
		"create_story_halloween_timber_lock_return",
		"create_story_halloween_timber_owl",
		"create_story_halloween_timber_puppets",
	};
	
	private List<string> afterEventFightStories = new List<string>() {
		"create_story_halloween_random_zombie_fight",
	};
	
	private List<string> ritualStories = new List<string>() {
		"create_story_halloween_summoning_ritual",
	};
	
	private string ritualId = "build_ritual";
	
	private string partBatWingId = "part_bat_wing";
	private string partFrogLegId = "part_frog_leg";
	private string partLizardEyeId = "part_lizard_eye";
	
	private string exploreGraveyardId = "explore_graveyard";
	private string exploreTimberId = "explore_timber";
	private string exploreColumnsId = "explore_columns";
	
	/// <summary>
	/// This is an empty override with no base call, so resetting this trigger does nothing here.
	/// </summary>
	protected override void OnReset () {
	}
	
	protected override void UpdateState()
	{
		LiveEventState previousState = liveEvent.State;
		
		base.UpdateState();
		
		switch(liveEvent.State)
		{
		case LiveEventState.Preview:
			// Preview, Waiting and Ended all pass true. Only Active passes false.
			Blacklist(locations ,true);
			break;
		case LiveEventState.Waiting:
			Blacklist(locations ,true);
			break;
		case LiveEventState.Active:
			Blacklist(locations ,false);
			break;
		case LiveEventState.Ended:
			Blacklist(locations, true);
			break;
		}
		
		//update pin
		DriftwoodIsland.Game.ExploreView.SetLiveEvent(this);
	}
	
	private Explore conditionLocation;
	
	public override bool HasConditions() {
		// The explore is cached after the first successful lookup, and a null result is retried on
		// the next call. GetConditionsText shares this field.
		if (conditionLocation == null) {
			//meadow
			conditionLocation = Collection.GetObject<Explore>("explore_meadow");
		}
		
		return conditionLocation != null && conditionLocation.Discover.Amount.IsFull();
	}
	
	public string GetConditionsText() {
		if (conditionLocation == null) {
			conditionLocation = Collection.GetObject<Explore>("explore_meadow");
		}
		
		return string.Format(Localization.Get(644),conditionLocation.DescriptionInfo.Title);
	}
	
	#region longterm event
	
	public override void OnEventActive ()
	{
		base.OnEventActive ();
	}
	
	public override void OnEventEnded ()
	{
		base.OnEventEnded ();
		
		// Ids that resolve to no Explore are skipped. IsComplete is rechecked for each location.
		// Work.Cancel is called before Lock for each occupied site when complete; when incomplete,
		// occupied sites are locked without cancelling.
		foreach (var item in locations) {
			Explore explore = Collection.GetObject<Explore>(item);
			if(explore != null) {
				if(IsComplete() && explore.IsOccupied()) Work.Cancel(explore);
				explore.Lock();
			}
		}
	}
	
	#endregion
	
	public bool HaveUn() {
		// The person is looked up on each call, so completion reflects their current sealed flag.
		// A missing person counts as not complete.
		Person person = Collection.GetObject<Person>(personId);
		return person != null && !person.IsSealed();
	}
	
	#region required methods
	
	public override bool IsComplete() {
		return HaveUn();
	}
	
	/// <summary>
	/// Fog stays on until the configured person exists and is unsealed.
	/// </summary>
	public override bool HasFogOfWar() {
		return !IsComplete();
	}
	
	#endregion
}
