/*
 * Runs the work at explore locations. CanAssign screens a person for a location, bouncing the drag
 * handle back when it refuses. Assign hands an accepted pair to Work and refreshes the view. Each
 * work tick, DuringWork adds every worker's explore output to the location's amount. It then
 * either rolls a search or, once discovery is full, turns the location into a search. After work,
 * an autosave is scheduled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DriftwoodIsland;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;

/// <summary>
/// The explore dial's jobs (LocationManager&lt;Explore&gt;.Instance): work fills the discover bar,
/// then each search rolls for parts (Commands.Search) until none are left.
/// </summary>
public class ExploreManager : LocationManager<Explore>
{
	public override void Assign(Explore location, Person person)
	{
		Work.Add(location, person);

		Game.ExploreView.Refresh();
	}

	public override bool CanAssign(Explore location, Person person)
	{
		// When the base class refuses, no bounce back or bubble is shown; each check below bounces
		// the handle back before returning false.
		if(!base.CanAssign(location, person))
		{
			return false;
		}

		if(!Game.Instance.TutorialCanDeploy(location, person)){
			Game.ExploreView.HandleView.BounceBack();
			return false;
		}
		// A locked location or one whose amount is already full is refused without a bubble.
		if(location.IsLocked() || location.Amount.IsFull()){
			Game.ExploreView.HandleView.BounceBack();
			return false;
		}
		// Passes when the location is already paid or can be paid now.
		if(!(location.IsPayed() || location.CanPay())){
			Game.ExploreView.HandleView.BounceBack();
			Game.BubbleView.AddBubble(Localization.Get(323), Game.PeopleView.CurrentView.transform);
			return false;
		}
		if(location.IsBusyWorking()){
			Game.ExploreView.HandleView.BounceBack();
			Game.BubbleView.AddBubble(Localization.Get(321), Game.PeopleView.CurrentView.transform);
			return false;
		}
		// A person must both be able to work and have an Explore skill.
		if(!person.CanWork() || person.FindSkill(SkillType.Explore) == null){
			Game.ExploreView.HandleView.BounceBack();
			Game.BubbleView.AddBubble(Localization.Get(320), Game.PeopleView.CurrentView.transform);
			return false;
		}

		return true;
	}

	protected override void DuringWork(Explore location, List<Person> people)
	{
		for(int i = 0; i < people.Count; i++)
		{
			// Workers without an Explore skill add nothing; each skill's Work() result is added to
			// the location's amount.
			Skill skill = people[i].FindSkill(SkillType.Explore);
			if(skill != null){
				location.Amount.Change(skill.Work());
			}
		}

		AchievementManager.TriggerEvent(EventTrigger.PERFORM_TASK, null, 1, true);

		// wants first, while the bar still shows what this work did
		base.DuringWork(location, people);

		// In search mode a roll runs only while parts remain; the check is made again afterwards
		// because that roll may have taken the last part.
		if(location.IsSearch())
		{
			if(location.HasAvailableParts())
			{
				Commands.Search(location, people);
			}

			if(!location.HasAvailableParts())
			{
				// With no parts left, the search amount is fixed at 1 of 1 and made limited.
				location.Search.Amount.RawCurrent = 1;
				location.Search.Amount.Max = 1;
				location.Search.Amount.Unlimited = false;
			}
			else if(location.Search.Cost != null)
			{
				// each search is paid anew
				foreach(ItemAmount cost in location.Search.Cost)
				{
					cost.RawCurrent = 0;
				}
			}
		}
		else if(location.HasSearch() && location.HasDiscover() && location.Discover.Amount.IsFull())
		{
			AchievementManager.TriggerEvent(EventTrigger.COMPLETE_EXPLORE, location.Id);
			// Generated locations all report under the one id "explore_friend", while others
			// report their own id.
			AnalyticsManager.TaskCompletes(string.IsNullOrEmpty(location.Generated) ? location.Id : "explore_friend", "explore_discover", "explore discovered");

			location.ChangeFromDiscoverToSearch();
		}

		Game.ExploreView.PlaySoundComplete();
		AnimationSequence.Add(Game.PeopleView.RefreshDelay());
		AnimationSequence.Add(Game.ExploreView.RefreshDelay());
	}

	protected override void AfterWork(Explore location, List<Person> people)
	{
		// The base end-of-work handling runs before the autosave is scheduled.
		base.AfterWork(location, people);
		Game.Instance.ScheduleAutoSave();
	}
}
