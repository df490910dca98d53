/*
 * Singleton labor manager that also credits production earned while the game was closed. A
 * LaborTracking record stored on Collection.World keeps the start time of the current window and
 * the pending gains. Tick and Save refresh that record as labor runs, and Load restores it and
 * builds a LaborGain from it. TriggerOfflineProduction waits for the game, totals the output of
 * occupied labors over the window, and then either shows a dialog or credits the gains at once.
 * The rest checks and performs assignments, per-cycle production and upgrades.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;

namespace DriftwoodIsland
{
	public class LaborManager : LocationManager<Labor>
	{
    	public static new LaborManager Instance;
		
		private LaborGain gain;
		private LaborTracking tracking;
		
		/// <summary>
		/// Time of the last credited cycle. Save writes it as the tracked start when no uncollected
		/// gain is pending.
		/// </summary>
		private DateTime lastLaborTick;
		/// <summary>
		/// 600 seconds is ten minutes. Shorter absences are credited without a dialog.
		/// </summary>
		public const double SHOW_DIALOG_SECONDS_LIMIT = 600;
		
		protected override void Awake()
		{
			base.Awake();
			Instance = this;
		}
		
		public void Tick()
		{
			if(gain == null){
				return;	
			}
			
			lastLaborTick = Hourglass.ProjectedNow;
			Save();
		}
		
		public LaborTracking Save(){
			// Save can run before Load, and Load guarantees that tracking is non-null afterward.
			if(tracking == null){
				Load();
			}
			
			// While a gain waits for collection, the stored start stays at the gain's start, so
			// ticks do not shorten its window.
			if(gain != null && !gain.IsCollected){
				tracking.Start = gain.Start;
			}else{
				tracking.Start = lastLaborTick;
			}
			
			if(Collection.World != null){
				Collection.World.LaborTracking = tracking;
			}
			
			return tracking;
		}
		
		public void Load(){
			if(tracking == null && Collection.World != null){
				tracking = Collection.World.LaborTracking;
			}
			if(tracking == null){
				tracking = new LaborTracking();
				tracking.Start = Hourglass.ProjectedNow;
			}
			
			lastLaborTick = tracking.Start;
			
			// A new gain is made only when none exists or the last one was collected, so a pending
			// gain keeps its window.
			if(gain == null || gain.IsCollected){
				gain = new LaborGain();
				gain.Start = tracking.Start;
			}
		}
		
		private bool WaitForGameAvailable(){
			return Game.IsReady && Collection.IsGameDataLoaded;
		}
		
		private bool WaitForServerTime(){
			return Game.IsReady && !Game.IsSaving && Game.IsLoaded && Hourglass.IsChecked;
		}
		
		public IEnumerator TriggerOfflineProduction()
		{
			//Load the old data (if available)
			//Set start to the old tick
			
			yield return new WaitUntil(WaitForGameAvailable);
			
			// Load needs Collection.World, so it runs after the game data has loaded. ProjectedNow
			// is read only after the second wait confirms server time.
			Load();
			
			yield return new WaitUntil(WaitForServerTime);
			
			// End is assigned only once. The first call also credits any production list restored
			// from the saved record.
			if(!gain.HasDuration){
				gain.End = Hourglass.ProjectedNow;
				GainOfflineProduction();
			}
			
			// The next session's window begins now.
			tracking.Start = Hourglass.ProjectedNow;
			lastLaborTick = tracking.Start;
			
			// A zero or negative window, such as when the clock went back, clears the pending
			// gains and marks them collected.
			if(gain.Duration <= TimeSpan.Zero){
				tracking.Production = null;
				gain.IsCollected = true;
				yield break;	
			}
			
			// The total is computed once per gain. For example, two occupied wood labors yielding
			// 3 and 2 over the window give one wood entry of 5.
			if(!gain.HasProduction){
				List<Labor> labors = Collection.GetGroup<Labor>("labor").FindAll(x =>
					x != null &&
					x.HasProduction() && 
					x.IsOccupied()
				);
				
				Dictionary<Resource, ItemModifier> production = new Dictionary<Resource, ItemModifier>();
				
				foreach(Labor labor in labors){
					if(labor.ItemModifier == null || labor.ItemModifier.Item == null){
						continue;
					}
					
					Resource resource = labor.ItemModifier.Item as Resource;
					ItemModifier total = null;
					if(!production.TryGetValue(resource, out total)){
						total = new ItemModifier{ Item = resource};
						production.Add(resource, total);
					}
					total.Current += labor.Production(gain.Start, gain.End).Current;
				}
				
				gain.Production = production;
				tracking.Production = null;
			}
			
			if(gain.HasProduction){
				// tracking holds the filtered, ordered list that GainOfflineProduction later
				// applies.
				tracking.Production = gain.CalculateGains();
			}else{
				tracking.Production = null;
			}
			//check the total amount of time they've been offline for. If they've been away a while, show some nice text and buttons
			if(gain.Duration > TimeSpan.FromSeconds(SHOW_DIALOG_SECONDS_LIMIT) && 
				gain.HasProduction && 
				!gain.IsCollected)
			{
				// For example, a 15-minute absence with production opens the dialog. OnAd may
				// boost the gain, and OnComplete credits it.
				Work.InitLabor();
				
				// show labor dialog					
				LaborTrackerView.instance.Show(gain, OnAd, OnComplete);
			}
			else if(!gain.IsCollected)
			{
				// Under the limit, the gains are credited immediately.
				OnComplete();
			}
			
			yield return null;
		}
		
		private void OnAd(bool success)
		{			
			if(gain == null){
				return;
			}
			
			if(gain != null){
				// A successful ad multiplies the gains by 1.5, and a failed one sets the boost
				// back off. The list is then recomputed.
				gain.IsBoosted = success;
			}
			
			if(tracking != null && gain != null){
				tracking.Production = gain.CalculateGains();
			}
		}

		private void OnComplete(){
			
			
			// A missing or collected gain only clears the pending list, so it cannot be credited
			// twice.
			if(gain == null || gain.IsCollected){
				if(tracking != null){
					tracking.Production = null;
				}
				return;	
			}
			
			GainOfflineProduction();
			
			if(gain != null){
				// Marking the gain collected before Save makes Save store lastLaborTick, and the
				// next Load creates a fresh gain.
				gain.IsCollected = true;
				gain.Production = null;
			}
			
			Save();
			
			Work.ResetAllTimers(true);
		}
		
		/// <summary>
		/// Credits each pending entry's Add() to its item as a gain. The list is then set to null,
		/// so repeated calls credit it only once.
		/// </summary>
		public void GainOfflineProduction(){
			if(tracking == null){
				return;	
			}
			
			if(tracking.Production == null){
				return;
			}
			
			foreach(ItemModifier mod in tracking.Production){
				mod.Item.Change(mod.Add(), ResourceChangeType.Gain, "offline labor production", "offline production");
			}
			
			tracking.Production = null;
		}
		
		public override void Assign(Labor location, Person person)
		{
			// a labor unlocked since InitLabor gets its permanent job here
			Work.AddPermanent(location);
			Work.Add(location, person);
			
			Game.LaborView.Refresh();
		}
		
		public override bool CanAssign(Labor location, Person person)
		{
			// The checks run in order, and the first failure refuses the assignment. Most failures
			// bounce the dragged handle back and show a message.
			if(!base.CanAssign(location, person))
			{
				return false;
			}
			
			if(!Game.Instance.TutorialCanDeploy(location, person)){
				Game.LaborView.HandleView.BounceBack();
				return false;
			}
			
			// person_weak_adam may only be placed on ADAMS_MEDICINE.
			if(location.Id != ForageManager.ADAMS_MEDICINE && person.Id == "person_weak_adam"){
				Game.LaborView.HandleView.BounceBack();
				Game.BubbleView.AddBubble(Localization.Get(722), Game.PeopleView.CurrentView.transform);
				return false;
			}
			
			Labor labor = location;
			
			if(!person.CanLabor(location))
			{
				// The message depends on which side is a bird: a bird sent to ordinary labor, or a
				// non-bird sent to bird labor.
				if(person is Bird && labor.Type != LaborType.Bird){
					Game.BubbleView.AddBubble(Localization.Get(575), Game.PeopleView.CurrentView.transform);
				}
				else if(!(person is Bird) && labor.Type == LaborType.Bird){
					Game.BubbleView.AddBubble(Localization.Get(576), Game.PeopleView.CurrentView.transform);
				}
				Game.LaborView.HandleView.BounceBack();
				return false;	
			}
			
			if(labor.IsPayed() || labor.CanPay()){
			
			}else{
				Game.LaborView.HandleView.BounceBack();
				Game.BubbleView.AddBubble(Localization.Get(323), Game.PeopleView.CurrentView.transform);
				return false;
			}
			
			// A labor is full when its people count reaches Limit, unless it is Unlimited. With
			// Limit 2 and 2 people, a third is refused.
			if(labor.Assignment != null && labor.Assignment.People != null && labor.Limit <= labor.Assignment.People.Count && !labor.Unlimited){
				Game.LaborView.HandleView.BounceBack();
				Game.BubbleView.AddBubble(Localization.Get(327), Game.PeopleView.CurrentView.transform);
				return false;
			}
			
			return true;
		}
		
		protected override void DuringWork(Labor location, List<Person> people)
		{
			if(!location.HasProduction()){
				return;	
			}
			
			Assignment assignment = location.Assignment;
			
			if(assignment == null){
				return;	
			}
			
			// Production is computed over the assignment's Start to End span and credited to the
			// labor's item.
			ItemModifier production = location.Production(assignment.Start, assignment.End);
			location.ItemModifier.Item.Change(production.Add(), ResourceChangeType.Gain, null, null);
			
			// A locked resource is unlocked once it holds any amount.
			if(location.ItemModifier.Item.IsLocked() && !location.ItemModifier.Item.Amount.IsEmpty){
				location.ItemModifier.Item.Unlock();
			}
			
			Game.ResourcesView.Refresh(location.ItemModifier.Item as Resource);
			// Tick stamps lastLaborTick and saves, so the next offline window starts after this
			// credited cycle.
			Tick();
			
			base.DuringWork(location, people);
		}
		
		public void Upgrade(Labor fromLabor, Labor toLabor, bool showAnimations=true){
			
			List<Person> people = null;
			if(fromLabor.Assignment != null && fromLabor.Assignment.People != null){
				// The people are copied with ToList, so the loops work on a fixed list while
				// Work.Remove and Work.Add run.
				people = fromLabor.Assignment.People.ToList();
			}
			
			if(people != null){
				for(int i=0; i<people.Count; i++){
					Work.Remove(fromLabor, people[i]);
				}
			}
			
			Work.RemovePermanent(fromLabor);
			
			fromLabor.Lock();
			toLabor.Unlock();
			
			// The new labor inherits the old one's creation time.
			toLabor.CreationTime = fromLabor.CreationTime;
			Work.AddPermanent(toLabor);
			
			if(people != null){
				for(int i=0; i<people.Count; i++){
					Work.Add(toLabor, people[i]);
				}
			}
			
			Game.LaborView.Refresh();
			
			// If the view was showing the old labor, selection and focus move to the new one.
			if(Game.LaborView.CurrentModel == fromLabor){
				Game.LaborView.Select(toLabor);
				Game.LaborView.Focus(Game.LaborView.CurrentView);
			}	
		}
	}
}
