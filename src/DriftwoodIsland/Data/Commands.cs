using System;
using System.Collections.Generic;
using System.Linq;
using DriftwoodIsland.Logic;
using UnityEngine;

namespace DriftwoodIsland.Data
{
	public static class Commands
	{
		//
		// Command options
		//
		private const double MAX_REHAB_TIME = 72000000; // 20 hours in milliseconds
		private const float ENERGY_GAIN_PERCENT = 0.85f;
		
		//
		// Variables
		//
		public static Base Origin { get; set; }

		//
		// Commands - most prevalent actions in game
		//
		public static void Rehabilitate(Person person)
		{
			// find the rehab so that it can be locked in future method calls
			Rehab rehab = Collection.GetObject<Rehab>(person.Id + "_rehab");
			
			// unlock rehab
			rehab.Unlock();

			// can not rehab if chamber is occupied
			if(rehab.IsOccupied())
			{
				return ;
			}
			
			// create exponential decrease in rehab time per death
			Collection.GameData.World.RehabEffect.DeathCounter++;
			rehab.DeathCounter = Collection.GameData.World.RehabEffect.DeathCounter;
			
			TimeSpan time = Collection.GameData.World.RehabEffect.Duration.Countdown();

			double milliseconds = time.TotalMilliseconds;
			milliseconds *= rehab.DeathCounter;

			// cap maximum time
			milliseconds = Math.Min(milliseconds, MAX_REHAB_TIME);

			rehab.Duration.Countdown(TimeSpan.FromMilliseconds(milliseconds));

			DriftwoodIsland.Data.Work.Add(rehab, person);
			DriftwoodIsland.Data.Work.Send(rehab);
			
			Game.RehabView.Refresh();
			AnalyticsManager.SendEvent("death", new Dictionary<string, object>()
			{
				{ "survivor_id", person.Id },
				{ "enemy_id", "NA" }
			});
		}

		public static void CleanUpWants()
		{
			foreach (KeyValuePair<int, Want> kvp in Collection.CookBook.Wants)
			{
				if(kvp.Value.CanRemove())
				{
					Collection.RemoveTriggers(kvp.Key);
				}
			}
		}

		public static void TriggerWants(string id, Base origin = null)
		{
			Base temp = Origin;
			
			// overwrite origin
			if(origin != null)
			{
				Origin = origin;
			}
			
			List<Want> wants = Collection.GetWantsFromTrigger(id);
			
			if(wants != null)
			{
				for(int i = 0; i < wants.Count; i++)
				{
					TriggerWant( wants[i] );
				}
			}
			
			CleanUpWants();
			
			// restore origin
			Origin = temp;
		}

		public static void TriggerWant(Want want)
		{
			if(want.CanRemove())
			{
				return ;
			}
			
			bool condition = Check.Parse(want.Content, Origin).canTrigger;
				
			if(condition)
			{
				Gain.Parse(want.Content);
				
				Change valueChange = new Change();
				valueChange.current = -1;

				want.Amount.Change(valueChange);
			}
		}

		public static void TriggerWants(Base obj, Base origin = null)
		{
			TriggerWants(obj.Id, origin);
		}

		public static void Work(Assignment assignment)
		{
			if(assignment.Location == null)
			{
				return ;
			}

			if(assignment.People == null || assignment.People.Count <= 0)
			{
				return ;
			}

			// store origin in case there are actions that rely on it
			Origin = assignment.Location;

			if(assignment.Location.HasStories())
			{
				for(int i = 0; i < assignment.Location.Stories.Count; i++)
				{
					// current story decision and people who are involved
					assignment.Location.Stories[i].Location = assignment.Location;
					assignment.Location.Stories[i].People = assignment.People.ToList();

					if(Collection.AddStory(assignment.Location.Stories[i].Id, assignment.Location.Stories[i]))
					{
					}
				}

				return ;
			}
			
			Explore exploreLocation = assignment.Location as Explore;
			if(exploreLocation != null)
			{
				WorkExplore(exploreLocation, assignment.People);
				AchievementManager.TriggerEvent(EventTrigger.PERFORM_TASK);

				return ;
			}

			Forage forageLocation = assignment.Location as Forage;
			if(forageLocation != null)
			{
				WorkForage(forageLocation, assignment.People);
				AchievementManager.TriggerEvent(EventTrigger.PERFORM_TASK);

				return ;
			}

			Build buildLocation = assignment.Location as Build;
			if(buildLocation != null)
			{
				WorkBuild(buildLocation, assignment.People);
				AchievementManager.TriggerEvent(EventTrigger.PERFORM_TASK);
				return ;
			}

			Rehab rehabLocation = assignment.Location as Rehab;
			if(rehabLocation != null)
			{
				WorkRehab(rehabLocation, assignment.People);
				return ;
			}

			Labor laborLocation = assignment.Location as Labor;
			if(laborLocation != null)
			{
				WorkLabor(assignment); // pass assignment work time to WorkLabor to calculate resource gain
				return ;
			}
		}

