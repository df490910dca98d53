using System.Xml;
using UnityEngine;
using DriftwoodIsland.Data;

namespace DriftwoodIsland
{
	/// <summary>
	/// The opponent of a fight: a person of the cookbook with the energy, power and hit chance that the
	/// hunt settings give its tier and level.
	/// </summary>
	public class Enemy
	{
		public Person person;
		public Energy energy;
		public int level;
		public int tier;
		private float power;
		private float roll;

		/// <summary> Fight skill, the energy each of its hits takes. </summary>
		public float Power { get { return power; } }

		/// <summary> Chance (0 to 1) that the enemy wins a round. </summary>
		public float Roll { get { return roll; } }

		public bool Dead { get { return energy.Current <= energy.Min; } }

		public void TakeDamage(EnergyModifier damage)
		{
			energy.RawCurrent = Mathf.Clamp(energy.Current + damage.Current, energy.Min, energy.Max);
		}

		/// <summary>
		/// From a fight node: enemy (a person id; the current hunt's enemy when missing), level and tier.
		/// Energy and fight skill are the enemy's own, else those the hunt settings roll for its tier and
		/// level; energy, skill and chance (percent) attributes override them.
		/// </summary>
		public static Enemy Create(XmlNode node)
		{
			string id = Attribute(node, "enemy", null);
			int level = (int)Attribute(node, "level", 0f);
			int tier = (int)Attribute(node, "tier", 0f);

			HuntState hunt = HuntManager.GetState();
			if (string.IsNullOrEmpty(id) && hunt.Data != null)
			{
				id = hunt.Data.Enemy.Id;
				if (level <= 0) level = hunt.Data.Level;
				if (tier <= 0) tier = hunt.Data.Tier;
			}
			level = Mathf.Max(level, HuntData.MIN_LEVEL);
			tier = Mathf.Clamp(tier, HuntData.MIN_TIER, HuntData.MAX_TIER);

			HuntSettings settings = HuntManager.instance != null ? HuntManager.instance.settings : new HuntSettings();
			EnemySettings stats = settings.Create(tier, level);

			Enemy enemy = new Enemy();
			enemy.person = Collection.GetObject<Person>(id);
			enemy.level = level;
			enemy.tier = tier;

			float energy = stats.EnergyMax;
			float power = stats.FightSkillCurrent;
			if (enemy.person != null && enemy.person.Energy != null && enemy.person.Energy.Max > 0) energy = enemy.person.Energy.Max;
			Skill skill = enemy.person != null ? enemy.person.FindSkill(SkillType.Fight) : null;
			if (skill != null) power = skill.Current;

			enemy.energy = new Energy();
			enemy.energy.Max = Attribute(node, "energy", energy);
			enemy.energy.RawCurrent = enemy.energy.Max;
			enemy.power = Attribute(node, "skill", power);
			enemy.roll = Attribute(node, "chance", stats.Chance) / 100f;
			return enemy;
		}

		static float Attribute(XmlNode node, string name, float fallback)
		{
			float value;
			string text = Attribute(node, name, null);
			return text != null && float.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : fallback;
		}

		static string Attribute(XmlNode node, string name, string fallback)
		{
			if (node == null || node.Attributes == null || node.Attributes[name] == null) return fallback;
			return node.Attributes[name].Value;
		}
	}
}
