/*
 * Defines the saved game state as protobuf-net contracts: Base carries id, group, lock and usage
 * data, and locations, people, items, recipes, stories, maps and camps build on it. Every contract
 * is reference-tracked, so an object reached from several places, such as a Person listed in an
 * Assignment and in a Story, is written once and read back as one shared instance, and links that
 * loop back, like a Location whose Assignment points at that Location, survive a round trip.
 * Members typed as Item or Location also record their runtime type, so a Food or an Explore is
 * read back as that subclass. Only ProtoMember properties are stored, and values such as
 * Amount.Current and Map.Width are computed from stored fields at runtime.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace DriftwoodIsland.Data {
    /// <summary>
    /// Lock is itself reference-tracked, so two records that share one Lock instance still share it
    /// after loading. Memory has no initializer and stays null until it is assigned or read with
    /// entries.
    /// </summary>
    [ProtoContract(AsReferenceDefault = true)]
    public partial class Base {
        [ProtoMember(1)]
        public string Id { get; set; }

        [ProtoMember(2)]
        public string Group { get; set; }

        [ProtoMember(3)]
        public Lock Lock { get; set; }

        [ProtoMember(4)]
        public string Generated { get; set; }

        [ProtoMember(10)]
        public bool IsNew { get; set; }

        [ProtoMember(11)]
        public int UseCount { get; set; }

        [ProtoMember(20)]
        public DateTime CreationTime { get; set; }

        [ProtoMember(30)]
        public List<String> Memory { get; set; }
    }

    [ProtoContract(AsReferenceDefault = true)]
    public class Tier {
        [ProtoMember(1)]
        public int Level { get; set; }

        [ProtoMember(2)]
        public string Id { get; set; }

        [ProtoMember(3)]
        public bool Visible { get; set; }

        [ProtoMember(4)]
        public BuildType Type { get; set; }

        [ProtoMember(5)]
        public BuildCategory Category { get; set; }

        [ProtoMember(6)]
        public int Order { get; set; }
    }

    /// <summary>
    /// SkipConstructor means that on read the constructor below does not run and the fields start
    /// at their zero values. A stored Lock therefore gets State true only when field 1 was written.
    /// </summary>
    [ProtoContract(AsReferenceDefault = true, SkipConstructor = true)]
    public class Lock {
        /// <summary>
        /// These defaults reach only locks made with new in code. For example, a fresh Lock has
        /// State true and Count 0, while a Lock read with no field 1 comes back with State false.
        /// </summary>
        public Lock() {
            State = true;
            Count = 0;
        }

        [ProtoMember(1)]
        public bool State { get; set; }

        [ProtoMember(2)]
        public float Count { get; set; }

        [ProtoMember(3)]
        public bool Blacklisted { get; set; }
    }

    // Modifiers

    [ProtoContract(AsReferenceDefault = true)]
    public partial class Modifier {
        /// <summary>
        /// Every bound and percent starts at 0 and both target names start as null, so a new
        /// modifier is the empty range 0..0 with no target until its fields are set.
        /// </summary>
        public Modifier() {
            Min = 0;
            Max = 0;
            Current = 0;

            PercentCurrent = 0;
            PercentMax = 0;

            TargetCurrent = null;
            TargetMax = null;
        }

        // Fluid latches, otherwise from source
        [ProtoMember(1)]
        public float Min { get; set; }

        // Fluid latches, otherwise from source
        [ProtoMember(2)]
        public float Max { get; set; }

        // Fluid latches
        [ProtoMember(3)]
        public float Current { get; set; }

        // 0 = 0%, 1 = 100%
        [ProtoMember(4)]
        public float PercentCurrent { get; set; }
        [ProtoMember(5)]
        public float PercentMax { get; set; }


        // Name of target variable
        [ProtoMember(6)]
        public string TargetMax { get; set; }

        // Name of target variable
        [ProtoMember(7)]
        public string TargetCurrent { get; set; }
    }

    [ProtoContract(AsReferenceDefault = true)]
    public class DurationModifier : Modifier {}

    /// <summary>
    /// DynamicType writes the runtime type with the value, so a Hat or Food stored in Item comes
    /// back as that subclass and not as a plain Item.
    /// </summary>
    [ProtoContract(AsReferenceDefault = true)]
    public partial class ItemModifier : Modifier {
        [ProtoMember(1, DynamicType = true)]
        public Item Item { get; set; }
    }

    [ProtoContract(AsReferenceDefault = true)]
    public class ItemAmountModifier : Modifier {}

    [ProtoContract(AsReferenceDefault = true)]
    public class EnergyModifier : Modifier {}

    [ProtoContract(AsReferenceDefault = true)]
    public class HealthModifier : Modifier {}

    [ProtoContract(AsReferenceDefault = true)]
    public class SkillModifier : Modifier {
        [ProtoMember(1)]
        public SkillType Type { get; set; }
    }

    [ProtoContract(AsReferenceDefault = true)]
    public class CostModifier : Modifier {}

    // Particles

    public struct Change {
        /// <summary>
        /// The getter negates all three fields. For example, current 2, max 5, min -1 gives current
        /// -2, max -5, min 1.
        /// </summary>
        public Change Inverse {
            get {
                return new Change {
                min = -this.min, max = -this.max, current = -this.current};
            }
            // The setter negates the given fields too, so reading Inverse after assigning c
            // returns c.
            set {
                current = -value.current;
                max = -value.max;
                min = -value.min;
            }
        }
        public override string ToString() {
            return string.Format("[ChangeParticle: Current={0}, Max={1}, Min={2}]", current, max, min);
        }

        /// <summary>
        /// Change carries no contract attributes and no saved member here uses it, so it lives only
        /// in memory.
        /// </summary>
        public float current;
        public float max;
        public float min;
    }

    [ProtoContract(AsReferenceDefault = true)]
    public partial class Amount {
        /// <summary>
        /// These are protected so that Health, Energy, ItemAmount and Skill share the same backing
        /// values. Min and Max write straight to them without any checks.
        /// </summary>
        protected float min;
        protected float max;
        protected float current;

        [ProtoMember(1)]
        public float Min {
            set { min = value; }
            get { return min; }
        }

        [ProtoMember(2)]
        public float Max {
            set { max = value; }
            get { return max; }
        }

        /// <summary>
        /// Clamps the raw value into [min, max] on every read and checks max first. With min 0 and
        /// max 10, a raw 12 reads as 10 and a raw -3 reads as 0. If min is above max, say min 5 and
        /// max 3, a raw 4 reads as 3.
        /// </summary>
        public float Current {
            get {
                if (current > max)
                    return max;

                if (current < min)
                    return min;

                return current;
            }
        }

        /// <summary>
        /// Only this unclamped value is serialized, so an out-of-range current survives save and
        /// load and is clamped again only when Current is read.
        /// </summary>
        [ProtoMember(3)]
        public float RawCurrent {
            set { current = value; }
            get { return current; }
        }

        [ProtoMember(4)]
        public float Sequence { get; set; }

        /// <summary>
        /// The clamp in Current does not consult Unlimited, Overflow or Underflow. They change
        /// nothing about how Current is computed.
        /// </summary>
        [ProtoMember(5)]
        public bool Unlimited { get; set; }

        [ProtoMember(6)]
        public bool Overflow { get; set; }

        [ProtoMember(7)]
        public bool Underflow { get; set; }
    }

    [ProtoContract(AsReferenceDefault = true)]
    public class Health : Amount {}

    [ProtoContract(AsReferenceDefault = true)]
    public class Energy : Amount {}

    [ProtoContract(AsReferenceDefault = true)]
    public partial class ItemAmount : Amount {
        /// <summary>
        /// The constructor also runs on read. A new or loaded ItemAmount therefore starts with
        /// Chance 1.0 until it is set or a stored value replaces it.
        /// </summary>
        public ItemAmount() {
            Chance = 1.0f;
        }

        /// <summary>
        /// DynamicType keeps the concrete Item subclass, so a Resource or Key held here is read
        /// back as that type.
        /// </summary>
        [ProtoMember(1, DynamicType = true)]
        public Item Item { get; set; }

        [ProtoMember(2, IsRequired = true)]
        public float Chance { get; set; }
    }

    // Locations

    [ProtoContract(AsReferenceDefault = true)]
    public partial class Location : Base {
        /// <summary>
        /// Cost and Stories start empty, but DynamicCost has no initializer and is null unless it
        /// is assigned or read with entries.
        /// </summary>
        public Location() {
            Cost = new List<ItemAmount>();
            Stories = new List<Story>();
        }

        /// <summary>
        /// Assignment is reference-tracked, so a Location and the Assignment whose Location points
        /// back at it are restored as the same pair of objects.
        /// </summary>
        [ProtoMember(1)]
        public Assignment Assignment { get; set; }

        [ProtoMember(2)]
        public Amount Amount { get; set; }

        [ProtoMember(3)]
        public Duration Duration { get; set; }

        [ProtoMember(5)]
        public DescriptionInfo DescriptionInfo { get; set; }

        [ProtoMember(6)]
        public IconInfo IconInfo { get; set; }

        /// <summary>
        /// AsReference tracks each element, so an ItemAmount shared between lists stays one object.
        /// Group format writes each element between start and end markers instead of giving it a
        /// length prefix.
        /// </summary>
        [ProtoMember(7, AsReference = true, DataFormat = DataFormat.Group)]
        public List<ItemAmount> Cost { get; set; }

        [ProtoMember(8, AsReference = true, DataFormat = DataFormat.Group)]
        public List<Story> Stories { get; set; }

        [ProtoMember(9, AsReference = true, DataFormat = DataFormat.Group)]
        public List<ItemModifier> DynamicCost { get; set; }
    }

    /// <summary>
    /// Search has no constructor, so Parts, Cost and DynamicCost are all null until assigned.
    /// Anything that iterates them has to allow for null.
    /// </summary>
    [ProtoContract(AsReferenceDefault = true)]
    public class Search : Base {
        [ProtoMember(5)]
        public Amount Amount { get; set; }

        [ProtoMember(3)]
        public Duration Duration { get; set; }

        [ProtoMember(1, AsReference = true, DataFormat = DataFormat.Group)]
        public List<ItemAmount> Parts { get; set; }

        [ProtoMember(6, AsReference = true, DataFormat = DataFormat.Group)]
        public List<ItemAmount> Cost { get; set; }

        [ProtoMember(7, AsReference = true, DataFormat = DataFormat.Group)]
        public List<ItemModifier> DynamicCost { get; set; }
    }

    /// <summary>
    /// Like Search, all three members here start null because there is no initializer.
    /// </summary>
    [ProtoContract(AsReferenceDefault = true)]
    public class Discover : Base {
        [ProtoMember(2)]
        public Amount Amount { get; set; }

        [ProtoMember(3)]
        public Duration Duration { get; set; }

        [ProtoMember(5, AsReference = true, DataFormat = DataFormat.Group)]
        public List<ItemAmount> Cost { get; set; }

        [ProtoMember(6, AsReference = true, DataFormat = DataFormat.Group)]
        public List <ItemModifier> DynamicCost { get; set; }
    }

    /// <summary>
    /// Discover and Search are separate reference-tracked objects, so the same instance can be
    /// shared by several Explore records and still be shared after loading.
    /// </summary>
    [ProtoContract(AsReferenceDefault = true)]
    public partial class Explore : Location, IBindable {
        [ProtoMember(1)]
        public Discover Discover { get; set; }

        [ProtoMember(2)]
        public Search Search { get; set; }

        // Links to the original MapSlot in the MapData
        [ProtoMember(3)]
        public int SlotId { get; set; }

        [ProtoMember(4)]
        public ExploreType Type { get; set; }
    }

    [ProtoContract(AsReferenceDefault = true)]
    public class FriendExplore : Explore, IBindable {
        [ProtoMember(1)]
        public MapSlot _LegacySlot { get; set; }
    }

    [ProtoContract(AsReferenceDefault = true)]
    public class HuntExplore : Explore, IBindable {}

    [ProtoContract(AsReferenceDefault = true)]
    public class PirateExplore : Explore, IBindable {}

    [ProtoContract(AsReferenceDefault = true)]
    public partial class Forage : Location {
        [ProtoMember(1)]
        public ItemAmount ItemAmount { get; set; }
    }

    /// <summary>
    /// Build inherits the empty Cost and Stories lists from Location, but its own Parts list starts
    /// null.
    /// </summary>
    [ProtoContract(AsReferenceDefault = true)]
    public partial class Build : Location, IBindable {
        [ProtoMember(2)]
        public Tier Tier { get; set; }

        [ProtoMember(5, AsReference = true, DataFormat = DataFormat.Group)]
        public List<ItemAmount> Parts { get; set; }

        // Links to the original CampSlot in the CampData
        [ProtoMember(6)]
        public int SlotId { get; set; }

        [ProtoMember(7)]
        public bool Question { get; set; }
    }

    [ProtoContract(AsReferenceDefault = true)]
    public class Consume : Location {
        /// <summary>
        /// DynamicType keeps the concrete item type, so consuming a Food reads back a Food with its
        /// modifier lists.
        /// </summary>
        [ProtoMember(1, DynamicType = true)]
        public Item Item { get; set; }
    }

    [ProtoContract(AsReferenceDefault = true)]
    public partial class Labor : Location {
        [ProtoMember(1)]
        public ItemModifier ItemModifier { get; set; }

        [ProtoMember(2)]
        public int Level { get; set; }

        [ProtoMember(3)]
        public int Slots { get; set; }

        [ProtoMember(5)]
        public float BaseFactor { get; set; }

        [ProtoMember(6)]
        public float SkillFactor { get; set; }

        [ProtoMember(7)]
        public bool Unlimited { get; set; }

        [ProtoMember(8)]
        public int Limit { get; set; }

        [ProtoMember(9)]
        public LaborType Type { get; set; }
    }

    [ProtoContract(AsReferenceDefault = true)]
    public partial class Rehab : Location {
        [ProtoMember(1)]
        public int DeathCounter { get; set; }
    }

    /// <summary>
    /// Each slot sits beside its own permission flag. A Tool or Hat can be stored here whatever its
    /// CanEquip flag says, because nothing in this class links the two.
    /// </summary>
    [ProtoContract(AsReferenceDefault = true)]
    public class Equipment {
        [ProtoMember(1)]
        public Tool Tool { get; set; }

        [ProtoMember(2)]
        public bool CanEquipTool { get; set; }

        [ProtoMember(10)]
        public Hat Hat { get; set; }

        [ProtoMember(11)]
        public bool CanEquipHat { get; set; }
    }

    /// <summary>
    /// A Person's Assignment can be the same object that lists this person in Assignment.People,
    /// and reference tracking keeps that link after loading.
    /// </summary>
    [ProtoContract(AsReferenceDefault = true)]
    public partial class Person : Base {
        [ProtoMember(1)]
        public DescriptionInfo DescriptionInfo { get; set; }

        [ProtoMember(2)]
        public IconInfo IconInfo { get; set; }

        [ProtoMember(3)]
        public LookInfo LookInfo { get; set; }

        // Kept for Bug Report purposes.
        [ProtoMember(4)]
        public Health _LegacyHealth { get; set; }

        [ProtoMember(5)]
        public Energy Energy { get; set; }

        [ProtoMember(6)]
        public Equipment Equipment { get; set; }

        [ProtoMember(7)]
        public Assignment Assignment { get; set; }

        /// <summary>
        /// Skills are tracked by reference, so a Skill object shared by two people stays shared,
        /// and changing it affects both.
        /// </summary>
        [ProtoMember(8, AsReference = true, DataFormat = DataFormat.Group)]
        public List<Skill> Skills { get; set; }

        [ProtoMember(9)]
        public bool Vanilla { get; set; }

        [ProtoMember(10, AsReference = true, DataFormat = DataFormat.Group)]
        public List<String> _LegacyCanEat { get; set; }

        [ProtoMember(11)]
        public Amount Charge { get; set; }

        /// <summary>
        /// FromLocation and ToLocation have no ProtoMember and Person has no constructor, so both
        /// are null on every loaded Person.
        /// </summary>
        public Location FromLocation { get; set; }

        public Location ToLocation { get; set; }
    }

    [ProtoContract(AsReferenceDefault = true)]
    public class Bird : Person {
        [ProtoMember(1)]
        public SkillType Type { get; set; }

        [ProtoMember(2)]
        public RarityType Rarity { get; set; }

        [ProtoMember(3)]
        public ItemAmount Points { get; set; }
    }

    [ProtoContract(AsReferenceDefault = true)]
    public class Mech : Person {
        [ProtoMember(1, AsReference = true, DataFormat = DataFormat.Group)]
        public List<Item> Items { get; set; }

        /// <summary>
        /// Crew members are written as references, so a Person who also appears elsewhere, for
        /// example in an Assignment, loads as the same instance and not as a copy.
        /// </summary>
        [ProtoMember(2, AsReference = true, DataFormat = DataFormat.Group)]
        public List<Person> Crew { get; set; }
    }

    // Recipes

    [ProtoContract(AsReferenceDefault = true)]
    public class Recipe : Base {
        [ProtoMember(1)]
        public string Content { get; set; }

        [ProtoMember(2)]
        public bool ForceUpgrade { get; set; }
    }

    [ProtoContract(AsReferenceDefault = true)]
    public partial class Want : Recipe {
        [ProtoMember(1)]
        public Amount Amount { get; set; }

        [ProtoMember(2)]
        public int Version { get; set; }
    }

    [ProtoContract(AsReferenceDefault = true)]
    public class Story : Recipe {
        /// <summary>
        /// This constructor runs on read as well. A loaded Story with no stored field 12 keeps
        /// Progress 1.0, and People starts as an empty list that stored entries are added to.
        /// </summary>
        public Story() {
            People = new List<Person>();

            Progress = 1.0f;
        }

        // Ingredients
        [ProtoMember(9)]
        public string Telling { get; set; }

        /// <summary>
        /// DynamicType restores the exact Location subclass, such as Build, Labor or Explore, that
        /// the story is tied to.
        /// </summary>
        [ProtoMember(10, DynamicType = true)]
        public Location Location { get; set; }

        [ProtoMember(11, AsReference = true, DataFormat = DataFormat.Group)]
        public List<Person> People { get; set; }

        [ProtoMember(12, IsRequired = true)]
        public float Progress { get; set; }

        [ProtoMember(13)]
        public bool IgnoreInterupt { get; set; }
    }

    // Items

    [ProtoContract(AsReferenceDefault = true)]
    public partial class Item : Base {
        [ProtoMember(1)]
        public Amount Amount { get; set; }

        [ProtoMember(2)]
        public Duration Duration { get; set; }

        [ProtoMember(3)]
        public DescriptionInfo DescriptionInfo { get; set; }

        [ProtoMember(4)]
        public IconInfo IconInfo { get; set; }

        [ProtoMember(5)]
        public ItemLayout Layout { get; set; }
    }

    [ProtoContract(AsReferenceDefault = true)]
    public class Resource : Item {}

    [ProtoContract(AsReferenceDefault = true)]
    public class Part : Item {
        [ProtoMember(1)]
        public PartType Type { get; set; }
    }

    [ProtoContract(AsReferenceDefault = true)]
    public class Food : Item {
        /// <summary>
        /// Food has no constructor, so both modifier lists stay null unless they are assigned or
        /// read with entries.
        /// </summary>
        [ProtoMember(1, AsReference = true, DataFormat = DataFormat.Group)]
        public List<HealthModifier> HealthModifiers { get; set; }

        [ProtoMember(2, AsReference = true, DataFormat = DataFormat.Group)]
        public List<EnergyModifier> EnergyModifiers { get; set; }
    }

    [ProtoContract(AsReferenceDefault = true)]
    public class Buff : Item {
        [ProtoMember(1, AsReference = true, DataFormat = DataFormat.Group)]
        public List<Modifier> Modifiers { get; set; }
    }

    [ProtoContract(AsReferenceDefault = true)]
    public class Hat : Item {
        /// <summary>
        /// Hat and Tool both use SkillModifier lists, and each entry names a SkillType through its
        /// Type member.
        /// </summary>
        [ProtoMember(1, AsReference = true, DataFormat = DataFormat.Group)]
        public List<SkillModifier> SkillModifiers { get; set; }
    }

    [ProtoContract(AsReferenceDefault = true)]
    public class Tool : Item {
        [ProtoMember(1, AsReference = true, DataFormat = DataFormat.Group)]
        public List<SkillModifier> SkillModifiers { get; set; }
    }

    [ProtoContract(AsReferenceDefault = true)]
    public class Key : Item {
        [ProtoMember(1)]
        public bool Visible { get; set; }
    }

    // Abstracts

    [ProtoContract(AsReferenceDefault = true)]
    public class DescriptionInfo {
        // We temporarily store the localized texts here when it's SP
        private string tempTitle;
        /// <summary>
        /// These hold the texts only between RemoveStrings and AddStrings. They are never cleared
        /// afterwards, so they still hold the last saved values.
        /// </summary>
        private string tempDescription;
        private string tempSubtitle;

        [ProtoMember(1)]
        public string Title { get; set; }

        [ProtoMember(2)]
        public string Description { get; set; }

        [ProtoMember(3)]
        public string Subtitle { get; set; }

        [ProtoMember(4)]
        public bool IsTip { get; set; }

        [ProtoMember(11)]
        public int TitleId { get; set; }

        [ProtoMember(12)]
        public int DescriptionId { get; set; }

        [ProtoMember(13)]
        public int SubtitleId { get; set; }

        /// <summary>
        /// Runs before each write. For each text whose id is not 0, it moves the text into its temp
        /// field and nulls the property so that only the id is written. For example, TitleId 7 with
        /// Title "a" writes TitleId 7 and no Title, while TitleId 0 writes the Title as it is.
        /// </summary>
        [ProtoBeforeSerialization]
        public void RemoveStrings() {
            if (TitleId != 0) {
                tempTitle = Title;
                Title = null;
            }
            if (DescriptionId != 0) {
                tempDescription = Description;
                Description = null;
            }
            if (SubtitleId != 0) {
                tempSubtitle = Subtitle;
                Subtitle = null;
            }
        }

        /// <summary>
        /// Runs after the write and restores only the temp values that are not empty. A title that
        /// was empty or null before the save stays null afterwards. If the write stops with an
        /// exception, the texts stay null until this method is called.
        /// </summary>
        [ProtoAfterSerialization]
        public void AddStrings() {
            if (!String.IsNullOrEmpty(tempTitle))
                Title = tempTitle;
            if (!String.IsNullOrEmpty(tempDescription))
                Description = tempDescription;
            if (!String.IsNullOrEmpty(tempSubtitle))
                Subtitle = tempSubtitle;
        }
    }

    [ProtoContract(AsReferenceDefault = true)]
    public class IconInfo {
        [ProtoMember(1)]
        public string IconId { get; set; }

        [ProtoMember(2)]
        public string GroupIconId { get; set; }
    }

    [ProtoContract(AsReferenceDefault = true)]
    public class LookInfo {
        [ProtoMember(1)]
        public string BodyIconId { get; set; }

        [ProtoMember(2)]
        public string HeadIconId { get; set; }

        [ProtoMember(3)]
        public string HairIconId { get; set; }

        [ProtoMember(4)]
        public string ArmNotEquipedIconId { get; set; }

        [ProtoMember(5)]
        public string ArmEquipedIconId { get; set; }
    }

    // Properties

    [ProtoContract(AsReferenceDefault = true)]
    public partial class Duration {
        // TimeSpan
        [ProtoMember(1)]
        public int Days { get; set; }

        /// <summary>
        /// The four parts are stored exactly as given and never normalized, so Hours 30 stays 30
        /// and is not folded into Days 1 and Hours 6.
        /// </summary>
        [ProtoMember(2)]
        public int Hours { get; set; }

        [ProtoMember(3)]
        public int Minutes { get; set; }

        [ProtoMember(4)]
        public int Seconds { get; set; }
    }

    [ProtoContract(AsReferenceDefault = true)]
    public partial class Skill : Amount {
        /// <summary>
        /// IsRequired makes Type always written, even when it holds the enum's zero value, so every
        /// loaded Skill has an explicit type.
        /// </summary>
        [ProtoMember(1, IsRequired=true)]
        public SkillType Type { get; set; }

        [ProtoMember(3)]
        public bool IsHidden { get; set; }
    }

    [ProtoContract(AsReferenceDefault = true)]
    public class Assignment {
        [ProtoMember(1)]
        public AssignmentState State { get; set; }

        [ProtoMember(2)]
        public DateTime Start { get; set; }

        [ProtoMember(3)]
        public DateTime End { get; set; }

        /// <summary>
        /// DynamicType restores the exact Location subclass that the assignment targets, so a Labor
        /// or Build assignment reads back with its own fields.
        /// </summary>
        [ProtoMember(10, DynamicType = true)]
        public Location Location { get; set; }

        [ProtoMember(11, AsReference = true, DataFormat = DataFormat.Group)]
        public List<Person> People { get; set; }

        [ProtoMember(20)]
        public AssignmentType Type { get; set; }

        [ProtoMember(30)]
        public double Progress { get; set; }

        /// <summary>
        /// The keys are Person objects. Base does not override Equals or GetHashCode, so lookups
        /// match by instance. Reference tracking makes the loaded keys the same Person objects
        /// found in People, and only those instances will find their entries.
        /// </summary>
        [ProtoMember(40)]
        public Dictionary<Person, DateTime> TimeStamps { get; set; }
    }

    [ProtoContract(AsReferenceDefault = true)]
    public partial class Map : Base {
        // Contains Slot Locations
        public Map() {
            // The dictionaries are created here, before stored entries are read in. On load they
            // are filled in place, and a Map with no slots still has three empty dictionaries
            // instead of nulls.
            _LegacySlots = new Dictionary<string, MapSlot>();
            FixedSlots = new Dictionary<int, Slot>();
            DynamicSlots = new Dictionary<int, Slot>();
        }

        // Only to be used in runtime, saved data will always only have the tiles
        public float Width {
            // Computed from the tile count and tile size and never stored. For example, 12
            // horizontal tiles of width 64 give a Width of 768.
            get {
                return TileWidth * NumOfHorizontalTiles;
            }
        }

        public float Height {
            get {
                return TileHeight * NumOfVerticalTiles;
            }
        }

        [ProtoMember(1)]
        public int NumOfHorizontalTiles { get; set; }

        [ProtoMember(2)]
        public int NumOfVerticalTiles { get; set; }

        [ProtoMember(3)]
        public float TileWidth { get; set; }

        [ProtoMember(4)]
        public float TileHeight { get; set; }

        [ProtoMember(5)]
        public Dictionary<string, MapSlot> _LegacySlots { get; set; }

        /// <summary>
        /// FixedSlots and DynamicSlots are keyed by integer slot id, and this is the kind of number
        /// that Explore.SlotId holds.
        /// </summary>
        [ProtoMember(6)]
        public Dictionary<int, Slot> FixedSlots { get; set; }

        [ProtoMember(7)]
        public Dictionary<int, Slot> DynamicSlots { get; set; }
    }

    [ProtoContract(AsReferenceDefault = true)]
    public class Camp : Base {
        // Contains Slot Locations
        public Camp() {
            // Like Map, every dictionary exists before loading, including the nested Tiers map,
            // whose lists are created per key as entries are read.
            _LegacySlots = new Dictionary<string, CampSlot>();
            _LegacyTiers = new Dictionary<string, List<CampSlot>>();
            Slots = new Dictionary<int, Slot>();
            Tiers = new Dictionary<string, List<Slot>>();
        }

        // Only to be used in runtime, saved data will always only have the tiles
        public float Width {
            // Computed from the tile data on each call, so changing TileWidth or
            // NumOfHorizontalTiles changes Width immediately.
            get {
                return TileWidth * NumOfHorizontalTiles;
            }
        }

        public float Height {
            get {
                return TileHeight * NumOfVerticalTiles;
            }
        }

        [ProtoMember(1)]
        public int NumOfHorizontalTiles { get; set; }

        [ProtoMember(2)]
        public int NumOfVerticalTiles { get; set; }

        [ProtoMember(3)]
        public float TileWidth { get; set; }

        [ProtoMember(4)]
        public float TileHeight { get; set; }

        [ProtoMember(5)]
        public Dictionary<string, CampSlot> _LegacySlots { get; set; }

        [ProtoMember(6)]
        public Dictionary<string, List<CampSlot>> _LegacyTiers { get; set; }

        [ProtoMember(7)]
        public Dictionary<int, Slot> Slots { get; set; }

        /// <summary>
        /// Each tier key maps to a list of Slot objects. Because slots are reference-tracked, a
        /// Slot in a tier list and the same Slot in Slots load as one instance.
        /// </summary>
        [ProtoMember(8)]
        public Dictionary<string, List<Slot>> Tiers { get; set; }
    }

    [ProtoContract(AsReferenceDefault = true)]
    public class MapSlot : Slot {
        /// <summary>
        /// The Explore is reference-tracked, so it loads as the same object held anywhere else in
        /// the save.
        /// </summary>
        [ProtoMember(1)]
        public Explore _LegacyExplore { get; set; }
    }

    [ProtoContract(AsReferenceDefault = true)]
    public class CampSlot : Slot {
        /// <summary>
        /// The Build is reference-tracked in the same way, so a Build reached through this slot and
        /// through another path is one object.
        /// </summary>
        [ProtoMember(1)]
        public Build _LegacyBuild { get; set; }
    }
}