		private static void AfterWork(Location location, List<Person> people)
		{
			TriggerWants(location);

			for(int i = people.Count - 1; i >= 0; i--)
			{
				TriggerWants(people[i], people[i]);
			}
		}

		private static void WorkLabor(Assignment assignment)
		{
			Labor labor = assignment.Location as Labor;
			
			labor.Calculate();

			// how much time has past
			float assignSeconds = (float)(assignment.End - assignment.Start).TotalSeconds;

			// how much is the resource type per second
			// multiply by total time to get gain amount
			float current = labor.ItemModifier.Current * (assignSeconds / 3600);

			Change change = new Change();
			change.current = current;

			labor.ItemModifier.Item.Change(change, ResourceChangeType.Gain);

			if(labor.ItemModifier.Item.IsLocked() && !labor.ItemModifier.Item.Amount.IsEmpty())
			{
				labor.ItemModifier.Item.Unlock();
			}
			
			// Refresh resource view
			Game.ResourcesView.Refresh(labor.ItemModifier.Item as Resource);
		}

		private static void WorkRehab(Rehab location, List<Person> people)
		{
			for(int i = 0; i < people.Count; i++)
			{
				EnergyModifier em = new EnergyModifier();

				float increase = ENERGY_GAIN_PERCENT * people[i].Energy.Max;
				em.Current += increase;

				// Add Energy Modifier bar to restore energy
				people[i].Add(em);

				// unlock people view button
				people[i].Unlock();
				
				AnalyticsManager.SendEvent("heal", new Dictionary<string, object>()
				{
					{ "survivor_id", people[i].Id }
				});
			}

			AfterWork(location, people);

			location.Lock();

			Game.RehabView.PlaySoundComplete();
			AnimationSequence.Add(Game.RehabView.RefreshDelay());
			AnimationSequence.Add(Game.PeopleView.RefreshDelay(0.1f));
		}

		private static void WorkExplore(Explore location, List<Person> people)
		{
			// create and apply progress change to search bar
			for(int i = 0; i < people.Count; i++)
			{
				Change newProgress = people[i].FindSkill( SkillType.Explore ).Work();

				// apply change to explore/search progress bar
				location.Amount.Change ( newProgress );
			}

			AfterWork(location, people);

			// discover search pieces
			if(location.IsSearch())
			{
				if(location.HasAvailableParts())
				{
					Search(location, people);
				}
				
				if(!location.HasAvailableParts())
				{
					location.Search.Amount.RawCurrent = 1;
					location.Search.Amount.Max = 1;
					location.Search.Amount.Unlimited = false;
				}
				else if(location.Search.Cost != null && location.Search.Cost.Count > 0)
				{
					foreach(ItemAmount cost in location.Search.Cost)
					{
						cost.RawCurrent = 0;
					}
				}
			}
			
			// check if the location has both discover and search
			// and if the discover bar is full.
			// If all true, then change text to search mode
			if(location.HasDiscover() && location.HasSearch() && location.Discover.Amount.IsFull())
			{
				AchievementManager.TriggerEvent(EventTrigger.COMPLETE_EXPLORE, location.Id);
				AnalyticsManager.TaskCompletes((string.IsNullOrEmpty(location.Generated) ? location.Id : "explore_friend"), "explore_discover", "explore discovered");

				// only need one friend to start search
				location.ChangeFromDiscoverToSearch();
			}
			
			Game.ExploreView.PlaySoundComplete();
			AnimationSequence.Add(Game.PeopleView.RefreshDelay());
			AnimationSequence.Add(Game.ExploreView.RefreshDelay());
		}

