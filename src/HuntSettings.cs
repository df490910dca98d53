/*
 * Serializable tuning data for hunts: timers, coefficients for enemy energy and fight skill,
 * chance bands, reward groups, premade fights and the enemy spawn table. AllEnemies merges the
 * base and addon spawn lists once, drops ids that Collection cannot resolve, sorts by Cid and
 * caches the result. RandomEnemy draws a weighted enemy among those whose level range contains the
 * given level. Create returns a matching premade fight, or splits two random rolls into energy,
 * fight skill and chance values computed by the private formulas.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

using DriftwoodIsland.Logic;
using DriftwoodIsland.Data;

[System.Serializable]
public class HuntSettings {
	
	/// <summary>
	/// CalculateChance returns this value only when chanceBorders is empty. MIN_CHANCE scales each
	/// band, and MAX_CHANCE is returned for rolls past the last border.
	/// </summary>
	private const float DEFAULT_CHANCE = 50;
	private const float MIN_CHANCE = 10;
	private const float MAX_CHANCE = 90;
	
	// --------------------------------------------------
	// public
	
	// serialization
	public float hZero = 100;
	public float hSFactor = 1.5f;
	public float hSteep = 40;
	public float hRoll = 2;
	
	public float fZero = 15;
	public float fSFactor = 0.01f;
	public float fSteep = 9;
	public float fRoll = 0.9f;
	
	public float rushCost = 50;
	
	// hunt time
	public int _huntDuration = 21600; // 6 hours
	public TimeSpan HuntDuration {
		get {
			return TimeSpan.FromSeconds(_huntDuration);
		}
	}
	
	public int _huntCooldown = 10800; // 3 hours
	public TimeSpan HuntCooldown {
		get {
			return TimeSpan.FromSeconds(_huntCooldown);
		}
	}
	
	public int ScalingLevelCap = 100;
	/// <summary>
	/// These are ascending band edges for CalculateChance. Nine edges make eight bands, and the
	/// last edge is where the flat maximum starts.
	/// </summary>
	public List<float> chanceBorders = new List<float>() { 
		0, 3, 7, 10, 27, 44, 70, 80, 90
	};
	
	/// <summary>
	/// This list is indexed by tier minus one, so with these three entries tier must be 1 to 3.
	/// </summary>
	public List<float> tierCoef = new List<float>() {
		1, 1.5f, 2
	};
	
	/// <summary>
	/// There are three reward groups, holding one, two and five items respectively.
	/// </summary>
	public List<StoryReward> Reward = new List<StoryReward>() {
		new StoryReward() {
		Rewards = new List<StoryRewardItem>() {
			new StoryRewardItem() {
				Type = HuntRewardType.Resource,
				Chance = 10,
				Amount = 10,
			}
		}	
		},

		new StoryReward() {
		Rewards = new List<StoryRewardItem>() {
				new StoryRewardItem() {
				Type = HuntRewardType.Resource,
				Chance = 10,
				Amount = 10,
			},

			new StoryRewardItem() {
				Type = HuntRewardType.Potion,
				Chance = 10,
				Amount = 10,
			}
		}	
		},	
		new StoryReward() {
		Rewards = new List<StoryRewardItem>() {
				new StoryRewardItem() {
				Type = HuntRewardType.Essence,
				Chance = 10,
				Amount = 10,
			},

			new StoryRewardItem() {
				Type = HuntRewardType.Potion,
				Chance = 10,
				Amount = 10,
			},

			new StoryRewardItem() {
				Type = HuntRewardType.Pearl,
				Chance = 10,
				Amount = 10,
			},
				new StoryRewardItem() {
				Type = HuntRewardType.Part,
				Chance = 10,
				Amount = 10,
			},

			new StoryRewardItem() {
				Type = HuntRewardType.Gem,
				Chance = 10,
				Amount = 10,
			},

		}	
		}	
	};
	
	public List<EnemySettings> PremadeFights = new List<EnemySettings>() {
		new EnemySettings(){
			EnergyCurrent = 50, EnergyMax = 50,
			FightSkillCurrent = 1, FightSkillMax = 1,
			Level = 1, Tier = 1, Chance = 10,
		}
	};
	
	public List<EnemySpawn> Enemies = new List<EnemySpawn>() {
		new EnemySpawn() {
			// MaxLevel is int.MaxValue for every entry here, so only MinLevel limits which levels
			// can spawn an enemy.
			MinLevel = 1, MaxLevel = int.MaxValue,
			Id = "hunt_gremlin",
			Uid = 0, Cid = 0, Version = 0
		},

		new EnemySpawn() {
			MinLevel = 1, MaxLevel = int.MaxValue,
			Id = "hunt_monkey",
			Uid = 1
		},

		new EnemySpawn() {
			MinLevel = 1, MaxLevel = int.MaxValue,
			Id = "hunt_treant",
			Uid = 2
		},
		new EnemySpawn() {
			MinLevel = 1, MaxLevel = int.MaxValue,
			Id = "hunt_zombie",
			Uid = 3
		},
		
		new EnemySpawn() {
			MinLevel = 2, MaxLevel = int.MaxValue,
			Id = "hunt_clown",
			Uid = 4
		},

		new EnemySpawn() {
			MinLevel = 2, MaxLevel = int.MaxValue,
			Id = "hunt_imp",
			Uid = 5
		},

		new EnemySpawn() {
			MinLevel = 2, MaxLevel = int.MaxValue,
			Id = "hunt_wraith",
			Uid = 6
		},

		new EnemySpawn() {
			MinLevel = 3, MaxLevel = int.MaxValue,
			Id = "hunt_ktroll",
			Uid = 7
		},

		new EnemySpawn() {
			MinLevel = 3, MaxLevel = int.MaxValue,
			Id = "hunt_swampthing",
			Uid = 8
		},

		new EnemySpawn() {
			MinLevel = 4, MaxLevel = int.MaxValue,
			Id = "hunt_maneatingplant",
			Uid = 9
		},

		new EnemySpawn() {
			MinLevel = 4, MaxLevel = int.MaxValue,
			Id = "hunt_bee",
			Uid = 10
		},

		new EnemySpawn() {
			MinLevel = 5, MaxLevel = int.MaxValue,
			Id = "hunt_witch",
			Uid = 11
		},

		new EnemySpawn() {
			MinLevel = 5, MaxLevel = int.MaxValue,
			Id = "hunt_thunderbird",
			Uid = 12
		},
		new EnemySpawn() {
			MinLevel = 6, MaxLevel = int.MaxValue,
			Id = "hunt_kitten",
			Uid = 13
		},
		new EnemySpawn() {
			MinLevel = 7, MaxLevel = int.MaxValue,
			Id = "hunt_golem",
			Uid = 14
		},
		
		new EnemySpawn() {
			MinLevel = 14, MaxLevel = int.MaxValue,
			Id = "hunt_cerberus",
			Uid = 15
		},
		new EnemySpawn() {
			MinLevel = 14, MaxLevel = int.MaxValue,
			Id = "hunt_mothman",
			Uid = 16
		},
		
		new EnemySpawn() {
			MinLevel = 15, MaxLevel = int.MaxValue,
			Id = "hunt_grouch",
			Uid = 17
		},
		new EnemySpawn() {
			MinLevel = 15, MaxLevel = int.MaxValue,
			Id = "hunt_yeti",
			Uid = 18
		},
		
		new EnemySpawn() {
			MinLevel = 20, MaxLevel = int.MaxValue,
			Id = "hunt_krampus",
			Uid = 19
		},
			new EnemySpawn() {
			MinLevel = 20, MaxLevel = int.MaxValue,
			Id = "hunt_mammoth",
			Uid = 20
		},
		
		new EnemySpawn() {
			MinLevel = 25, MaxLevel = int.MaxValue,
			Id = "hunt_eye",
			Uid = 21
		},
			new EnemySpawn() {
			MinLevel = 25, MaxLevel = int.MaxValue,
			Id = "hunt_tiger",
			Uid = 22
		},
		
		new EnemySpawn() {
			MinLevel = 30, MaxLevel = int.MaxValue,
			Id = "hunt_goldhorn",
			Uid = 23
		},
		new EnemySpawn() {
			MinLevel = 30, MaxLevel = int.MaxValue,
			Id = "hunt_jackalope",
			Uid = 24
		},
		
		new EnemySpawn() {
			MinLevel = 40, MaxLevel = int.MaxValue,
			Id = "hunt_chupacabra",
			Uid = 25
		},

		new EnemySpawn() {
			MinLevel = 75, MaxLevel = int.MaxValue,
			Id = "hunt_dworm",
			Uid = 26
		},
		
		new EnemySpawn() {
			MinLevel = 80, MaxLevel = int.MaxValue,
			Id = "hunt_bigfoot",
			Uid = 27
		},
		new EnemySpawn() {
			MinLevel = 80, MaxLevel = int.MaxValue,
			Id = "hunt_loch",
			Uid = 28
		},

		new EnemySpawn() {
			MinLevel = 100, MaxLevel = int.MaxValue,
			Id = "hunt_jersey",
			Uid = 29
		},
	};
	
	public List<EnemySpawn> EnemiesAddonOne = new List<EnemySpawn>() {};
	public List<EnemySpawn> EnemiesAddonTwo = new List<EnemySpawn>() {};
	public List<EnemySpawn> EnemiesAddonThree = new List<EnemySpawn>() {};
	public List<EnemySpawn> EnemiesAddonFour = new List<EnemySpawn>() {};
	
	
	public List<EnemySpawn> AllEnemies {
		get {
			// The cache is built on first access. Later edits to the source lists do not reach the
			// cached list.
			SetAllEnemies();
			return _allEnemies;
		}
	}
	
	public void SetAllEnemies() {
		if (_allEnemies == null) {
			_allEnemies = new List<EnemySpawn>();
			_allEnemies.AddRange(Enemies);
			if (EnemiesAddonOne != null) {
				_allEnemies.AddRange(EnemiesAddonOne);
			}
			if (EnemiesAddonTwo != null) {
				_allEnemies.AddRange(EnemiesAddonTwo);
			}
			if (EnemiesAddonThree != null) {
				_allEnemies.AddRange(EnemiesAddonThree);
			}
			if (EnemiesAddonFour != null) {
				_allEnemies.AddRange(EnemiesAddonFour);
			}
			
			// The loop walks backwards so that RemoveAt does not shift entries still to be
			// checked.
			for (int i = _allEnemies.Count - 1; i >= 0; i--) {
				EnemySpawn enemy = _allEnemies[i];
				Base obj = Collection.GetObject(enemy.Id);
				if (obj == null) {
					_allEnemies.RemoveAt(i);
				}
			}
			
			
			// OrderBy is stable, so entries sharing a Cid keep their merge order. AllEnemies[0] is
			// therefore the lowest Cid.
			_allEnemies = _allEnemies.OrderBy(x => x.Cid).ToList();
		}
	}
	
	
	public EnemySpawn RandomEnemy(int level) {
		// Chance values are summed as ints, and each eligible enemy gets a slice of 0 to 1
		// proportional to its Chance. Example: chances 10 and 30 give slices 0 to 0.25 and 0.25 to
		// 1, so a roll of 0.3 picks the second.
		List<EnemySpawn> spawn = AllEnemies.FindAll(x => x.MinLevel <= level && level <= x.MaxLevel );
		int totalChances = 0;
		spawn.ForEach(item => { totalChances += item.Chance; });
		
		float min = 0;
		float max = 0;
		float roll = UnityEngine.Random.value;
		
		// This is the fallback when no slice contains the roll, for example when no enemy is
		// eligible for the level. It needs AllEnemies to be non-empty.
		EnemySpawn selection = AllEnemies[0];
		
		foreach (EnemySpawn enemy in spawn) {
			min = max;
			max = min + (float)enemy.Chance / (float)totalChances;
			
			if (min <= roll && roll <= max) {
				selection = enemy;
				break;
			}
		}
		return selection;
	}
	
	public EnemySettings Create(int tier, int level) {
		// A premade fight whose Tier and Level both match wins over the random formulas.
		foreach (var premade in PremadeFights) {
			if (premade.Tier == tier && premade.Level == level) {
				return premade;
			}
		}
		
		float chanceRoll = UnityEngine.Random.Range(0, 100f);
		float skillRoll = UnityEngine.Random.Range(0, 100f);

		// The two rolls cut 0 to 100 into three parts that sum to 100. Example: rolls 30 and 70
		// give a chance roll of 30, a fight-skill roll of 30 and an energy roll of 40.
		float statRoll = (100f - Mathf.Max(chanceRoll, skillRoll));
		float maxStatRoll = Mathf.Min(chanceRoll, skillRoll);
		float minStatRoll = Mathf.Max(chanceRoll, skillRoll) - Mathf.Min(chanceRoll, skillRoll);
		
		float energy;
		float skill;

		return new EnemySettings()
		{
			EnergyCurrent = (energy = CalculateEnergy(tier, level, minStatRoll)), EnergyMax = energy,
			FightSkillCurrent = (skill = CalculateFightSkill(tier, level, maxStatRoll)), FightSkillMax = skill,
			Chance = CalculateChance(statRoll),

			Tier = tier, Level = level,
		};
	}


	float CalculateEnergy(int tier, int level, float roll) {
		// The result is hZero plus level times the tier coefficient times hSFactor times (hSteep
		// plus roll times hRoll), rounded. Example with defaults: tier 1, level 10 and roll 40
		// give 100 + 10 x 1 x 1.5 x 120 = 1900.
		return Mathf.Round(hZero + level * tierCoef[tier-1] *hSFactor * (hSteep + roll * hRoll));
	}

	float CalculateFightSkill(int tier, int level, float roll) {
		// This has the same shape as the energy formula, using the f coefficients. Example: tier
		// 2, level 10 and roll 30 give 15 + 10 x 1.5 x 0.01 x 36 = 20.4, rounded to 20.
		return Mathf.Round(fZero + level * tierCoef[tier-1] * fSFactor * (fSteep + roll * fRoll));
	}

	float CalculateChance(float chanceRoll) {
		// The loop finds the band from border i up to, but not including, border i+1 that holds
		// the roll, and scales linearly from 10 x (i+1) toward 10 x (i+2). Example: 30 lies in 27
		// to 44, giving 10 x (5 + 3/17), about 51.8, rounded to 52. Reaching the last index means
		// no band matched, so rolls of 90 or more (statRoll can reach 100) get MAX_CHANCE.
		for (int i=0; i < chanceBorders.Count; i++) {
			if (i < chanceBorders.Count - 1) {
				if (chanceRoll >= chanceBorders[i] && chanceRoll < chanceBorders[i+1]) {
					return Mathf.Round(MIN_CHANCE * (i + 1 + (chanceRoll - chanceBorders[i])/(chanceBorders[i+1] - chanceBorders[i])));
				}
			} else {
				return MAX_CHANCE;
			}
		}
		return DEFAULT_CHANCE;
	}
	
	
	// --------------------------------------------------
	// private
	private List<EnemySpawn> _allEnemies;
}
