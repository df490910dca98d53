/*
 * Runs build jobs on top of LocationManager. CanAssign decides whether a person may be dropped on
 * a build, Assign adds the pair to Work, and DuringWork and AfterWork override the base work
 * steps. DuringWork adds each builder's skill output to the build's Amount; when Amount fills, it
 * reports analytics and achievements, queues the burn and camp animations, and removes blueprint
 * and part builds from the Collection. Load needs the builds and camp slots already in the
 * Collection, since slot owners are rebuilt from each build's SlotId.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DriftwoodIsland;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;

/// <summary>
/// The build dial's jobs: work fills a build's bar; a finished build stands at its camp slot, and
/// a blueprint or a part build is used up.
/// </summary>
public class BuildManager : LocationManager<Build>
{
	/// <summary>
	/// Set in Awake; the static new hides the base class's Instance so callers get the BuildManager
	/// type directly.
	/// </summary>
	public static new BuildManager Instance;

	protected override void Awake()
	{
		base.Awake();
		Instance = this;
	}

	/// <summary>
	/// Binds the builds to their camp slots (a slot's owner is not saved).
	/// </summary>
	public void Load()
	{
		Dictionary<int, Slot> slots = Collection.CookBook.Camp.Slots;
		foreach(Build build in Collection.GetGroup<Build>("build"))
		{
			Slot slot = null;
			// A build whose SlotId has no slot, or that the slot refuses through CanOwn, stays
			// without a slot instead of failing the load.
			if(slots.TryGetValue(build.SlotId, out slot) && slot.CanOwn(build))
			{
				slot.SetOwner(build);
			}
		}
	}

	/// <summary>
	/// Assign makes none of CanAssign's checks, so the refusals and bubbles come only from
	/// CanAssign.
	/// </summary>
	public override void Assign(Build location, Person person)
	{
		Work.Add(location, person);

		Game.BuildView.Refresh();
	}

	public override bool CanAssign(Build location, Person person)
	{
		if(!base.CanAssign(location, person))
		{
			return false;
		}

		// The checks stop at the first failure, so a refused drop shows one bubble at most; the
		// tutorial and lock or full checks bounce the handle back without any bubble.
		if(!Game.Instance.TutorialCanDeploy(location, person)){
			Game.BuildView.HandleView.BounceBack();
			return false;
		}
		if(location.IsLocked() || location.Amount.IsFull()){
			Game.BuildView.HandleView.BounceBack();
			return false;
		}
		// Passes either a build that is already paid or one whose cost can be met.
		if(!(location.IsPayed() || location.CanPay())){
			Game.BuildView.HandleView.BounceBack();
			Game.BubbleView.AddBubble(Localization.Get(323), Game.PeopleView.CurrentView.transform);
			return false;
		}
		if(location.IsBusyWorking()){
			Game.BuildView.HandleView.BounceBack();
			Game.BubbleView.AddBubble(Localization.Get(321), Game.PeopleView.CurrentView.transform);
			return false;
		}
		// Requires the same Build skill that DuringWork reads for progress.
		if(!person.CanWork() || person.FindSkill(SkillType.Build) == null){
			Game.BuildView.HandleView.BounceBack();
			Game.BubbleView.AddBubble(Localization.Get(320), Game.PeopleView.CurrentView.transform);
			return false;
		}

		return true;
	}

	protected override void DuringWork(Build location, List<Person> people)
	{
		// A person without a Build skill adds nothing; each one with it adds its Work() output to
		// Amount.
		for(int i = 0; i < people.Count; i++)
		{
			Skill skill = people[i].FindSkill(SkillType.Build);
			if(skill != null){
				location.Amount.Change(skill.Work());
			}
		}

		// One PERFORM_TASK event per work step, however many people worked.
		AchievementManager.TriggerEvent(EventTrigger.PERFORM_TASK, null, 1, true);

		// Read once here and reused after base.DuringWork, so the removal below follows the fill
		// this step reached.
		bool built = location.Amount.IsFull();
		if(built)
		{
			AnalyticsManager.TaskCompletes(string.IsNullOrEmpty(location.Generated) ? location.Id : location.Generated, "build", "build complete");
			AchievementManager.TriggerEvent(EventTrigger.COMPLETE_BUILD, location.Group);

			if(location.Tier.Category == BuildCategory.Tool)
			{
				AchievementManager.TriggerEvent(EventTrigger.BUILD_TOOL);
			}

			// Only builds without a Generated id send building_built; is_upgraded is true from
			// tier level 2 upward.
			if(string.IsNullOrEmpty(location.Generated))
			{
				AnalyticsManager.SendEvent("building_built", new Dictionary<string, object>()
				{
					{ "building_id", location.Id },
					{ "is_upgraded", location.Tier.Level > 1 }
				});
			}

			AnimationSequence.Add(Game.BuildView.HandleView.RefreshDelay(0, 1));
			AnimationSequence.Add(Game.BuildView.BurnDelay(0, 0, 0.5f));
			// A visible tier closes the handle after 0.2 and waits 1 second for the camp refresh;
			// a hidden one uses 0.5 for both.
			AnimationSequence.Add(Game.BuildView.CloseHandleForBurn(0, location.Tier.Visible ? 0.2f : 0.5f));
			if(location.Tier.Visible)
			{
				AnimationSequence.Add(Game.CampView.RefreshDelay());
			}
			AnimationSequence.Wait(location.Tier.Visible ? 1f : 0.5f);
		}

		base.DuringWork(location, people);

		// blueprints and parts are used up once built
		if(built && (location.Tier.Category == BuildCategory.Blueprints || location.Tier.Category == BuildCategory.Parts))
		{
			// Removed only after base.DuringWork, so the base step still sees the build.
			Collection.RemoveObject(location);
		}

		// These run on every work step, built or not, returning to the main view and refreshing
		// people and builds.
		Game.BuildView.PlaySoundComplete();
		AnimationSequence.Add(Game.CloseToMain());
		AnimationSequence.Add(Game.PeopleView.RefreshDelay(0.1f));
		AnimationSequence.Add(Game.BuildView.RefreshDelay(0.1f));
	}

	protected override void AfterWork(Build location, List<Person> people)
	{
		base.AfterWork(location, people);
		// The auto-save is scheduled after the base AfterWork has run.
		Game.Instance.ScheduleAutoSave();
	}
}