		private static void WorkForage(Forage location, List<Person> people)
		{
			// create and apply progress change to forage progress bar
			for(int i = 0; i < people.Count; i++)
			{
				Change newProgress = people[i].FindSkill( SkillType.Forage ).Work();

				// apply change to location progress bar
				location.Amount.Change ( newProgress );
			}

			if(location.HasConsumables())
			{
				ItemAmountModifier newItemAmountModifier = new ItemAmountModifier();
				newItemAmountModifier.Current = -1;

				for(int i = 0; i < people.Count; i++)
				{
					if(location.ItemAmount.IsEmpty())
					{
						break;
					}

					location.ItemAmount.Change(newItemAmountModifier);

					if(location.ItemAmount.Item is Tool)
					{
						people[i].Equip(location.ItemAmount.Item as Tool);

						AnalyticsManager.TaskCompletes((string.IsNullOrEmpty(location.Generated) ?
						              location.Id : location.Generated), "equip", "equip tool");
					}
					else if(location.ItemAmount.Item is Hat)
					{
						people[i].Equip(location.ItemAmount.Item as Hat);
						people[i].Equipment.CanEquipHat = false; // prevent hat being equipped a second time

						AnalyticsManager.TaskCompletes((string.IsNullOrEmpty(location.Generated) ?
						              location.Id : location.Generated), "equip", "equip hat");
					}
					else if(location.ItemAmount.Item is Buff)
					{
						AnalyticsManager.TaskCompletes((string.IsNullOrEmpty(location.Generated) ?
						              location.Id : location.Generated), "consume", "consume buff");

						// add all buff modifiers if any
						Buff buff = location.ItemAmount.Item as Buff;

						foreach(Modifier modifier in buff.Modifiers)
						{
							if(modifier is SkillModifier)
							{
								people[i].Add(modifier as SkillModifier);
							}
							else if(modifier is EnergyModifier)
							{
								people[i].Add(modifier as EnergyModifier);
							}
						}
					}
				}
			}
			// if not gaining points but the bar is full, then transfer fuel to main resource
			else if(location.Amount.IsFull())
			{
				Change newChange = new Change();
				newChange.current = location.ItemAmount.ToParticle().Inverse.current;

				Change extraChange = location.ItemAmount.Change( newChange );
				
				location.ItemAmount.Item.Change(extraChange, ResourceChangeType.Gain);

				// unlock resource that is proceeding from foraging for the first time
				if(!location.ItemAmount.Item.Amount.IsEmpty() && location.ItemAmount.Item.IsLocked())
				{
					location.ItemAmount.Item.Unlock();
				}

				AnalyticsManager.TaskCompletes((string.IsNullOrEmpty(location.Generated) ?
				                                location.Id : location.Generated), "forage", "forage complete");
				
				AnimationSequence.Add(Game.CloseToMain());
				AnimationSequence.Add(Game.ForageView.SelectDelay(location));
				AnimationSequence.Add(Game.ForageView.FocusDelay(location));
				AnimationSequence.Add(Game.ForageView.HandleView.RefreshDelay(0, 0.5f));
				
				ResourceView view = Game.ResourcesView.GetView(location.ItemAmount.Item as Resource);
				if(view != null && view.AnimationTarget != null)
				{
					AnimationSequence.AnimateIcon(location.ItemAmount.Item,
					                              Game.ForageView.HandleView.AnimationTarget,
					                              view.AnimationTarget,
					                              5, 0.8f, loop:true);
				}
				
				// handle burning
				AnimationSequence.Add(Game.ForageView.BurnDelay(0, 0, 0.4f));
				AnimationSequence.Add(Game.ForageView.CloseHandleForBurn(0, 0.4f));
			}

			AfterWork(location, people);
			
			// check if consumable goes down to zero to remove related objects
			if(location.HasConsumables() && location.ItemAmount.IsEmpty() && location.ItemAmount.Item is Buff)
			{
				// check for achievement representative of consumable
				if(!string.IsNullOrEmpty(location.ItemAmount.Item.Generated))
				{
					if(location.ItemAmount.Item.Generated == "pearl")
					{
						AchievementManager.TriggerEvent(EventTrigger.CONSUME_PEARL);
					}
					else
					{
						AchievementManager.TriggerEvent(EventTrigger.HEAL);
					}
				}

				// use item amount removal method so that it removes what it needs
				Collection.RemoveObject(location.ItemAmount.Item);
				Collection.RemoveObject(location);
				
				AnimationSequence.Add(Game.BuildView.RefreshDelay());
			}
			
			Game.ForageView.PlaySoundComplete();
			AnimationSequence.Add(Game.PeopleView.RefreshDelay(0.1f));
			AnimationSequence.Add(Game.ForageView.RefreshDelay(0.1f));
		}

