/*
 * Generates consumable boost items at runtime and registers them with Collection. GeneratePearl
 * and GenerateHeal each create a Buff with one modifier. Each also creates a Build that produces
 * the Buff for a resource cost, a Forage that hands out one unit of it, and a Want whose XML
 * content unlocks the Forage once the Build is built. The Build is unlocked at once, while the
 * Forage waits for the Want. Costs and yields come from current game state: level, food storage
 * cap, available people's max energy and their top Build skill.
 */
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DriftwoodIsland
{
  /// <summary>
  /// Provides tools to create custom templates for buffs and the buildings that produce them.
  /// </summary>
  public static class BuffTemplates
  {
    /// <summary>
    /// Pearl cost is the level raised to E, times F, then rounded up to a multiple of ROUND_FACTOR
    /// and raised to at least MIN_COST.
    /// </summary>
    private const float F = 0.0010999525f;
    private const float E = 4;
    private const float MIN_COST = 25;
    /// <summary>
    /// Levels above this are clamped before costing, so the pearl cost never exceeds 110000 (100^4
    /// * F is about 109995.25, rounded up).
    /// </summary>
    private const int MAX_LEVEL = 100;
    /// <summary>
    /// These are the bounds of an integer Random.Range, whose upper bound is exclusive, so the
    /// skill gain is 1 or 2.
    /// </summary>
    private const int MIN_SKILL_GAIN = 1;
    private const int MAX_SKILL_GAIN = 3;
    /// <summary>
    /// Costs and heal amounts are rounded up to the next multiple of this, so 41 becomes 50 and 50
    /// stays 50.
    /// </summary>
    private const float ROUND_FACTOR = 10;
    /// <summary>
    /// A Build's Amount.Max is half the top Build skill, rounded up.
    /// </summary>
    private const float SKILL_CAP_MULTIPLIER = 0.5f;
    /// <summary>
    /// Fraction of the average available max energy that each heal type restores.
    /// </summary>
    private const float PILL_EFFECT_STRENGTH = 0.3f;
    private const float MEDICINE_EFFECT_STRENGTH = 0.6f;
    private const float POTION_EFFECT_STRENGTH = 0.8f;
    /// <summary>
    /// Fraction of the food storage capacity that each heal type costs before the random
    /// fluctuation.
    /// </summary>
    private const float PILL_RESOURCE_FACTOR = 0.05f;
    private const float MEDICINE_RESOURCE_FACTOR = 0.12f;
    private const float POTION_RESOURCE_FACTOR = 0.20f;
    /// <summary>
    /// The heal cost is multiplied by a random factor between 0.8 and 1.2, both ends inclusive for
    /// float Random.Range.
    /// </summary>
    private const float COST_FLUCTUATIONS = 0.2f;
    private const string RESOURCE_FOOD = "resource_food";
    private const string RESOURCE_GEM = "resource_gem";
    /// <summary>
    /// Build duration for heal stations only; pearl stations use the effectTime passed from
    /// GeneratePearl.
    /// </summary>
    private const int BUILD_TIME_IN_SECONDS = 3;

   

    /// <summary>
    /// The member name is stored in Generated and built into heal ids, so renaming a member changes
    /// those strings.
    /// </summary>
    public enum HealType
    {
      Pill,
      Medicine,
      Potion
    }

    #region Special Skill

    /// <summary>
    /// Registers a want in the game.
    /// </summary>
    public static void RegisterWant(Buff buff)
    {
      Want want = null;

      // Only pearl buffs hold "pearl" in Generated; heal buffs hold their HealType name, so every
      // other buff takes the heal branch.
      if (buff.Generated == "pearl")
      {
        want = CreatePearlWant(buff);
      }
      else
      {
        want = CreateHealWant(buff);
      }

      Collection.AddWant(want);
    }

    /// <summary>
    /// Creates one pearl set for the given level; if no eligible resource exists it returns before
    /// creating anything, leaving Collection unchanged.
    /// </summary>
    public static void GeneratePearl(int level)
    {
      level = Mathf.Min(level, MAX_LEVEL);
      // Example: level 10 gives 10000 * F, about 11, rounded up to 20 and then raised to MIN_COST
      // 25; level 50 gives about 6874.7, rounded up to 6880.
      float pearlCost = Mathf.Pow(level, E) * F;
      pearlCost = Mathf.Ceil(pearlCost / ROUND_FACTOR) * ROUND_FACTOR;
      pearlCost = Mathf.Max(MIN_COST, pearlCost);
      int skillGain = UnityEngine.Random.Range(MIN_SKILL_GAIN, MAX_SKILL_GAIN);
      // Example: if the top available Build max skill is 15, the cap is ceil(7.5) = 8.
      float skillCap = Mathf.Ceil(SkillCap() * SKILL_CAP_MULTIPLIER);
      int effectTime = MAX_SKILL_GAIN;
      List<SkillType> types = new List<SkillType>
      { SkillType.Build, SkillType.Explore, SkillType.Fight, SkillType.Forage };
      // The skill is picked uniformly from the four types, independently of SkillCap, which always
      // reads Build.
      Data.SkillType pearlType = types[UnityEngine.Random.Range(0, types.Count)];
      // The check runs before any object is created, so a failed pick leaves nothing
      // half-registered.
      Resource resource = GetRandomResource();
      if (resource == null)
      {
        return;
      }

      // Build and Forage ids derive from the buff id, which depends only on level, so two calls
      // with the same level yield the same ids.
      Buff buff = CreatePearlModel(level, pearlType, skillGain);
      Build build = CreateBuffBuild(level, buff, resource, pearlCost, skillCap, effectTime);
      Forage forage = CreateBuffForage(buff);
      // The Build is usable right away; the Forage stays locked until the Want registered below
      // grants it.
      build.Unlock();
      Collection.AddObject(buff);
      Collection.AddObject(build);
      Collection.AddObject(forage);
      RegisterWant(buff);
    }

    /// <summary>
    /// Gem is left out unless includeHardCurrency is set, and sealed resources are always left out;
    /// returns null when nothing qualifies.
    /// </summary>
    private static Resource GetRandomResource(bool includeHardCurrency = false)
    {
      var resources = Collection.GetGroup<Resource>("resource");
      resources = resources.FindAll(x => ((includeHardCurrency || x.Id != RESOURCE_GEM) && !x.IsSealed()));
      if (resources == null || resources.Count == 0)
      {
        return null;
      }

      return resources[UnityEngine.Random.Range(0, resources.Count)];
    }

    /// <summary>
    /// Creates the consumable itself, with an empty Amount, zero Duration and one SkillModifier
    /// granting skillGain.
    /// </summary>
    private static Buff CreatePearlModel(int level, SkillType skillType, int skillGain)
    {
      Buff buff = new Buff();
      buff.Generated = "pearl";
      buff.Lock = new Lock();
      buff.CreationTime = Hourglass.ProjectedNow;
      buff.Id = GetPearlBuffId(level);
      buff.Group = "buff";
      buff.IsNew = true;
      buff.Memory = new List<string>();
      buff.Amount = new Amount();
      buff.Amount.Unlimited = false;
      buff.Amount.Max = 0;
      buff.Amount.RawCurrent = 0;
      buff.Duration = new Duration();
      buff.Duration.Seconds = 0;

      SkillModifier skillModifier = new SkillModifier();
      skillModifier.Type = skillType;
      skillModifier.Current = skillGain;

      buff.Modifiers = new List<Modifier>();
      buff.Modifiers.Add(skillModifier);

      // A SkillType other than these four leaves the icon id empty.
      string iconId = string.Empty;
      switch (skillModifier.Type)
      {
        case SkillType.Build: iconId = "consumables_buffbeadyellow"; break;
        case SkillType.Forage: iconId = "consumables_buffbeadgreen"; break;
        case SkillType.Explore: iconId = "consumables_buffbead_white"; break;
        case SkillType.Fight: iconId = "consumables_buffbeadorange"; break;

      }

      buff.IconInfo = new IconInfo();
      buff.IconInfo.IconId = iconId;
      buff.IconInfo.GroupIconId = "icons_boost_min";
      buff.DescriptionInfo = new DescriptionInfo();

      int title = 0;
      int description = 0;

      // Title and description are localization keys paired per skill; any other skill keeps key 0
      // for both.
      switch (skillModifier.Type)
      {
        case SkillType.Build:
          title = 142;
          description = 147;
          break;
        case SkillType.Explore:
          title = 143;
          description = 148;
          break;
        case SkillType.Fight:
          title = 144;
          description = 149;
          break;
        case SkillType.Forage:
          title = 145;
          description = 150;
          break;
      }

      buff.DescriptionInfo.Title = string.Format("{0}", Localization.Get(title));
      // The description is the localized text followed by the gain, such as the text then "2".
      buff.DescriptionInfo.Description = string.Format("{0} {1}", Localization.Get(description), skillGain);

      return buff;
    }

    /// <summary>
    /// amount becomes the Build's Amount.Max and seconds its build duration; cost is charged in the
    /// single given resource.
    /// </summary>
    private static Build CreateBuffBuild(int level, Buff buff, Resource resource, float cost, float amount, int seconds)
    {
      Build build = new Build();
      build.Generated = buff.Generated;
      build.Lock = new Lock();
      build.CreationTime = Hourglass.ProjectedNow;
      // Yields "build_custom_pearl_buff_" plus the level, the id that the Want's trigger and check
      // elements must match.
      build.Id = GetPearlBuildId(buff.Id);
      build.Group = "build";
      build.IsNew = true;
      build.Memory = new List<string>();
      build.Amount = new Amount();
      build.Amount.Unlimited = false;
      build.Amount.Max = amount;
      build.Amount.RawCurrent = 0;
      build.Duration = new Duration();
      build.Duration.Seconds = seconds;
      build.Cost = new List<ItemAmount>();
      build.Parts = new List<ItemAmount>();

      ItemAmount part = new ItemAmount();
      part.Item = resource;
      part.Unlimited = false;
      part.Max = cost;
      build.Cost.Add(part);

      build.IconInfo = new IconInfo();
      build.IconInfo.IconId = buff.IconInfo.IconId;
      build.IconInfo.GroupIconId = "build";

      // The Build shows the same title and description as the buff.
      build.DescriptionInfo = buff.DescriptionInfo;

      // The tier is hidden and Custom, in the Skill category, at the pearl's level.
      build.Tier = new Tier();
      build.Tier.Id = "build_pearl";
      build.Tier.Visible = false;
      build.Tier.Type = BuildType.Custom;
      build.Tier.Category = BuildCategory.Skill;
      build.Tier.Level = level;

      return build;
    }

    /// <summary>
    /// The Forage yields exactly one unit of the buff, while its own Amount is unlimited.
    /// </summary>
    private static Forage CreateBuffForage(Buff buff)
    {
      Forage forage = new Forage();
      forage.Generated = buff.Generated;
      forage.Lock = new Lock();
      forage.CreationTime = Hourglass.ProjectedNow;
      forage.Id = GetPearlForageId(buff.Id);
      forage.Group = "forage";
      forage.IsNew = true;
      forage.Memory = new List<string>();
      forage.Amount = new Amount();
      forage.Amount.Unlimited = true;
      forage.Duration = new Duration();
      forage.Duration.Seconds = 0;
      forage.IconInfo = buff.IconInfo;
      forage.DescriptionInfo = buff.DescriptionInfo;
      forage.ItemAmount = new ItemAmount();
      forage.ItemAmount.Item = buff;
      forage.ItemAmount.Max = 1;
      forage.ItemAmount.RawCurrent = 1;

      return forage;
    }

    /// <summary>
    /// The Want content triggers on the pearl Build, checks that it is built, and gains an unlock
    /// of the pearl Forage. Its ids are rebuilt with the same key functions, so they must stay in
    /// step with CreateBuffBuild and CreateBuffForage.
    /// </summary>
    private static Want CreatePearlWant(Buff buff)
    {
      Want want = new Want();
      want.Generated = buff.Generated;
      want.Lock = new Lock();
      want.CreationTime = Hourglass.ProjectedNow;
      want.Id = string.Format("want_pearl_{0}", buff.Id);
      want.Group = "want";
      want.IsNew = true;
      want.Memory = new List<string>();
      want.Amount = new Amount();
      want.Amount.Max = 1;
      want.Amount.RawCurrent = 1;
      want.Amount.Min = 0;
      want.Amount.Unlimited = false;

      want.Content = string.Format(
        @"<want id=""gain_{0}"">
				<trigger>
				<one id=""{1}""/>
				</trigger>
				<check>
				<locationBuilt>
				<one id=""{1}""/>
				</locationBuilt>
				</check>
				<gain>
				<unlock>
				<one id=""{2}"" />
				</unlock>
				</gain>
				</want>",
        buff.Id,
        GetPearlBuildId(buff.Id), 
        GetPearlForageId(buff.Id));

      return want;
    }

    #endregion
    #region Heal Skill

    public static void GeneratePill()
    {
      GenerateHeal(HealType.Pill);
    }

    public static void GenerateMedicine()
    {
      GenerateHeal(HealType.Medicine);
    }

    public static void GeneratePotion()
    {
      GenerateHeal(HealType.Potion);
    }

    /// <summary>
    /// Adds amount separate potion buffs, each restoring value and each with its own GUID id, plus
    /// an already unlocked Forage for each; no Build or Want is made.
    /// </summary>
    public static void GenerateBuyerPackPotion(int value, int amount)
    {
      for (int i = 0; i < amount; i++)
      {
        Buff buff = CreateHealBuff(HealType.Potion, value);
        Collection.AddObject(buff);
        Forage forage = CreateHealForage(buff);
        Collection.AddObject(forage);
        forage.Unlock();
      }
    }

    /// <summary>
    /// Follows the same sequence as GeneratePearl, but the cost is always food and both cost and
    /// effect scale with the HealType.
    /// </summary>
    public static void GenerateHeal(HealType type)
    {
      float factor = 0;
      float effect = 0;
      switch (type)
      {
        case HealType.Pill:
          factor = PILL_RESOURCE_FACTOR;
          effect = PILL_EFFECT_STRENGTH;
          break;
        case HealType.Medicine:
          factor = MEDICINE_RESOURCE_FACTOR;
          effect = MEDICINE_EFFECT_STRENGTH;
          break;
        case HealType.Potion:
          factor = POTION_RESOURCE_FACTOR;
          effect = POTION_EFFECT_STRENGTH;
          break;
      }

      // Example: a food cap of 1000 and the Pill factor 0.05 give 50, the random factor turns that
      // into 40 to 60, and rounding up lands on 40, 50 or 60.
      float resourceCost = ResourceCap() * factor;
      resourceCost = resourceCost * UnityEngine.Random.Range(1 - COST_FLUCTUATIONS, 1 + COST_FLUCTUATIONS);
      resourceCost = Mathf.Ceil(resourceCost / ROUND_FACTOR) * ROUND_FACTOR;
      // Example: an average max energy of 100 and Medicine strength 0.6 give 60, which is already
      // a multiple of ten.
      float healAmount = AverageHP() * effect;
      healAmount = Mathf.Ceil(healAmount / ROUND_FACTOR) * ROUND_FACTOR;
      float skillCap = Mathf.Ceil(SkillCap() * SKILL_CAP_MULTIPLIER);

      // Heal stations always charge food, unlike pearls, which draw a random resource.
      Resource food = Collection.GetObject<Resource>(RESOURCE_FOOD);

      // Each call gets a new GUID id, so repeated calls register distinct buffs.
      Buff buff = CreateHealBuff(type, healAmount);
      Build build = CreateHealBuild(buff, food, resourceCost, skillCap);
      Forage forage = CreateHealForage(buff);
      build.Unlock();
      Collection.AddObject(buff);
      Collection.AddObject(build);
      Collection.AddObject(forage);
      RegisterWant(buff);
    }

    /// <summary>
    /// effect is the energy restored; it is stored on an EnergyModifier and printed in the
    /// description.
    /// </summary>
    private static Buff CreateHealBuff(HealType type, float effect)
    {
      Buff buff = new Buff();
      // Generated holds the HealType name, which sends RegisterWant to the heal Want.
      buff.Generated = type.ToString();
      buff.Lock = new Lock();
      buff.CreationTime = Hourglass.ProjectedNow;
      buff.Id = GetHealBuffId(type.ToString());
      buff.Group = "buff";
      buff.IsNew = true;
      buff.Memory = new List<string>();
      buff.Amount = new Amount();
      buff.Amount.Unlimited = false;
      buff.Amount.Max = 0;
      buff.Amount.RawCurrent = 0;
      buff.Duration = new Duration();
      buff.Duration.Seconds = 0;


      buff.Modifiers = new List<Modifier>();
      EnergyModifier energyModifier = new EnergyModifier();
      energyModifier.Current = effect;
      buff.Modifiers.Add(energyModifier);

      string iconId = null;
      switch (type)
      {
        case HealType.Pill: iconId = "consumables_pill"; break;
        case HealType.Medicine: iconId = "consumables_medicine"; break;
        case HealType.Potion: iconId = "consumables_potion_red"; break;
      }

      buff.IconInfo = new IconInfo();
      buff.IconInfo.IconId = iconId;
      buff.IconInfo.GroupIconId = "icons_boost_min";
      buff.DescriptionInfo = new DescriptionInfo();

      // All heal types share description key 155; only the title key varies.
      int title = 0;
      int description = 155;

      switch (type)
      {
        case HealType.Medicine: title = 151; break;
        case HealType.Pill: title = 153; break;
        case HealType.Potion: title = 154; break;
      }

      buff.DescriptionInfo.Title = string.Format("{0}", Localization.Get(title));
      // The description is the title, the shared description text, the effect number and the
      // literal token "{enT}", in that order.
      buff.DescriptionInfo.Description = string.Format("{0} {1} {2}{3}", Localization.Get(title), Localization.Get(description), effect, "{enT}");

      return buff;
    }

    /// <summary>
    /// Differs from CreateBuffBuild in its fixed BUILD_TIME_IN_SECONDS, the Heal category, tier
    /// level 1 and the "build_heal" tier id.
    /// </summary>
    private static Build CreateHealBuild(Buff buff, Resource resource, float cost, float amount)
    {
      Build build = new Build();
      build.Generated = buff.Generated;
      build.Lock = new Lock();
      build.CreationTime = Hourglass.ProjectedNow;
      build.Id = GetHealBuildId(buff.Id);
      build.Group = "build";
      build.IsNew = true;
      build.Memory = new List<string>();
      build.Amount = new Amount();
      build.Amount.Unlimited = false;
      build.Amount.Max = amount;
      build.Amount.RawCurrent = 0;
      build.Duration = new Duration();
      build.Duration.Seconds = BUILD_TIME_IN_SECONDS;
      build.Cost = new List<ItemAmount>();
      build.Parts = new List<ItemAmount>();

      ItemAmount part = new ItemAmount();
      part.Item = resource;
      part.Unlimited = false;
      part.Max = cost;
      build.Cost.Add(part);

      build.IconInfo = new IconInfo();
      build.IconInfo.IconId = buff.IconInfo.IconId;
      build.IconInfo.GroupIconId = "build";

      build.DescriptionInfo = buff.DescriptionInfo;

      build.Tier = new Tier();
      build.Tier.Id = "build_heal";
      build.Tier.Visible = false;
      build.Tier.Type = BuildType.Custom;
      build.Tier.Category = BuildCategory.Heal;
      build.Tier.Level = 1;

      return build;
    }

    /// <summary>
    /// Also called by GenerateBuyerPackPotion, which unlocks the returned Forage itself.
    /// </summary>
    private static Forage CreateHealForage(Buff buff)
    {
      Forage forage = new Forage();
      forage.Generated = buff.Generated;
      forage.Lock = new Lock();
      forage.CreationTime = Hourglass.ProjectedNow;
      forage.Id = GetHealForageId(buff.Id);
      forage.Group = "forage";
      forage.IsNew = true;
      forage.Memory = new List<string>();
      forage.Amount = new Amount();
      forage.Amount.Unlimited = true;
      forage.Duration = new Duration();
      forage.Duration.Seconds = 0;
      forage.IconInfo = buff.IconInfo;
      forage.DescriptionInfo = buff.DescriptionInfo;
      forage.ItemAmount = new ItemAmount();
      forage.ItemAmount.Item = buff;
      forage.ItemAmount.Max = 1;
      forage.ItemAmount.RawCurrent = 1;

      return forage;
    }

    /// <summary>
    /// The Want content has the same shape as the pearl Want, but uses the heal key functions to
    /// link the heal Build to its Forage.
    /// </summary>
    private static Want CreateHealWant(Buff buff)
    {
      Want want = new Want();
      want.Generated = buff.Generated;
      want.Lock = new Lock();
      want.CreationTime = Hourglass.ProjectedNow;
      want.Id = GetHealWantId(buff.Id);
      want.Group = "want";
      want.IsNew = true;
      want.Memory = new List<string>();
      want.Amount = new Amount();
      want.Amount.Max = 1;
      want.Amount.RawCurrent = 1;
      want.Amount.Min = 0;
      want.Amount.Unlimited = false;

      want.Content = string.Format(
        @"<want id=""gain_{0}"">
				<trigger>
				<one id=""{1}""/>
				</trigger>
				<check>
				<locationBuilt>
				<one id=""{1}""/>
				</locationBuilt>
				</check>
				<gain>
				<unlock>
				<one id=""{2}"" />
				</unlock>
				</gain>
				</want>",
        buff.Id,
        GetHealBuildId(buff.Id),
        GetHealForageId(buff.Id));

      return want;
    }

    #endregion

    #region Keyfactory

    /// <summary>
    /// Pearl buff ids depend only on level, unlike heal ids, which are unique per call.
    /// </summary>
    public static string GetPearlBuffId(int level)
    {
      return string.Format("custom_pearl_buff_{0}", level);
    }

    public static string GetPearlBuildId(string id)
    {
      return string.Format("build_{0}", id);
    }

    public static string GetPearlForageId(string id)
    {
      return string.Format("forage_{0}", id);
    }

    public static string GetPearlWantId(string id)
    {
      return string.Format("want_heal_{0}", id);
    }

    /// <summary>
    /// Example: Potion gives "custom_Potion_" followed by a new GUID.
    /// </summary>
    public static string GetHealBuffId(string type)
    {
      return string.Format("custom_{0}_{1}", type, Guid.NewGuid());
    }

    public static string GetHealBuildId(string id)
    {
      return string.Format("build_{0}", id);
    }

    public static string GetHealForageId(string id)
    {
      return string.Format("forage_{0}", id);
    }

    public static string GetHealWantId(string id)
    {
      return string.Format("want_heal_{0}", id);
    }

    #endregion

    #region Helper

    /// <summary>
    /// Returns the mean Energy.Max over available people in the Person group, or 0 when none are
    /// available; unavailable people count in neither the sum nor the count.
    /// </summary>
    private static float AverageHP()
    {
      List<Data.Person> people = Collection.GetGroup<Data.Person>(Data.Person.GROUP);
      float hp = 0;
      int count = 0;
      foreach (Data.Person person in people)
      {
        if (person.IsAvailable())
        {
          hp += person.Energy.Max;
          count++;
        }
      }

      if (count > 0) hp /= count;

      return hp;
    }

    /// <summary>
    /// Reads the food resource's storage capacity, which heal costs scale with.
    /// </summary>
    private static float ResourceCap()
    {
      return Collection.GetObject<Resource>(RESOURCE_FOOD).Amount.Max;
    }

    /// <summary>
    /// Returns the highest Build max skill among available people in PeopleView, or 0 when none are
    /// available, which makes the build cap 0.
    /// </summary>
    private static float SkillCap()
    {
      float max = 0;

      List<Data.Person> people = Game.PeopleView.models.ToList();
      foreach (Data.Person person in people)
      {
        if (person.IsAvailable())
        {
          max = Mathf.Max(person.MaxSkill(SkillType.Build), max);
        }
      }
      return max;
    }

    #endregion
  }
}
