/*
 * Declares the serializable model for saves and recipe data: enums, small value records, and two
 * roots, GameData for one player's state and CookBook for the recipe book. GameData holds a World,
 * which in turn owns the timed effects, labor tracking, map and camp. CookBook carries objects,
 * groups, wants, triggers and shop items keyed by string or int. Every persisted member carries a
 * ProtoMember number, and that number, not the property name or source order, identifies the field
 * in stored bytes. The two constructors fill most collections so callers can add entries straight
 * away.
 */
namespace DriftwoodIsland.Data {
    using System;
    using System.Collections.Generic;
    using ProtoBuf;

    /// <summary>
    /// Enum members are written as their numbers, so changing or reusing a value alters what
    /// existing saves and recipe data decode to; new members should get new numbers.
    /// </summary>
    [ProtoContract(AsReferenceDefault=true)]
    public enum LaborType {
        Resource = 0,
        Bird = 1,
        Mech = 2
    }

    [ProtoContract(AsReferenceDefault=true)]
    public enum RarityType {
        Common = 0,
        Rare = 1,
        Epic = 2
    }

    [ProtoContract(AsReferenceDefault=true)]
    public enum BuildType {
        None = 0,
        Building = 1,
        SpecialBuilding = 2,
        Item = 3,
        SpecialItem = 4,
        Collection = 5,
        FlagCollection = 6,
        Custom = 7
    }

    [ProtoContract(AsReferenceDefault=true)]
    public enum BuildCategory {
        None = 0,
        Labor = 1,
        Skill = 2,
        Utility = 3,
        Special = 4,
        Tool = 5,
        Consume = 6,
        Pearls = 7,
        Heal = 8,
        Convert = 9,
        Hat = 10,
        HuntBig = 11,
        HuntSmall = 12,
        Collection = 13,
        PirateBig = 14,
        PirateSmall = 15,
        FlagCollection = 16,
        Blueprints = 17,
        Parts = 18
    }

    [ProtoContract(AsReferenceDefault=true)]
    public enum ItemLayout {
        Back,
        Front
    }

    [ProtoContract]
    [Flags]
    public enum SlotType {
        None    = 0,
        Empty   = 1,
        Fixed   = 1 << 1,
        Dynamic = 1 << 2,
        Camp    = 1 << 3,
        Explore = 1 << 4,
        Friend  = 1 << 5,
        Enemy   = 1 << 6,

        /// <summary>
        /// Flags combine bitwise: FixedEmpty is 2 | 1 = 3 and DynamicEmpty is 4 | 1 = 5, so a slot
        /// that may carry several bits is tested with a mask such as (type &amp; SlotType.Empty) !=
        /// 0 rather than with equality.
        /// </summary>
        FixedEmpty = Fixed | Empty,
        DynamicEmpty = Dynamic | Empty
    }

    [ProtoContract(AsReferenceDefault=true)]
    public enum AssignmentState {
        None = 0,
        Queue = 1,
        Working = 2
    }

    [ProtoContract(AsReferenceDefault=true)]
    public enum AssignmentType {
        Duration = 0,
        Permanent = 1
    }

    [ProtoContract(AsReferenceDefault=true)]
    public enum SkillType {
        None = 0,
        Explore = 1,
        Forage = 2,
        Build = 3,
        Consume = 4,
        Fight = 5,
        count = 6
    }

    [ProtoContract(AsReferenceDefault=true)]
    public enum RushType {
        Default = 0,
        Half = 1,
        All = 2,
        Fixed = 3
    }

    [ProtoContract(AsReferenceDefault=true)]
    public enum PartType {
        Building = 0,
        Hunt = 1,
        Pirates = 2,
        Sock = 3
    }

    [ProtoContract(AsReferenceDefault=true)]
    public enum ExploreType {
        Default = 0,
        Friend = 1,
        Hunt = 2,
        Pirate = 3
    }

    [ProtoContract(AsReferenceDefault=true)]
    public enum LiveEventState {
        None = 0,
        Waiting = 1,
        Active = 2,
        Ended = 3,
        Preview = 4
    }

    /// <summary>
    /// A struct, so reading one out of the Achievements list gives a copy; a change to Counter or
    /// RewardClaimed only sticks once the modified value is written back into the list.
    /// </summary>
    [ProtoContract(AsReferenceDefault=true)]
    public struct AchievementInfo {
        [ProtoMember(1)] public string Id { get; set; }
        [ProtoMember(2)] public float Counter { get; set; }
        [ProtoMember(3)] public bool RewardClaimed { get; set; }
    }

    [ProtoContract(AsReferenceDefault=true)]
    public enum ShopItemType {
        Gem = 0,
        Resource = 1,
        Other = 2,
        Part = 3,
        Person = 4,
        Essence = 5,
        Sock = 6
    }