		private static void WorkBuild(Build location, List<Person> people)
		{
			for(int i = 0; i < people.Count; i++)
			{
				Change newProgress = people[i].FindSkill( SkillType.Build ).Work();

				// apply change to build progress bar
				location.Amount.Change ( newProgress );
			}

			// if fully built, then sync with tier
			if(location.Amount.IsFull())
			{
				AnalyticsManager.TaskCompletes((string.IsNullOrEmpty(location.Generated) ?
				                                location.Id : location.Generated), "build", "build complete");
				AchievementManager.TriggerEvent(EventTrigger.COMPLETE_BUILD, location.Group);

				if(location.Tier.Category == BuildCategory.Tool)
				{
					AchievementManager.TriggerEvent(EventTrigger.BUILD_TOOL);
				}

				if(string.IsNullOrEmpty(location.Generated))
				{
					AnalyticsManager.SendEvent("building_built", new Dictionary<string, object>()
					{
						{ "building_id", location.Id },
						{ "is_upgraded", location.Tier.Level > 1 } // true means that it is considered upgraded
					});
				}

				if(location.Tier.Visible)
				{
					AnimationSequence.Add(Game.BuildView.HandleView.RefreshDelay(0, 1));
					AnimationSequence.Add(Game.BuildView.BurnDelay(0, 0, 0.5f));
					AnimationSequence.Add(Game.BuildView.CloseHandleForBurn(0, 0.2f));
					AnimationSequence.Add(Game.CampView.RefreshDelay());
					AnimationSequence.Wait(1);
				}
				else
				{
					AnimationSequence.Add(Game.BuildView.HandleView.RefreshDelay(0, 1));
					AnimationSequence.Add(Game.BuildView.BurnDelay(0, 0, 0.5f));
					AnimationSequence.Add(Game.BuildView.CloseHandleForBurn(0, 0.5f));
					AnimationSequence.Wait(0.5f);
				}
			}

			AfterWork(location, people);

			// section for removing
			if(location.Amount.IsFull())
			{
				// remove blueprints that can not be upgraded
				if(location.Tier.Category == BuildCategory.Blueprints)
				{
					Collection.RemoveObject(location);
				}

				// remove parts that have been used on other locations
				if(location.Tier.Category == BuildCategory.Parts)
				{
					Collection.RemoveObject(location);
				}
			}
			
			Game.BuildView.PlaySoundComplete();
			
			// close the build menu to signify the end of turning sequence
			AnimationSequence.Add(Game.CloseToMain());
			
			AnimationSequence.Add(Game.PeopleView.RefreshDelay(0.1f));
			AnimationSequence.Add(Game.BuildView.RefreshDelay(0.1f));
		}

