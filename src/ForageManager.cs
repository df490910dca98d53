/*
 * Singleton forage manager. CanAssign checks a person against a forage spot and stops at the first
 * failure, usually bouncing the handle back with a message. Assign adds the worker and starts
 * consumable spots at once. DuringWork adds each worker's forage progress to the spot, and then
 * one of three things follows. A consumable spot uses one unit on the first person, a full spot
 * hands over its item, and otherwise a task is counted. AfterWork schedules an autosave.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DriftwoodIsland;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;

public class ForageManager : LocationManager<Forage>
{
    /// <summary>
    /// Id of the spot reserved for person_weak_adam. LaborManager uses the same id to keep that
    /// person out of other labor.
    /// </summary>
    public const string ADAMS_MEDICINE = "forage_adams_medicine";
	
    public static ForageManager Instance;
	
	protected override void Awake()
	{
		base.Awake();
		Instance = this;
	}
	
	public override void Assign(Forage location, Person person){
		
		Work.Add(location, person);
			
		Game.ForageView.Refresh();
		Game.LaborView.Refresh();
		
		// Consumable spots do not accumulate work: Work.Send starts them right away, and the
		// person is reselected.
		if(location.HasConsumables()){
			Work.Send(location);
			Game.PeopleView.Group.Select(person);
		}
	}
	
	public override bool CanAssign(Forage location, Person person)
	{
		if(!base.CanAssign(location, person))
		{
			return false;
		}
		
		if(!Game.Instance.TutorialCanDeploy(location, person)){
			Game.ForageView.HandleView.BounceBack();
			return false;
		}
		
		// A spot whose item amount is empty and that has no consumables has nothing to give. It is
		// refused without a bounce or message.
		if(location.ItemAmount != null && !location.HasConsumables() && location.ItemAmount.IsEmpty){
			return false;
		}
		// The medicine spot and person_weak_adam are reserved for each other: each of these two
		// checks refuses one direction.
		if(location.Id == ADAMS_MEDICINE && person.Id != "person_weak_adam"){
			Game.ForageView.HandleView.BounceBack();
			Game.BubbleView.AddBubble(Localization.Get(723), Game.PeopleView.CurrentView.transform);
			return false;
		}
		if(location.Id != ADAMS_MEDICINE && person.Id == "person_weak_adam"){
			Game.ForageView.HandleView.BounceBack();
			Game.BubbleView.AddBubble(Localization.Get(722), Game.PeopleView.CurrentView.transform);
			return false;
		}
		if(!(location.IsPayed() || location.CanPay())){
			Game.ForageView.HandleView.BounceBack();
			Game.BubbleView.AddBubble(Localization.Get(323), Game.PeopleView.CurrentView.transform);
			return false;
		}
		if(location.IsBusyWorking()){
			Game.ForageView.HandleView.BounceBack();
			Game.BubbleView.AddBubble(Localization.Get(321), Game.PeopleView.CurrentView.transform);
			return false;
		}
		if(!person.CanForage()){
			Game.ForageView.HandleView.BounceBack();
			Game.BubbleView.AddBubble(Localization.Get(320), Game.PeopleView.CurrentView.transform);
			return false;
		}
		
		if(location.ItemAmount != null && location.ItemAmount.Item != null){
			// Tools and hats each need a free slot of their kind, and both failures show the same
			// message.
			if(location.ItemAmount.Item is Tool && !person.Equipment.CanEquipTool){
				Game.ForageView.HandleView.BounceBack();
				Game.BubbleView.AddBubble(Localization.Get(325), Game.PeopleView.CurrentView.transform);
				return false;
			}else if(location.ItemAmount.Item is Hat && !person.Equipment.CanEquipHat){
				Game.ForageView.HandleView.BounceBack();
				Game.BubbleView.AddBubble(Localization.Get(325), Game.PeopleView.CurrentView.transform);
				return false;		
			}
		}
		
		if(location.HasConsumables()){
			// Each consumable serves one person. With 2 consumables and 2 people assigned, a third
			// is refused.
			if(location.IsOccupied() && location.Assignment.People.Count >= location.NumOfConsumables()){
				Game.ForageView.HandleView.BounceBack();
				Game.BubbleView.AddBubble(Localization.Get(326), Game.PeopleView.CurrentView.transform);
				return false;
			}
			
			// A person who already has charges cannot take another consumable.
			if(person.HasCharges()){
				Game.ForageView.HandleView.BounceBack();
				Game.BubbleView.AddBubble(Localization.Get(320), Game.PeopleView.CurrentView.transform);
				return false;
			}
			
			if(location.ItemAmount != null && location.ItemAmount.Item != null){
				Buff buff = location.ItemAmount.Item as Buff;
				if(buff != null){
					// A buff carrying any skill modifier is refused to a Mech. Anyone else needs
					// that skill with a nonzero Max.
					foreach(Modifier mod in buff.Modifiers){
						SkillModifier skillMod = mod as SkillModifier;
						if(skillMod != null){
							if(person is Mech){
								Game.ForageView.HandleView.BounceBack();
								Game.BubbleView.AddBubble(Localization.Get(325), Game.PeopleView.CurrentView.transform);
								return false;
							}
							
							Skill skill = person.FindSkill(skillMod.Type);
							if(skill == null || Mathf.Approximately(skill.Max, 0)){
								Game.ForageView.HandleView.BounceBack();
								Game.BubbleView.AddBubble(Localization.Get(320), Game.PeopleView.CurrentView.transform);
								return false;
							}
						}
					}
				}
			}
		}
		
		return true;
	}
	
	protected override void DuringWork(Forage location, List<Person> people)
	{
		
		for (int i = 0; i < people.Count; i++)
		{
			// Each worker's forage skill yields a Change that is added to the spot's Amount, so
			// progress builds over cycles.
			Change change = people[i].FindSkill(SkillType.Forage).Work();
			location.Amount.Change(change);
		}
		
		// Consumables are checked first, so a consumable spot never reaches the collect branch.
		if(location.HasConsumables()){
			WorkConsume(location, people);	
		}else if(location.Amount.IsFull()){
			WorkCollect(location, people);			
		}else{
			// Amount is not yet full: only a task event fires before the base handling.
			AchievementManager.TriggerEvent(EventTrigger.PERFORM_TASK, null, 1, true);
			base.DuringWork(location, people);
		}

		Game.ForageView.PlaySoundComplete();
		AnimationSequence.Add(Game.ForageView.RefreshDelay(0.1f));
	}
	
	public void WorkCollect(Forage location, List<Person> people){
		
		if(location.ItemAmount == null || location.ItemAmount.Item == null){
			base.DuringWork(location, people);
			return;	
		}
		
		Change init = new Change();
		// The change applied is the inverse of ItemAmount's particle value. The item is credited
		// with the Change returned by ItemAmount.Change, not with init.
		init.current = location.ItemAmount.ToParticle().Inverse.current;
		Change change = location.ItemAmount.Change(init);
		location.ItemAmount?.Item?.Change(change, ResourceChangeType.Gain, null, null);
		// The item is unlocked only if it is locked and now has an amount.
		if(!location.ItemAmount.Item.Amount.IsEmpty && location.ItemAmount.Item.IsLocked()){
			location.ItemAmount.Item.Unlock();
		}
		
		// Analytics uses Generated when it is set, otherwise Id.
		AnalyticsManager.TaskCompletes( string.IsNullOrEmpty(location.Generated) ? location.Id : location.Generated, "forage", "forage complete", 0);
		
		// The steps are queued in order: back to main, select, focus, a flight of 5 icons over 0.8
		// seconds when a target exists, then burn and close.
		AnimationSequence.Add(Game.CloseToMain());
		AnimationSequence.Add(Game.ForageView.SelectDelay(location));
		AnimationSequence.Add(Game.ForageView.FocusDelay(location));
		
		ResourceView resourceView = Game.ResourcesView.GetView(location.ItemAmount.Item as Resource);
		if(resourceView != null && resourceView.AnimationTarget != null){
			AnimationSequence.AnimateIcon(location.ItemAmount.Item.IconInfo.IconId, Game.ForageView.HandleView.AnimationTarget, resourceView.AnimationTarget, 5, 0.8f, 0f, true);
		}
		AnimationSequence.Add(Game.ForageView.BurnDelay());
		AnimationSequence.Add(Game.ForageView.CloseHandleForBurn( 0f, 0.4f ));
		
		base.DuringWork(location, people);
	}
	
	public void WorkConsume(Forage location, List<Person> people, bool showEffectInCamp=true){
		
		ItemAmountModifier modifier = new ItemAmountModifier();
		// Each use removes one unit.
		modifier.Current = -1;
		
		// An empty spot returns without calling base.DuringWork.
		if(location.ItemAmount.IsEmpty){
			return;	
		}
		
		// Only the first assigned person receives the item.
		Person person = people[0];
		
		location.ItemAmount.Change(modifier);
		
		if(location.ItemAmount.Item is Tool){
			person.Equip(location.ItemAmount.Item as Tool);
			AnalyticsManager.TaskCompletes( string.IsNullOrEmpty(location.Generated) ? location.Id : location.Generated, "equip", "equip tool", 0);
		}else if(location.ItemAmount.Item is Hat){
			person.Equip(location.ItemAmount.Item as Hat);
			AnalyticsManager.TaskCompletes( string.IsNullOrEmpty(location.Generated) ? location.Id : location.Generated, "equip", "equip hat", 0);
		}else if(location.ItemAmount.Item is Buff){
			AnalyticsManager.TaskCompletes( string.IsNullOrEmpty(location.Generated) ? location.Id : location.Generated, "consume", "consume buff", 0);
			Buff buff = location.ItemAmount.Item as Buff;
			foreach(Modifier mod in buff.Modifiers){
				if(mod is SkillModifier){
					person.Add(mod as SkillModifier);
				}else if(mod is EnergyModifier){
					// showEffectInCamp is passed only with energy modifiers.
					person.Add(mod as EnergyModifier, showEffectInCamp);
				}
			}
		}
		
		base.DuringWork(location, people);
		
		// When the last unit of a buff is used, an achievement fires. A Generated value of "pearl"
		// counts as a pearl, and any other non-empty value counts as a heal. The item and the spot
		// are then removed from the collection.
		if(location.ItemAmount.IsEmpty && location.ItemAmount.Item is Buff){
			if(!string.IsNullOrEmpty(location.ItemAmount.Item.Generated)){
				if(location.ItemAmount.Item.Generated == "pearl"){
					AchievementManager.TriggerEvent(EventTrigger.CONSUME_PEARL, null, 1, true);
				}
				else
				{
					AchievementManager.TriggerEvent(EventTrigger.HEAL, null, 1, true);
				}
			}
				
			Collection.RemoveObject(location.ItemAmount.Item);
			Collection.RemoveObject(location);
			
			AnimationSequence.Add(Game.BuildView.RefreshDelay());				
		}
	}
	
	protected override void AfterWork(Forage location, List<Person> people)
	{
		base.AfterWork(location, people);
		// An autosave is scheduled after each completed forage.
		Game.Instance.ScheduleAutoSave();
	}
}