    /// <summary>
    /// Member numbers run from 10 to 81 with gaps and out of source order, with 23 and 24 sitting
    /// among the flags, so a new field needs a number that is unused anywhere in this class.
    /// </summary>
    [ProtoContract(AsReferenceDefault=true)]
    public class World {
        [ProtoMember(10)] public bool UseParts { get; set; }
        [ProtoMember(11)] public bool UseBottle { get; set; }
        [ProtoMember(12)] public bool UseSteamEngine { get; set; }
        [ProtoMember(13)] public bool UsePearls { get; set; }
        [ProtoMember(14)] public bool UseHeal { get; set; }
        [ProtoMember(15)] public int PearlLevel { get; set; }
        [ProtoMember(16)] public bool UsePackage { get; set; }
        [ProtoMember(17)] public bool UseNewBuyerPack { get; set; }
        [ProtoMember(18)] public bool UseGarden { get; set; }
        [ProtoMember(19)] public bool UseEssence { get; set; }
        [ProtoMember(23)] public bool UseHunt { get; set; }
        [ProtoMember(24)] public bool UsePirates { get; set; }

        [ProtoMember(20)] public TimedEffect SteamEngineGems { get; set; }
        [ProtoMember(21)] public TimedEffect BottleEffect { get; set; }
        [ProtoMember(22)] public RehabEffect RehabEffect { get; set; }
        [ProtoMember(30)] public LaborTracking LaborTracking { get; set; }

        [ProtoMember(60)] public Map Map { get; set; }
        [ProtoMember(61)] public Camp Camp { get; set; }
        [ProtoMember(70)] public TimeSpan TimeOffset { get; set; }
        [ProtoMember(71)] public DateTime GameStart { get; set; }

        [ProtoMember(80)] public bool HasKongregateReward { get; set; }
        [ProtoMember(81)] public TimedEffect SteamEngineAds { get; set; }
    }

    [ProtoContract(AsReferenceDefault=true)]
    public class RehabEffect {
        [ProtoMember(1)] public int DeathCounter { get; set; }
        [ProtoMember(2)] public Duration Duration { get; set; }
    }

    /// <summary>
    /// Holds an effect window and a cooldown window, each as a start and end instant; any field
    /// left unset keeps DateTime.MinValue, the default for DateTime.
    /// </summary>
    [ProtoContract(AsReferenceDefault=true)]
    public class TimedEffect {
        [ProtoMember(1)] public DateTime EffectStart { get; set; }
        [ProtoMember(2)] public DateTime EffectEnd { get; set; }
        [ProtoMember(3)] public DateTime CooldownStart { get; set; }
        [ProtoMember(4)] public DateTime CooldownEnd { get; set; }
    }

    [ProtoContract(AsReferenceDefault=true)]
    public partial class LaborTracking {
        [ProtoMember(1)] public DateTime Start { get; set; }
        [ProtoMember(2)] public DateTime End { get; set; }
		/// <summary>
		/// Both lists use group encoding and reference tracking, so an ItemAmount or ItemModifier
		/// instance shared elsewhere in the graph is written once and comes back as the same
		/// object.
		/// </summary>
		[ProtoMember(5, DataFormat=DataFormat.Group, 
					  AsReference=true)]		public List<ItemAmount> _LegacyGains { get; set; }
		[ProtoMember(6, DataFormat=DataFormat.Group, 
					  AsReference=true)]		public List<ItemModifier> Production { get; set;}
    }

    [ProtoContract(AsReferenceDefault=true)]
	public class Settings {
		[ProtoMember(1, DataFormat=DataFormat.Group)]	public Dictionary<string, string> Strings { get; set; }
		[ProtoMember(2, DataFormat=DataFormat.Group)]	public Dictionary<string, int> Ints { get; set; }



		/// <summary>
		/// Filling both dictionaries here means Strings and Ints are never null on a Settings built
		/// with new, so lookups and writes need no null check.
		/// </summary>
		public Settings() {
			Strings = new Dictionary<string, string>();
			Ints = new Dictionary<string, int>();
		}
	}

	[ProtoContract(AsReferenceDefault=true)]
	public class LiveEvent {
		[ProtoMember(1)] public string Name { get; set; }
		[ProtoMember(2)] public LiveEventState State { get; set; }
		[ProtoMember(3)] public DateTime Start { get; set; }
		[ProtoMember(4)] public DateTime End { get; set; }
		[ProtoMember(5)] public bool _LegacyCompleted { get; set; }
		[ProtoMember(6)] public bool SeenIntroStory { get; set; }
		[ProtoMember(7)] public bool SeenOutroStory { get; set; }
		[ProtoMember(8)] public string Reset { get; set; }
	}