		public static void Upgrade(Location fromLocation, Location toLocation)
		{
			if(fromLocation.GetType() != toLocation.GetType())
			{
				return ;
			}
			
			if(fromLocation is Build && toLocation is Build)
			{
				Build fromBuild = fromLocation as Build;
				Build toBuild = toLocation as Build;

				fromBuild.Lock();	// lock build
				toBuild.Unlock();	// unlock build

				// should have locations, but just incase
				if(fromBuild != null && toBuild != null)
				{
					toBuild.CreationTime = fromBuild.CreationTime;
				}

				// redirect user to the upgrade location
				// if it already displayed, otherwise let it close
				if(Game.BuildView.CurrentModel == fromBuild)
				{
					AnimationSequence.Add(Game.BuildView.UpgradeSwitchDelay(toBuild));
				}
				
				AchievementManager.TriggerEvent(EventTrigger.UPGRADE, toBuild.Group);
				AnimationSequence.Add(Game.BuildView.RefreshDelay());
			}
			else if(fromLocation is Labor && toLocation is Labor)
			{
				Labor fromLabor = fromLocation as Labor;
				Labor toLabor = toLocation as Labor;
				
				// find original labor assignments
				List<Person> assigned = null;
				if(fromLabor != null && fromLabor.Assignment != null && fromLabor.Assignment.People != null)
				{
					assigned = fromLabor.Assignment.People.ToList();
				}

				// remove assignments
				if(assigned != null)
				{
					for(int i = 0; i < assigned.Count; i++)
					{
						DriftwoodIsland.Data.Work.Remove(fromLabor, assigned[i]);
					}
				}
				
				DriftwoodIsland.Data.Work.RemovePermanent(fromLabor);

				fromLabor.Lock();	// lock current labor
				toLabor.Unlock();	// unlock upgraded labor

				// should have locations, but just incase
				if(fromLabor != null && toLabor != null)
				{
					toLabor.CreationTime = fromLabor.CreationTime;
				}
				
				DriftwoodIsland.Data.Work.AddPermanent(toLabor);
				
				// reassign back to upgraded labor
				if(assigned != null)
				{
					for(int i = 0; i < assigned.Count; i++)
					{
						DriftwoodIsland.Data.Work.Add(toLabor, assigned[i]);
					}
				}

				// select more upgraded version
				if(Game.LaborView.CurrentModel == fromLabor)
				{
					Game.LaborView.Select(toLabor);
					Game.LaborView.Focus(Game.LaborView.CurrentView);
				}
				
				AnimationSequence.Add(Game.LaborView.RefreshDelay());
			}
		}

