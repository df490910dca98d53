/*
 * Turns the current story node into a playable fight and runs its rounds. Interpret reads the win
 * and lose stories, the enemy, the location and the non-null people. It creates attack and escape
 * choices, saves the node, and queues a page action that raises onFightStart with the new fight.
 * Start records total fighter health and attack. Each Attack round compares a random roll with the
 * enemy's Roll, damages either side, and reports whether the enemy is dead or every fighter is
 * empty. SendEvent reports the outcome to analytics using the totals from Start, so those totals
 * stay zero unless Start ran first.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using UnityEngine;
using DriftwoodIsland.Data;

namespace DriftwoodIsland
{
	public class Fight
	{
		public StoryReader storyReader;
		public XmlNode telling;
		public XmlNode win;
		public XmlNode lose;
		public StoryChoice attack;
		public StoryChoice escape;
		public Enemy enemy;
		public List<Person> people;
		public Location location;
		public string uid;
		private float totalHealth;
		private float totalAttack;

		public static FightEvent onFightStart = new FightEvent();

		public static void Interpret(StoryReader reader, StoryWriter writer, ChoiceHandler handler)
		{
			Fight fight = new Fight();
			fight.storyReader = reader;
			fight.telling = reader.telling;
			fight.win = fight.telling.SelectSingleNode("win/story");
			fight.lose = fight.telling.SelectSingleNode("lose/story");
			fight.location = reader.story.Location;
			// FindAll builds a new list without nulls, so later reassignments of people never
			// alter the story's own list; a null People list gives an empty fight roster.
			fight.people = reader.story.People != null ? reader.story.People.FindAll(x => x != null) : new List<Person>();
			fight.uid = reader.story.Id;
			fight.enemy = Enemy.Create(fight.telling);
			fight.attack = handler.Create(Title(fight.telling, "attack"), ChoiceType.Fight);
			fight.escape = handler.Create(Title(fight.telling, "escape"), ChoiceType.Escape);

			reader.Save(fight.telling);
			writer.PageQueue.Enqueue(() => { onFightStart.Invoke(fight); });
		}

		/// <summary>
		/// The named child element must exist; its text is used unless an i18n attribute parses to
		/// a positive integer, in which case that localization key is looked up instead.
		/// </summary>
		static string Title(XmlNode telling, string name)
		{
			XmlNode node = telling.SelectSingleNode(name);
			int i18n = 0;
			if (node.Attributes["i18n"] != null) int.TryParse(node.Attributes["i18n"].Value, out i18n);
			return i18n > 0 ? Localization.Get(i18n) : node.InnerText;
		}
		
		public FightState Start ()
		{
			FightState state = new FightState();
	
			// RollForPeople also removes duplicate people, so the following Distinct finds none
			// left.
			state.enemySkill = RollForEnemies();
			state.peopleSkill = RollForPeople();

			// remove duplicates
			people = this.people.Distinct().ToList();
			
			totalHealth = 0;
			totalAttack = 0;
			foreach (Person person in this.people)
			{
				// Unlike RollForPeople, these totals include fighters whose energy is already
				// empty.
				totalAttack += person.FindSkill(SkillType.Fight).Current;
				totalHealth += person.Energy.Current;
			}
			
			return state;
		}
		public FightState Attack ()
		{
			FightState state = new FightState();

			state.enemySkill = RollForEnemies();
			state.peopleSkill = RollForPeople();

			state.roll = UnityEngine.Random.value;
			// UnityEngine.Random.value lies in 0..1, so with enemy.Roll 0.3 the people win about
			// 70% of attacks and the enemy wins the rest.
			state.attackPeopleWin = state.roll > enemy.Roll;
			state.attackEnemyWin = state.attackPeopleWin == false;
			
			if( state.attackPeopleWin == true)
			{
				EnergyModifier damage = new EnergyModifier();
				// The enemy loses the summed fight skill of every fighter with energy left.
				damage.Current = -state.peopleSkill;
				enemy.TakeDamage(damage);
			}
			else
			{
				EnergyModifier energyModifier = new EnergyModifier();
				// Each living fighter loses the enemy's power, but never less than 1: power 0.4
				// costs 1 energy, power 3 costs 3.
				energyModifier.Current = -Mathf.Max(state.enemySkill, 1f);
				foreach(Person person in this.people)
				{
					if(person.Energy.IsEmpty() == false )
					{
						person.Add(energyModifier);
					}
				}
			}
			state.fightPeopleWin = enemy.Dead;
			// The enemy wins only when every fighter is empty, and also when there are no fighters
			// at all.
			state.fightEnemyWin = true;
			foreach (Person person in this.people)
			{
				if(person.Energy.IsEmpty() == false )
				{
					state.fightEnemyWin = false;
					break;
				}
			}

			// The story node is saved after every round.
			storyReader.Save(this.telling);
			
			return state;
		}
		public void SendEvent(bool ESCAPE, bool WIN)
		{
			int totalSurvivors = 0;
			// Survivors are counted over every unsealed person in the "person" group, not only the
			// fighters.
			List<Person> characters = Collection.GetGroup<Person>("person");
			foreach (Person person in characters)
			{
				if(person.IsSealed() == false )
				{
					totalSurvivors += 1;
				}
			}
			
			// The empty catch drops any exception here, so a failed analytics report never
			// interrupts the fight's end.
			try
			{
				Dictionary<string, object> parameters = new Dictionary<string, object>()
				{
					{"enemy_id",  enemy.person.Id}
					, {"enemy_attack", Mathf.Max(enemy.Power, 1) }
					, {"enemy_health", enemy.energy.Max }
					, {"fighter_count", people.Count }
					, {"total_fighter_health", Mathf.RoundToInt(totalHealth) }
					, {"total_fighter_attack", Mathf.RoundToInt(totalAttack) }
					, {"fight_outcome", ESCAPE ? "escape" : (WIN ? "win" : "lose") }
					, {"total_survivor_count", totalSurvivors}
					, {"enemy_hit_chance", (int)(enemy.Roll * 100) }
				};
				
				//add optional fields (because some events may not have all the info available.)
				if (enemy.level > 0)
				{
					// A non-positive level or tier is sent as null, so the fight_level and
					// fight_tier keys are always present.
					parameters.Add("fight_level", enemy.level);
				}
				else
				{
					parameters.Add("fight_level", null);
				}
				if (enemy.tier > 0)
				{
					parameters.Add("fight_tier", enemy.tier);
				}
				else
				{
					parameters.Add("fight_tier", null);
				}
				
				AnalyticsManager.SendEvent("fight_end", parameters);
			}
			catch
			{
			}
		}  

		private float RollForEnemies ()
		{
			// Enemy damage has no random part; it is always the enemy's Power.
			return enemy.Power;
		}
		private float RollForPeople ()
		{
			float currentValue = 0f;
			people =  this.people.Distinct().ToList();
			for(int i = 0; i < people.Count; i++)
			{
				Person person = people[i];
				if(person.Energy.IsEmpty() == false)
				{
					currentValue += person.FindSkill(SkillType.Fight).Current;
				}
			}
			return currentValue;
		}
	}
	public class StoryEvent : UnityEngine.Events.UnityEvent<DriftwoodIsland.Data.Story>
	{
	}
	
	public class FightStateEvent : UnityEngine.Events.UnityEvent<FightState >
	{
	}
	public class FightEvent : UnityEngine.Events.UnityEvent<Fight >
	{
	}
	/// <summary>
	/// Result of one Start or Attack call. After Attack the two attack flags are always opposite,
	/// while Start leaves every flag false.
	/// </summary>
	public struct FightState
	{
		public float enemySkill;
		public float peopleSkill;
		public float roll;
		public bool attackPeopleWin;
		public bool attackEnemyWin;
		public bool fightPeopleWin;
		public bool fightEnemyWin;
	}
	public class EnemyEvent : UnityEngine.Events.UnityEvent<Enemy >
	{
	}
}