	[ProtoContract(AsReferenceDefault=true)]
    public class VersionOverride {
        [ProtoMember(1)] public bool UseHalfRushCost { get; set; }
        [ProtoMember(2)] public int HalfRushCost { get; set; }
        [ProtoMember(3)] public bool UseSteamEngine { get; set; }
        [ProtoMember(4)] public RushType RushType { get; set; }
    }

	[ProtoContract(AsReferenceDefault=true)]
	public class CookBook {
		[ProtoMember(1, DataFormat=DataFormat.Group)] public Dictionary<string, Recipe> Recipes { get; set; }
		[ProtoMember(2)] public int Version { get; set; }
		[ProtoMember(3)] public int Revision { get; set; }
		[ProtoMember(4)] public string Tag { get; set; }
		[ProtoMember(12, DataFormat=DataFormat.Group)] public Dictionary<string, Base> Objects { get; set; }
		[ProtoMember(13, DataFormat=DataFormat.Group)] public Dictionary<string, List<Base>> Groups { get; set; }
		[ProtoMember(14, DataFormat=DataFormat.Group)] public Dictionary<int, Want> Wants { get; set; }
		/// <summary>
		/// Triggers maps a string to int keys and ReverseTriggers maps an int to strings, the
		/// mirror shape, while Wants is keyed by int too; nothing in this class keeps these maps
		/// consistent, so code that edits one must update the others itself.
		/// </summary>
		[ProtoMember(15, DataFormat=DataFormat.Group)] public Dictionary<string, List<int>> Triggers { get; set; }
		[ProtoMember(16, DataFormat=DataFormat.Group)] public Dictionary<string, ShopItem> ShopItems { get; set; }
		[ProtoMember(17, DataFormat=DataFormat.Group)] public Dictionary<int, List<string>> ReverseTriggers { get; set; }
		[ProtoMember(20)] public Map Map { get; set; }
		[ProtoMember(21)] public Camp Camp { get; set; }
		[ProtoMember(22)] public string Init { get; set; }
        [ProtoMember(23)] public VersionOverride VersionOverride { get; set; }

		public CookBook() {
			Recipes = new Dictionary<string, Recipe>();
			Wants = new Dictionary<int, Want>();
			Triggers = new Dictionary<string, List<int>>();
			ReverseTriggers = new Dictionary<int, List<string>>();
			Objects = new Dictionary<string, Base>();
			Groups = new Dictionary<string, List<Base>>();
			ShopItems = new Dictionary<string, ShopItem>();
			Map = new Map();
			Camp = new Camp();
            // Left null rather than created like Map and Camp, so readers must check
            // VersionOverride before touching its fields.
            VersionOverride = null;
            Init = "";
		}
	}

	[ProtoContract(AsReferenceDefault=true)]
	public class CookBookVersion {
		[ProtoMember(1)] public int Version { get; set; }
		[ProtoMember(2)] public int Revision { get; set; }
		[ProtoMember(3)] public string Tag { get; set; }
	}

	[ProtoContract(AsReferenceDefault=true)]
    public class GardenData {
        [ProtoMember(1)] public int LevelId { get; set; }
        [ProtoMember(2)] public int Moves {get; set;}
        [ProtoMember(3)] public int CumulativePoints { get; set; }
        [ProtoMember(4)] public int CumulativeMoves { get; set;}
        [ProtoMember(10)] public string BoardState { get; set; }
        [ProtoMember(11)] public string Data { get; set; }
        [ProtoMember(20, DataFormat=DataFormat.Default, 
                      AsReference=true)]                            public int[] Goals { get; set; }
        [ProtoMember(21, DataFormat=DataFormat.Default, 
                      AsReference=true)]                            public int[] CurrentPiece { get; set; }
        [ProtoMember(22, DataFormat=DataFormat.Default, 
                      AsReference=true)]                            public int[] StoragePiece { get; set; }
        [ProtoMember(30)] public string GroupId { get; set; }
    }
    