		public static void Search(Explore location, List<Person> people)
		{
			Search search = location.Search;

			// gem or part added to amount gained at the end
			double hours = search.Duration.Countdown().TotalHours;
			List<ItemModifier> gained = new List<ItemModifier>();
			
			//
			//
			// begin checking to see if gem or part are found
			//
			//
			ItemAmount partialPart = null;

			// check if anyone found a part
			int remaining = people.Count;
			while(partialPart == null && remaining-- > 0)
			{
				partialPart = PartialSearch(search);
			}

			// check if current sequence found a part
			if(partialPart != null)
			{
				// create new value change to remove parts found earlier sequence
				Change valueChange = new Change();
				valueChange.current = -1;
				
				// save the change value for after location amount gets added
				valueChange = partialPart.Change(valueChange);
				
				// update location based on what was found
				ItemModifier itemModifier = new ItemModifier();
				itemModifier.Item = partialPart.Item;
				
				// apply change
				itemModifier.Change(valueChange);
				
				// add change to gained list for the popup
				gained.Add (itemModifier);
				
				AnalyticsManager.TaskCompletes(location.Id, "explore_search", "parts found");
			}
			// otherwise return base resource or gem
			else
			{
				// chance of finding a gem
				float gem_chance = Mathf.Clamp(0.01f + 0.01f * (float)hours, 0.01f, 0.3f);
				
				// look for resource
				Resource gem = Collection.GetObject<Resource>("resource_gem");

				// seperate checks if is gem or regular resource
				if(UnityEngine.Random.value < gem_chance)
				{
					ItemModifier itemModifier = new ItemModifier();
					itemModifier.Item = gem;

					// roll for gem amount
					itemModifier.Current = Mathf.Ceil( 10 * UnityEngine.Random.Range(0.6f, 1.4f) );
					
					// add change to gained list for the popup
					gained.Add (itemModifier);

					AnalyticsManager.TaskCompletes(location.Id, "explore_search", "gems found", (int) itemModifier.Current);
				}
				else
				{
					// base search gain
					float baseGain = 1;
					
					// separate gems from rest of resources
					List<Resource> resources = Collection.GetGroup<Resource>("resource").ToList();
					resources.Remove(gem);

					// remove sealed
					for(int i = resources.Count - 1; i >= 0; i--)
					{
						Resource resource = resources[i];

						if(resource.IsSealed())
						{
							resources.Remove(resource);
							continue;
						}
					}
					
					if(hours > 1)
					{
						baseGain = Mathf.Pow((float)hours, 0.4f);
					}
					
					// random number of resources to search, usually 1 but may be 2
					int randomLimit = Mathf.Min(2, resources.Count);

					// +1 to base gain if there is only one resource left
					// prevent player from running out of resource
					baseGain *= (randomLimit < 2 ? 2 : 1);

					while(randomLimit-- > 0)
					{
						ItemModifier itemModifier = new ItemModifier();
						
						// randomly pick a resource to search with special chances
						int randomResource = UnityEngine.Random.Range(0, resources.Count);
						Resource selectedResource = resources[randomResource];
						
						// remove resource from queue,
						// so that resource doesn't get searched again
						resources.RemoveAt(randomResource);
	
						itemModifier.Item = selectedResource;
						
						// max is divided by 50 to calculate a reasonable choice of randomness
						// it create wide enough range of numbers 
						itemModifier.Current = Mathf.Ceil( baseGain * selectedResource.Amount.Max * UnityEngine.Random.Range(0.02f, 0.05f) * UnityEngine.Random.Range(0.6f, 1.4f) );
						
						// add change to gained list for the popup
						gained.Add (itemModifier);
					}
					
					AnalyticsManager.TaskCompletes(location.Id, "explore_search", "resources found");
				}
			}
			
			//
			//
			// end checking to, see if gem or part are found
			//
			//
			
			bool anyParts = false;
			foreach(ItemModifier itemModifier in gained)
			{
				if(itemModifier.Item is Part)
				{
					anyParts = true;
					break;
				}
			}
			
			//
			//
			// begin story creating for search gain
			//
			//
			Story searchStory = new Story();
			searchStory.Lock = new Lock();
			searchStory.Id = string.Format("story_part_{0}", Guid.NewGuid ());
			searchStory.CreationTime = Hourglass.ProjectedNow;
			searchStory.Group = "story"; // set group,  go to top for link
			searchStory.People = people.ToList();
			searchStory.Location = location;
			searchStory.IsNew = true;
			
			// build the story text from
			// find parts and gain description
			
			// loop to form the story content
			string found = "You have found some parts. Maybe you can build something now!";
			string lost = "You have found no parts, just some resources. Keep on trying!";
			
			string story = string.Format(
				"" +
				"<story id=\"{0}\"><description>{1}</description>\\n",
				searchStory.Id,
				anyParts ? found : lost); // build the story based on findings

			foreach(ItemModifier itemModifier in gained)
			{
				story += string.Format(""+
					"<textBlock background=\"true\">\n" +
					"\t\t\t\t\t\t\t\t\t<description>+{0}</description>\n" +
					"\t\t\t\t\t\t\t\t\t<image type=\"icon\" id=\"{1}\" />\n" +
					"\t\t\t\t\t\t\t\t</textBlock>", itemModifier.Current, itemModifier.Item.Id);
			}

			story += "<choice id=\"next\">\n" +
				"\t\t\t\t\t\t<title>Okay</title>\n" +
				"\t\t\t\t\t\t<gain>";

			foreach(ItemModifier itemModifier in gained)
			{
				story += string.Format(""+
					"<itemModifier id=\"{0}\" current=\"{1}\" />", itemModifier.Item.Id, itemModifier.Current);
			}

			story += "</gain></choice></story>";

			searchStory.Telling = story;
			searchStory.Content = story;
			searchStory.Generated = "search"; // tells game engine to add to dynamic section of telling, do not add to story db
			
			Collection.AddStory(searchStory.Id, searchStory);
		}

		private static ItemAmount PartialSearch(Search search)
		{
			// get a random value between index random look up table
			float roll = UnityEngine.Random.value;

			// search options
			float min = 0;
			float max = 0;

			// loop over search parts list until roll is within range
			for(int i = 0; i < search.Parts.Count; i++)
			{
				min = max;
				max = min + search.Parts[i].Chance;

				// check if roll was within bounds
				if(roll >= min && roll <= max)
				{
					// check bounds
					// part was rolled, check if already added
					if(!search.Parts[i].IsEmpty())
					{
						return search.Parts[i];
					}
				}
			}

			return null;
		}
	}
}