	[ProtoContract(AsReferenceDefault=true)]
	public class GameData {
		[ProtoMember(1, DataFormat=DataFormat.Group)]		  public Dictionary<string, Recipe> Recipes { get; set; }
		[ProtoMember(2, DataFormat=DataFormat.Group, 
					     AsReference=true)]					  public List<Assignment> Assignments { get; set; }
		[ProtoMember(3, AsReference=true)]					  public CookBookVersion CookBookVersion { get; set; }
		[ProtoMember(10, DataFormat=DataFormat.Group)]		  public Dictionary<string, Base> Objects { get; set; }
		[ProtoMember(11, DataFormat=DataFormat.Group)]		  public Dictionary<string, List<Base>> Groups { get; set; }
		[ProtoMember(40, DataFormat=DataFormat.Group)]		  public Dictionary<string, List<Want>> Triggers { get; set; }
        [ProtoMember(42, DataFormat=DataFormat.Group)]        public Dictionary<string, Story> Stories { get; set; }
		[ProtoMember(50, DataFormat=DataFormat.Group)]		  public Dictionary<string, Base> Selected { get; set; }
		/// <summary>
		/// Unlike CookBook, Triggers here maps strings to Want objects, and Wants goes the other
		/// way, from Want to strings; as a Dictionary key, a Want is matched through its own Equals
		/// and GetHashCode, which fall back to reference identity unless Want overrides them.
		/// </summary>
		[ProtoMember(51, DataFormat=DataFormat.Group)]		  public Dictionary<Want, List<string>> Wants { get; set; }
		[ProtoMember(52, DataFormat=DataFormat.Group)]		  public Dictionary<string, Amount> WantAmounts { get; set; }
		[ProtoMember(60, DataFormat=DataFormat.Group)]		  public List<AchievementInfo> Achievements { get; set; }
		[ProtoMember(80)]									  public Tutorial Tutorial { get; set; }
        [ProtoMember(90)]                                     public World World { get; set; }
		[ProtoMember(100)]									  public string UID { get; set; }
		[ProtoMember(101)]									  public Settings Settings { get; set; }
		/// <summary>
		/// Garden state can sit both in this GardenData and in the Garden string dictionary below,
		/// so code that reads garden progress has two places to consider.
		/// </summary>
		[ProtoMember(200)]									  public GardenData _LegacyGardenData { get; set; }
		[ProtoMember(201, DataFormat=DataFormat.Group)] 	  public Dictionary<string, LiveEvent> LiveEvents { get; set; }
		[ProtoMember(202, DataFormat=DataFormat.Group)]		  public Dictionary<string, string> Garden { get; set; }

        
		/// <summary>
		/// Recipes, Achievements and _LegacyGardenData are not created here and stay null until
		/// assigned, so callers must check them; every other collection starts empty.
		/// </summary>
		public GameData() {
			Assignments = new List<Assignment>();
			Triggers = new Dictionary<string, List<Want>>();
			Wants = new Dictionary<Want, List<string>>();
			WantAmounts = new Dictionary<string, Amount>();
            Stories = new Dictionary<string, Story>();
			Objects = new Dictionary<string, Base>();
			Groups = new Dictionary<string, List<Base>>();
			Selected = new Dictionary<string, Base>();
            World = new World();
            // Built field by field because World has no constructor and its reference properties
            // start null; the rehab effect begins with DeathCounter 0 and a Duration whose Hours
            // is 1.
            World.RehabEffect = new RehabEffect();
            World.RehabEffect.DeathCounter = 0;
            World.RehabEffect.Duration = new Duration();
            World.RehabEffect.Duration.Hours = 1;
            World.Map = new Map();
            World.Camp = new Camp();
            World.TimeOffset = TimeSpan.Zero;
            // GameStart is stamped in UTC at construction time, with TimeOffset zero, so a fresh
            // GameData records when it was made.
            World.GameStart = DateTime.UtcNow;
			Tutorial = new Tutorial();
			Settings = new Settings();
			UID = "";
			LiveEvents = new Dictionary<string, LiveEvent>();
			// New data starts stamped with version 40, revision 1, and a null Tag.
			CookBookVersion = new CookBookVersion(){Version=40, Revision=1};
			Garden = new Dictionary<string, string>();		
		}
	}


	/// <summary>
	/// Owner has no ProtoMember tag, so it is never serialized and is unset on a freshly loaded
	/// Slot until code binds it again; SlotId is the member IBindable requires.
	/// </summary>
	[ProtoContract(AsReferenceDefault=true)]
	public partial class Slot : Base, IBindable
	{
        [ProtoMember(1)] public float PosX { get; set; }
        [ProtoMember(2)] public float PosY { get; set; }
        [ProtoMember(3)] public float SizeX { get; set; }
        [ProtoMember(4)] public float SizeY { get; set; }
        [ProtoMember(5)] public int SlotId { get; set; }
        public IBindable Owner { get; set; }
    }

    [ProtoContract(AsReferenceDefault=true)]
    public class Tutorial {
        [ProtoMember(1)] public int Index { get; set; }
        [ProtoMember(2, IsRequired = true)] public bool Enabled { get; set; }

        /// <summary>
        /// A new Tutorial is enabled and starts at index 0.
        /// </summary>
        public Tutorial() {
            Enabled = true;
            Index = 0;
        }
    }

    [ProtoContract(AsReferenceDefault=true)]
    public class ShopItem : Recipe {
        [ProtoMember(1)] public ShopItemType Type { get; set; }
        [ProtoMember(2)] public string Dependency { get; set; }
    }
}
