/*
 * CreateCookBook parses the cookbook once, keeps the parsed document in content, and builds
 * recipes, wants with their trigger maps, shop items and slots from it. CreateGameData,
 * NeedsUpgrade and Upgrade all read that same stored document through Version and CreateObjects,
 * so CreateCookBook has to run first. CreateObjects walks objectPaths in order and sets scope
 * while it works, so ids inside content resolve to objects made in the same pass. Outside that
 * pass scope is null, and Create(Recipe) resolves ids against the running game through Collection.
 * The per-element helpers all accept a missing element or attribute and return zero, null, an
 * empty list or a given fallback.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace DriftwoodIsland.Data
{
    /// <summary>
    /// Turns the content's XML into data: the cookbook into a CookBook, its objects into a new
    /// GameData, and the pieces that wants, gains and checks carry into their objects. The element
    /// names are the content's (XMLRemaper reads the same): items/resources/resource,
    /// people/person, locations/exploreLocations/explore, wants/want, stories/story, shop/shopItem.
    /// </summary>
    public class Factory
    {
        /// <summary>
        /// Numbers are parsed with the invariant culture, so "2.5" reads the same on a device whose
        /// locale uses a decimal comma.
        /// </summary>
        private static readonly CultureInfo invariant = CultureInfo.InvariantCulture;

        /// <summary>
        /// Where the objects stand in the cookbook, in the order they are made: items first, as
        /// people and locations refer to them.
        /// </summary>
        private static readonly string[] objectPaths = { "items/*/*", "people/*", "locations/*/*" };

        // The loaded cookbook's content: new games and upgrades take their objects from it.
        private XmlDocument content;

        // The objects that ids resolve to while content is read; null means the running game's.
        private Dictionary<string, Base> scope;

        /// <summary>
        /// Holds no state until CreateCookBook stores the content.
        /// </summary>
        public Factory()
        {
        }

        #region XML helpers
        /// <summary>
        /// A reader that skips whitespace and comments, so that each Read lands on a node that
        /// counts.
        /// </summary>
        public XmlReader CreateXMLReader(string xml)
        {
            // Fragment conformance lets the string hold several top-level elements, or text
            // outside a single root.
            return XmlReader.Create(new StringReader(xml), Settings(ConformanceLevel.Fragment));
        }

        public XmlDocument CreateXmlDocument(string xml)
        {
            XmlDocument document = new XmlDocument();
            // With no resolver, loading fetches no external DTD or entity that the XML names.
            document.XmlResolver = null;
            document.Load(XmlReader.Create(new StringReader(xml), Settings(ConformanceLevel.Document)));
            return document;
        }

        public string CreateXmlString(XmlNode node)
        {
            // Gives null for a null node, not an empty string.
            return node != null ? node.OuterXml : null;
        }

        public string CreateId(XmlReader reader)
        {
            // Moves the reader onto its first content node, then reads that node's id attribute.
            // The result is null when the attribute is absent.
            Start(reader);
            return reader.GetAttribute("id");
        }

        private static XmlReaderSettings Settings(ConformanceLevel level)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreWhitespace = true;
            settings.IgnoreComments = true;
            settings.IgnoreProcessingInstructions = true;
            settings.ConformanceLevel = level;
            return settings;
        }

        private static void Start(XmlReader reader)
        {
            // Only a fresh reader is advanced. A reader that already stands inside a document
            // stays where it is, so callers can hand over a reader positioned on a child element.
            if (reader.ReadState == ReadState.Initial)
            {
                reader.Read();
            }
            // Skips to the next content node, such as an element, passing over any declaration the
            // settings did not already drop.
            reader.MoveToContent();
        }

        /// <summary>
        /// The element the reader stands on (or, unread, starts with).
        /// </summary>
        private static XmlNode Node(XmlReader reader)
        {
            Start(reader);
            // ReadNode consumes the whole element with its subtree, so the reader ends up past it,
            // ready for the caller's next sibling.
            return new XmlDocument().ReadNode(reader);
        }

        private static string Text(XmlNode node, string name)
        {
            // A null node, a node without attributes or a missing attribute all give null. That
            // null is what lets every parser below read optional elements without checks.
            XmlAttribute attribute = node != null && node.Attributes != null ? node.Attributes[name] : null;
            return attribute != null ? attribute.Value : null;
        }

        private static float Float(XmlNode node, string name, float fallback = 0f)
        {
            float value;
            // A missing or unparsable value gives the fallback. For example, "1e2" parses to 100,
            // while "abc" or an absent attribute gives 0 unless another fallback is passed.
            return float.TryParse(Text(node, name), NumberStyles.Float, invariant, out value) ? value : fallback;
        }

        private static int Int(XmlNode node, string name)
        {
            // The value is parsed as a float and then rounded, so "2.6" gives 3 and "1.5" gives 2.
            // Math.Round rounds halves to even, so "2.5" also gives 2, and a missing value gives
            // 0.
            return (int)Math.Round(Float(node, name));
        }

        private static bool Bool(XmlNode node, string name, bool fallback = false)
        {
            bool value;
            // bool.TryParse accepts "true" or "false" in any case. Anything else, such as "1" or
            // "yes", gives the fallback.
            return bool.TryParse(Text(node, name), out value) ? value : fallback;
        }

        private static T Enum<T>(XmlNode node, string name, T fallback) where T : struct
        {
            T value;
            // Matching ignores case, so type="friend" gives ExploreType.Friend. An absent or
            // unknown name gives the fallback.
            return System.Enum.TryParse(Text(node, name), true, out value) ? value : fallback;
        }

        private T Resolve<T>(string id) where T : Base
        {
            // An empty or missing id refers to nothing, so no lookup is made.
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            if (scope == null)
            {
                // Outside CreateObjects the id is looked up among the running game's objects.
                return Collection.GetObject(id) as T;
            }
            Base obj;
            scope.TryGetValue(id, out obj);
            // An id that is missing from scope, or an object of another type, gives null through
            // the as cast.
            return obj as T;
        }
        #endregion

        #region Element parsers
        public Duration CreateDuration(XmlReader reader)
        {
            // Each public Create* parser reads the element the reader stands on (see Node) and
            // leaves the reader after it.
            return Duration(Node(reader));
        }

        public IconInfo CreateIconInfo(XmlReader reader)
        {
            return IconInfo(Node(reader));
        }

        public ItemModifier CreateItemModifier(XmlReader reader, string itemId)
        {
            // The item comes from itemId, not from the element, so the caller decides which id the
            // modifier refers to.
            return ItemModifier(Node(reader), itemId);
        }

        public SkillModifier CreateSkillModifier(XmlReader reader)
        {
            return SkillModifier(Node(reader));
        }

        public EnergyModifier CreateEnergyModifier(XmlReader reader)
        {
            return Modifier(Node(reader), new EnergyModifier());
        }

        public ItemAmountModifier CreateItemAmountModifier(XmlReader reader)
        {
            return Modifier(Node(reader), new ItemAmountModifier());
        }

        public DurationModifier CreateDurationModifier(XmlReader reader)
        {
            return Modifier(Node(reader), new DurationModifier());
        }

        public Want CreateWant(XmlReader reader)
        {
            return Want(Node(reader));
        }

        public FriendExplore CreateFriendExplore(XmlReader reader)
        {
            // Explore has already set Type from the element's type attribute. The next line
            // overrides it, so the result is a friend explore whatever the attribute says.
            FriendExplore explore = Explore(new FriendExplore(), Node(reader));
            explore.Type = ExploreType.Friend;
            return explore;
        }

        private static Duration Duration(XmlNode node)
        {
            Duration duration = new Duration();
            // A missing element gives a zero duration, since Int on a null node returns 0.
            duration.Days = Int(node, "days");
            duration.Hours = Int(node, "hours");
            duration.Minutes = Int(node, "minutes");
            duration.Seconds = Int(node, "seconds");
            return duration;
        }

        private static IconInfo IconInfo(XmlNode node)
        {
            IconInfo info = new IconInfo();
            if (node != null)
            {
                // Reads the id attributes of the icon and groupIcon child elements. A missing
                // child leaves its id null.
                info.IconId = Text(node["icon"], "id");
                info.GroupIconId = Text(node["groupIcon"], "id");
            }
            return info;
        }

        private static LookInfo LookInfo(XmlNode node)
        {
            LookInfo info = new LookInfo();
            // With a null node every id stays null. Person passes whatever lookInfo child exists.
            info.BodyIconId = Text(node, "body");
            info.HeadIconId = Text(node, "head");
            info.HairIconId = Text(node, "hair");
            info.ArmNotEquipedIconId = Text(node, "armNotEquiped");
            info.ArmEquipedIconId = Text(node, "armEquiped");
            return info;
        }

        /// <summary>
        /// title, description and subtitle hold a fallback text and, in i18n, the text's id.
        /// </summary>
        private static DescriptionInfo DescriptionInfo(XmlNode node)
        {
            DescriptionInfo info = new DescriptionInfo();
            if (node != null)
            {
                XmlNode title = node["title"], description = node["description"], subtitle = node["subtitle"];
                // A title or description without an i18n attribute gets id 0, which Localize
                // treats as having no translated text, so the inner text is kept.
                info.IsTip = Bool(node, "tip");
                info.Title = title != null ? title.InnerText : null;
                info.TitleId = Int(title, "i18n");
                info.Description = description != null ? description.InnerText : null;
                info.DescriptionId = Int(description, "i18n");
                info.Subtitle = subtitle != null ? subtitle.InnerText : null;
                info.SubtitleId = Int(subtitle, "i18n");
            }
            return info;
        }

        private static T Amount<T>(XmlNode node) where T : Amount, new()
        {
            // A missing element gives an amount with every number zero and every flag false. The
            // parsed current value goes into RawCurrent.
            T amount = new T();
            amount.Min = Float(node, "min");
            amount.Max = Float(node, "max");
            amount.RawCurrent = Float(node, "current");
            amount.Sequence = Float(node, "sequence");
            amount.Unlimited = Bool(node, "unlimited");
            amount.Overflow = Bool(node, "overflow");
            amount.Underflow = Bool(node, "underflow");
            return amount;
        }

        private ItemAmount ItemAmount(XmlNode node)
        {
            ItemAmount amount = Amount<ItemAmount>(node);
            amount.Item = Resolve<Item>(Text(node, "id"));
            // Chance falls back to 1, so an itemAmount without a chance attribute always counts.
            amount.Chance = Float(node, "chance", 1f);
            return amount;
        }

        private List<ItemAmount> ItemAmounts(XmlNode node)
        {
            List<ItemAmount> list = new List<ItemAmount>();
            if (node != null)
            {
                // Only direct itemAmount children count. Nested or differently named elements are
                // ignored.
                foreach (XmlNode child in node.SelectNodes("itemAmount"))
                {
                    list.Add(ItemAmount(child));
                }
            }
            // A missing parent element gives an empty list rather than null, so locations and
            // builds always carry a list.
            return list;
        }

        private static T Modifier<T>(XmlNode node, T modifier) where T : Modifier
        {
            modifier.Min = Float(node, "min");
            modifier.Max = Float(node, "max");
            // An absent attribute leaves its number at 0 and its target at null.
            modifier.Current = Float(node, "current");
            modifier.PercentCurrent = Float(node, "percentCurrent");
            modifier.PercentMax = Float(node, "percentMax");
            modifier.TargetMax = Text(node, "targetMax");
            modifier.TargetCurrent = Text(node, "targetCurrent");
            return modifier;
        }

        private ItemModifier ItemModifier(XmlNode node, string itemId)
        {
            ItemModifier modifier = Modifier(node, new ItemModifier());
            // Labor passes the modifier element's own id attribute here, so that id names the
            // produced resource.
            modifier.Item = Resolve<Item>(itemId);
            return modifier;
        }

        private static SkillModifier SkillModifier(XmlNode node)
        {
            SkillModifier modifier = Modifier(node, new SkillModifier());
            // A missing or unknown type gives SkillType.None.
            modifier.Type = Enum(node, "type", SkillType.None);
            return modifier;
        }

        private static List<SkillModifier> SkillModifiers(XmlNode node)
        {
            // Takes only the node's direct skillModifier children, in document order.
            return node.SelectNodes("skillModifier").Cast<XmlNode>().Select(SkillModifier).ToList();
        }
        #endregion

        #region Objects
        /// <summary>
        /// The object that an element of the content describes; null for an element that is none.
        /// </summary>
        private Base Create(XmlNode node)
        {
            // Chooses the object by element name. Any name not listed falls through to null, and
            // CreateObjects then skips that element.
            switch (node.Name)
            {
                case "resource":
                    return Item(new Resource(), node);
                case "part":
                    Part part = Item(new Part(), node);
                    // Parts default to the Building type.
                    part.Type = Enum(node, "type", PartType.Building);
                    return part;
                case "tool":
                    Tool tool = Item(new Tool(), node);
                    tool.SkillModifiers = SkillModifiers(node);
                    return tool;
                case "hat":
                    Hat hat = Item(new Hat(), node);
                    hat.SkillModifiers = SkillModifiers(node);
                    return hat;
                case "buff":
                    Buff buff = Item(new Buff(), node);
                    // One list holds the buff's skill modifiers first, then its energyModifier
                    // children read as EnergyModifier.
                    buff.Modifiers = new List<Modifier>(SkillModifiers(node));
                    buff.Modifiers.AddRange(node.SelectNodes("energyModifier").Cast<XmlNode>().Select(n => Modifier(n, new EnergyModifier())));
                    return buff;
                case "key":
                    Key key = Item(new Key(), node);
                    // Keys are hidden unless visible="true".
                    key.Visible = Bool(node, "visible");
                    return key;
                case "person":
                    return Person(node);
                case "explore":
                    // The type attribute picks the explore subclass. Default, a missing value or
                    // any other type gives a plain Explore.
                    switch (Enum(node, "type", ExploreType.Default))
                    {
                        case ExploreType.Friend: return Explore(new FriendExplore(), node);
                        case ExploreType.Hunt: return Explore(new HuntExplore(), node);
                        case ExploreType.Pirate: return Explore(new PirateExplore(), node);
                        default: return Explore(new Explore(), node);
                    }
                case "forage":
                    Forage forage = Location(new Forage(), node);
                    // Only the first gain/itemAmount is read. A forage without one gets a null
                    // ItemAmount.
                    XmlNode gain = node.SelectSingleNode("gain/itemAmount");
                    forage.ItemAmount = gain != null ? ItemAmount(gain) : null;
                    return forage;
                case "build":
                    return Build(node);
                case "labor":
                    return Labor(node);
                case "rehab":
                    return Location(new Rehab(), node);
                case "story":
                    Story story = Fill(new Story(), node);
                    // The story keeps its whole element as XML. Progress falls back to 1 when the
                    // attribute is absent, and every new story starts out marked new.
                    story.Content = node.OuterXml;
                    story.Progress = Float(node, "progress", 1f);
                    story.IgnoreInterupt = Bool(node, "ignoreInterupt");
                    story.IsNew = true;
                    return story;
                case "want":
                    return Want(node);
                case "shopItem":
                    ShopItem shopItem = Fill(new ShopItem(), node);
                    shopItem.Type = Enum(node, "type", ShopItemType.Other);
                    shopItem.Dependency = Text(node, "dependency");
                    // The whole shopItem element is kept, so its cost and gain children can be
                    // read from Content later.
                    shopItem.Content = node.OuterXml;
                    return shopItem;
            }
            return null;
        }

        /// <summary>
        /// What all objects share: id, group (the element's name unless given), lock (locked
        /// unless unlocked="true") and creation time.
        /// </summary>
        private static T Fill<T>(T obj, XmlNode node) where T : Base
        {
            obj.Id = Text(node, "id");
            // Group falls back to the element name, for example "resource" or "person".
            // CreateGameData lists objects by this value.
            obj.Group = Text(node, "group") ?? node.Name;
            obj.Generated = Text(node, "generated");
            // Every object gets a Lock here, so a freshly made object is never Lock-less.
            obj.Lock = new Lock();
            if (Bool(node, "unlocked"))
            {
                obj.Lock.State = false;
                // Count 1 records the unlock the same way Base.Unlock counts one, so an object
                // shipped unlocked is not treated as sealed if it is locked again later.
                obj.Lock.Count = 1;
            }
            // Base.IsOldEnough measures from this stamp. Objects added by Upgrade are stamped at
            // upgrade time, not at the start of the game.
            obj.CreationTime = Hourglass.ProjectedNow;
            return obj;
        }

        private static T Item<T>(T item, XmlNode node) where T : Item
        {
            Fill(item, node);
            item.Amount = Amount<Amount>(node["amount"]);
            item.Duration = Duration(node["duration"]);
            item.DescriptionInfo = DescriptionInfo(node["descriptionInfo"]);
            item.IconInfo = IconInfo(node["iconInfo"]);
            // Layout falls back to Back when the attribute is missing or unknown.
            item.Layout = Enum(node, "layout", ItemLayout.Back);
            return item;
        }

        private T Location<T>(T location, XmlNode node) where T : Location
        {
            Fill(location, node);
            location.Amount = Amount<Amount>(node["amount"]);
            location.Duration = Duration(node["duration"]);
            location.DescriptionInfo = DescriptionInfo(node["descriptionInfo"]);
            location.IconInfo = IconInfo(node["iconInfo"]);
            location.Cost = ItemAmounts(node["cost"]);
            return location;
        }

        /// <summary>
        /// An explore works on its discover, then on its search: its amount, duration and cost are
        /// the discover's (or, without one, the search's) until Explore.ChangeFromDiscoverToSearch.
        /// </summary>
        private T Explore<T>(T explore, XmlNode node) where T : Explore
        {
            Location(explore, node);
            // The slot attribute is matched against map slot ids by Explore.GetSlotBySlotId. A
            // missing attribute gives slot 0.
            explore.SlotId = Int(node, "slot");
            explore.Type = Enum(node, "type", ExploreType.Default);
            XmlNode discover = node["discover"], search = node["search"];
            if (discover != null)
            {
                explore.Discover = new Discover();
                explore.Discover.Lock = new Lock();
                explore.Discover.Amount = Amount<Amount>(discover["amount"]);
                explore.Discover.Duration = Duration(discover["duration"]);
                explore.Discover.Cost = ItemAmounts(discover["cost"]);
                // The explore takes the discover's amount, duration and cost objects as its own,
                // and keeps them until it moves to search.
                explore.Amount = explore.Discover.Amount;
                explore.Duration = explore.Discover.Duration;
                explore.Cost = explore.Discover.Cost;
            }
            if (search != null)
            {
                explore.Search = new Search();
                explore.Search.Lock = new Lock();
                explore.Search.Amount = Amount<Amount>(search["amount"]);
                explore.Search.Duration = Duration(search["duration"]);
                explore.Search.Cost = ItemAmounts(search["cost"]);
                // Parts stay apart from the search's cost. Explore.HasAvailableParts checks this
                // list for any part that is not empty.
                explore.Search.Parts = ItemAmounts(search["parts"]);
                if (discover == null)
                {
                    // An explore without a discover starts straight in its search phase.
                    explore.Amount = explore.Search.Amount;
                    explore.Duration = explore.Search.Duration;
                    explore.Cost = explore.Search.Cost;
                }
            }
            return explore;
        }

        private Build Build(XmlNode node)
        {
            Build build = Location(new Build(), node);
            // A missing tier element still gives a Tier, with a null id, zero level and order, not
            // visible, and both enums None.
            XmlNode tier = node["tier"];
            build.Tier = new Tier();
            build.Tier.Id = Text(tier, "id");
            build.Tier.Level = Int(tier, "level");
            build.Tier.Visible = Bool(tier, "visible");
            build.Tier.Type = Enum(tier, "type", BuildType.None);
            build.Tier.Category = Enum(tier, "category", BuildCategory.None);
            build.Tier.Order = Int(tier, "order");
            // Parts is an empty list when there is no parts element, so Build.NumberOfParts then
            // returns 0.
            build.Parts = ItemAmounts(node["parts"]);
            build.SlotId = Int(node, "slot");
            build.Question = Bool(node, "question");
            return build;
        }

        /// <summary>
        /// tier gives the level, slots and the most workers (limit); itemModifier the resource and
        /// its production an hour; factor the base and skill factors.
        /// </summary>
        private Labor Labor(XmlNode node)
        {
            Labor labor = Location(new Labor(), node);
            XmlNode tier = node["tier"], factor = node["factor"], modifier = node["itemModifier"];
            // A missing tier or factor element gives zero levels, slots, limit and factors.
            labor.Level = Int(tier, "level");
            labor.Slots = Int(tier, "slots");
            labor.Limit = Int(tier, "limit");
            // A labor without an itemModifier child gets a null ItemModifier.
            labor.ItemModifier = modifier != null ? ItemModifier(modifier, Text(modifier, "id")) : null;
            labor.BaseFactor = Float(factor, "base");
            labor.SkillFactor = Float(factor, "skill");
            labor.Unlimited = Bool(node, "unlimited");
            labor.Type = Enum(node, "type", LaborType.Resource);
            return labor;
        }

        private Person Person(XmlNode node)
        {
            Person person = Fill(new Person(), node);
            person.DescriptionInfo = DescriptionInfo(node["descriptionInfo"]);
            person.IconInfo = IconInfo(node["iconInfo"]);
            person.LookInfo = LookInfo(node["lookInfo"]);
            // Energy is read as an Energy, a subtype of Amount, with the same attributes.
            person.Energy = Amount<Energy>(node["energy"]);
            person.Charge = Amount<Amount>(node["charge"]);
            person.Vanilla = Bool(node, "vanilla");
            person.Skills = new List<Skill>();
            // Every skill is a full amount with min, max and current, plus a type and a hidden
            // flag.
            foreach (XmlNode child in node.SelectNodes("skills/skill"))
            {
                Skill skill = Amount<Skill>(child);
                skill.Type = Enum(child, "type", SkillType.None);
                skill.IsHidden = Bool(child, "hidden");
                person.Skills.Add(skill);
            }
            XmlNode equipment = node["equipment"];
            person.Equipment = new Equipment();
            // Without an equipment element both CanEquip flags stay true, and no tool or hat is
            // set.
            person.Equipment.CanEquipTool = Bool(equipment, "canEquipTool", true);
            person.Equipment.CanEquipHat = Bool(equipment, "canEquipHat", true);
            // Inside CreateObjects items are made before people (see objectPaths), so equipment
            // ids can already resolve in scope.
            person.Equipment.Tool = Resolve<Tool>(Text(equipment, "tool"));
            person.Equipment.Hat = Resolve<Hat>(Text(equipment, "hat"));
            return person;
        }

        /// <summary>
        /// A want fires once unless its amount says otherwise.
        /// </summary>
        private static Want Want(XmlNode node)
        {
            Want want = Fill(new Want(), node);
            want.Content = node.OuterXml;
            if (node["amount"] != null)
            {
                // The content's amount replaces the default entirely, so its max and current
                // decide how often the want fires.
                want.Amount = Amount<Amount>(node["amount"]);
            }
            else
            {
                want.Amount = new Amount();
                want.Amount.Max = 1;
                // With Max 1 and current 1, the want has exactly one firing available.
                want.Amount.RawCurrent = 1;
            }
            return want;
        }

        /// <summary>
        /// The object a recipe describes (a story, a want...), its id the recipe's unless the
        /// content names one.
        /// </summary>
        public Base Create(Recipe recipe)
        {
            // A missing recipe, or one with empty content, gives null and parses nothing.
            if (recipe == null || string.IsNullOrEmpty(recipe.Content))
            {
                return null;
            }
            // scope is null here, so any ids in the recipe resolve against the running game's
            // objects.
            Base obj = Create(CreateXmlDocument(recipe.Content).DocumentElement);
            if (obj != null && string.IsNullOrEmpty(obj.Id))
            {
                obj.Id = recipe.Id;
            }
            return obj;
        }

        /// <summary>
        /// Makes the cookbook's objects that existing lacks; ids resolve to existing ones first.
        /// </summary>
        private List<Base> CreateObjects(Dictionary<string, Base> existing)
        {
            List<Base> made = new List<Base>();
            // Works on a copy, so the caller's dictionary is not changed. Objects made in this
            // pass become visible to later elements' lookups.
            scope = new Dictionary<string, Base>(existing);
            try
            {
                foreach (string path in objectPaths)
                {
                    foreach (XmlNode node in content.DocumentElement.SelectNodes(path))
                    {
                        string id = Text(node, "id");
                        // Elements without an id, and ids already present, are skipped. An id that
                        // appears twice in the content keeps only the first element, and an
                        // element Create does not know gives null.
                        Base obj = id == null || scope.ContainsKey(id) ? null : Create(node);
                        if (obj != null)
                        {
                            scope.Add(id, obj);
                            made.Add(obj);
                        }
                    }
                }
            }
            finally
            {
                // Cleared even if parsing throws, so later lookups go back to the running game.
                scope = null;
            }
            return made;
        }

        private CookBookVersion Version()
        {
            XmlElement root = content.DocumentElement;
            CookBookVersion version = new CookBookVersion();
            // Both numbers go through Int, so a missing version or revision reads as 0.
            version.Version = Int(root, "version");
            version.Revision = Int(root, "revision");
            version.Tag = Text(root, "tag");
            return version;
        }
        #endregion

        #region CookBook and GameData
        /// <summary>
        /// Reads the cookbook: its recipes (stories and other templates), wants with their
        /// triggers, shop items, and the map and camp slots. Its objects go to new games.
        /// </summary>
        public CookBook CreateCookBook(string xml)
        {
            // Stored for CreateGameData, NeedsUpgrade and Upgrade, which read this same document
            // afterwards.
            content = CreateXmlDocument(xml);
            XmlElement root = content.DocumentElement;
            CookBookVersion version = Version();
            CookBook cookBook = new CookBook();
            cookBook.Version = version.Version;
            cookBook.Revision = version.Revision;
            cookBook.Tag = version.Tag;

            // Stories and recipes share one dictionary keyed by id. A later element with the same
            // id replaces an earlier one, and Group records which list it came from.
            foreach (XmlNode node in root.SelectNodes("stories/*|recipes/*"))
            {
                Recipe recipe = new Recipe();
                recipe.Id = Text(node, "id");
                recipe.Group = node.Name;
                recipe.Content = node.OuterXml;
                cookBook.Recipes[recipe.Id] = recipe;
            }

            foreach (XmlNode node in root.SelectNodes("wants/want"))
            {
                // Want keys are their positions in document order (0, 1, 2...), taken as the count
                // before each add.
                int id = cookBook.Wants.Count;
                Want want = Want(node);
                List<string> triggers = GetParsedTriggersFromWant(want);
                cookBook.Wants.Add(id, want);
                // ReverseTriggers maps a want to its trigger ids, and Triggers maps each trigger
                // id to the wants it can fire. For example, if wants 0 and 2 both list "camp",
                // Triggers["camp"] is [0, 2].
                cookBook.ReverseTriggers.Add(id, triggers);
                foreach (string trigger in triggers)
                {
                    List<int> ids;
                    if (!cookBook.Triggers.TryGetValue(trigger, out ids))
                    {
                        cookBook.Triggers.Add(trigger, ids = new List<int>());
                    }
                    ids.Add(id);
                }
            }

            foreach (XmlNode node in root.SelectNodes("shop/shopItem"))
            {
                // Create returns a ShopItem for a shopItem element. A duplicate id replaces the
                // earlier item.
                ShopItem item = (ShopItem)Create(node);
                cookBook.ShopItems[item.Id] = item;
            }

            XmlNode map = root["map"], camp = root["camp"];
            if (map != null)
            {
                cookBook.Map.NumOfHorizontalTiles = Int(map, "horizontalTiles");
                cookBook.Map.NumOfVerticalTiles = Int(map, "verticalTiles");
                cookBook.Map.TileWidth = Float(map, "tileWidth");
                cookBook.Map.TileHeight = Float(map, "tileHeight");
                foreach (XmlNode node in map.SelectNodes("slot"))
                {
                    // The dynamic attribute picks the dictionary. Slots are keyed by slot id, so a
                    // repeated id replaces the earlier slot.
                    Slot slot = Slot(node);
                    (Bool(node, "dynamic") ? cookBook.Map.DynamicSlots : cookBook.Map.FixedSlots)[slot.SlotId] = slot;
                }
            }
            if (camp != null)
            {
                foreach (XmlNode node in camp.SelectNodes("slot"))
                {
                    Slot slot = Slot(node);
                    // Slots without a tier attribute are grouped under the empty-string key.
                    string tier = Text(node, "tier") ?? string.Empty;
                    List<Slot> slots;
                    if (!cookBook.Camp.Tiers.TryGetValue(tier, out slots))
                    {
                        cookBook.Camp.Tiers.Add(tier, slots = new List<Slot>());
                    }
                    slots.Add(slot);
                    // Each camp slot is listed both under its tier and by its id.
                    cookBook.Camp.Slots[slot.SlotId] = slot;
                }
            }
            return cookBook;
        }

        private static Slot Slot(XmlNode node)
        {
            Slot slot = new Slot();
            // Slot ids are rounded through Int, just as explore and build slot attributes are, so
            // all these ids compare as integers.
            slot.SlotId = Int(node, "id");
            slot.PosX = Float(node, "x");
            slot.PosY = Float(node, "y");
            slot.SizeX = Float(node, "width");
            slot.SizeY = Float(node, "height");
            return slot;
        }

        /// <summary>
        /// A new game: the cookbook's objects in their first state.
        /// </summary>
        public GameData CreateGameData()
        {
            GameData gameData = new GameData();
            // The new game's object table is empty, so every cookbook object with an id is made.
            foreach (Base obj in CreateObjects(gameData.Objects))
            {
                gameData.Objects.Add(obj.Id, obj);
                List<Base> group;
                if (!gameData.Groups.TryGetValue(obj.Group, out group))
                {
                    gameData.Groups.Add(obj.Group, group = new List<Base>());
                }
                // Objects are also listed by group, in the order objectPaths made them.
                group.Add(obj);
            }
            // The save is stamped with the cookbook's version and revision, which NeedsUpgrade
            // compares later.
            gameData.CookBookVersion = Version();
            gameData.Achievements = new List<AchievementInfo>();
            return gameData;
        }

        /// <summary>
        /// Whether a save was made with an older cookbook than the loaded one.
        /// </summary>
        public bool NeedsUpgrade(GameData gameData)
        {
            CookBookVersion saved = gameData.CookBookVersion, current = Version();
            // The version is compared first, then the revision. For example, a save at 3.2 against
            // a cookbook at 3.5 needs an upgrade; 4.0 against 3.5 does not, nor does an equal
            // pair. A save with no version always does.
            return saved == null || saved.Version < current.Version
                || (saved.Version == current.Version && saved.Revision < current.Revision);
        }

        /// <summary>
        /// Brings a save up to the loaded cookbook: adds the objects it lacks, then sets up the
        /// wants as a load does.
        /// </summary>
        public void Upgrade()
        {
            GameData gameData = Collection.GameData;
            // Only ids the save lacks are made. Objects that already exist in the save stay as
            // saved and are not refreshed from the content.
            foreach (Base obj in CreateObjects(gameData.Objects))
            {
                Collection.AddObject(obj);
            }
            // The save is stamped at once, so NeedsUpgrade then reports false for it.
            gameData.CookBookVersion = Version();
            // Registration runs before binding, so LoadWantsToCookbook works over the cookbook's
            // wants as they stand after it.
            RegisterGeneratedWants();
            LoadWantsToCookbook(gameData);
            WantManager.CleanUpWants();
        }
        #endregion

        #region Wants
        /// <summary>
        /// The ids whose work triggers the want: its trigger element's children.
        /// </summary>
        public List<string> GetParsedTriggersFromWant(Want want)
        {
            List<string> triggers = new List<string>();
            // The want's stored XML is parsed again on each call. Only a trigger element directly
            // under the want's root counts.
            XmlNode trigger = CreateXmlDocument(want.Content).DocumentElement["trigger"];
            if (trigger != null)
            {
                foreach (XmlNode node in trigger.ChildNodes)
                {
                    string id = Text(node, "id");
                    // Children without an id are skipped, and an id listed twice counts once, in
                    // first-seen order.
                    if (!string.IsNullOrEmpty(id) && !triggers.Contains(id))
                    {
                        triggers.Add(id);
                    }
                }
            }
            return triggers;
        }

        /// <summary>
        /// Generated objects keep their wants in no content: the buffs' and the friends' explores'
        /// wants are made again for the game's objects.
        /// </summary>
        public void RegisterGeneratedWants()
        {
            // Works over a snapshot of the objects, so changes made to the game's objects during
            // the loop do not break the enumeration.
            foreach (Base obj in Collection.GameData.Objects.Values.ToList())
            {
                // Every buff with any non-empty Generated value is registered. Explores are
                // registered only when Generated is exactly "friend".
                if (obj is Buff && !string.IsNullOrEmpty(obj.Generated))
                {
                    BuffTemplates.RegisterWant(obj as Buff);
                }
                else if (obj is Explore && obj.Generated == "friend")
                {
                    ExploreTemplates.UpdateFriendExplore(obj as Explore);
                }
            }
        }

        /// <summary>
        /// Binds the wants to the game's: a want whose amount the game holds takes it, else the game
        /// holds the want's, so that what the wants use up is saved.
        /// </summary>
        public void LoadWantsToCookbook(GameData gameData)
        {
            foreach (Want want in Collection.CookBook.Wants.Values)
            {
                // Wants without an id have no key in WantAmounts, so their use is never saved or
                // restored.
                if (string.IsNullOrEmpty(want.Id))
                {
                    continue;
                }
                Amount amount;
                if (gameData.WantAmounts.TryGetValue(want.Id, out amount))
                {
                    // The saved amount replaces the one parsed from content, so what a want has
                    // used up carries over between sessions.
                    want.Amount = amount;
                }
                else
                {
                    // The game stores the want's own Amount object, so later changes to it are
                    // what gets saved.
                    gameData.WantAmounts[want.Id] = want.Amount;
                }
            }
        }
        #endregion

        #region Saving
        /// <summary>
        /// Fills the texts from their ids in the current language.
        /// </summary>
        public void Localize(GameData gameData)
        {
            foreach (Base obj in gameData.Objects.Values)
            {
                // Only locations, people and items carry description texts. Other objects, and
                // ones without a DescriptionInfo, are skipped.
                DescriptionInfo info = obj is Location ? (obj as Location).DescriptionInfo
                    : obj is Person ? (obj as Person).DescriptionInfo
                    : obj is Item ? (obj as Item).DescriptionInfo : null;
                if (info == null)
                {
                    continue;
                }
                // Id 0 means no i18n id was given, so the content's fallback text stays in place.
                if (info.TitleId != 0)
                {
                    info.Title = Localization.Get(info.TitleId);
                }
                if (info.DescriptionId != 0)
                {
                    info.Description = Localization.Get(info.DescriptionId);
                }
                if (info.SubtitleId != 0)
                {
                    info.Subtitle = Localization.Get(info.SubtitleId);
                }
            }
        }

        /// <summary>
        /// Puts into a copy of the game about to be saved what lives outside it: the wants' amounts
        /// (those made since the load too) and the labor tracking.
        /// </summary>
        public void BeforeSerialize(GameData gameData)
        {
            // A snapshot again, so the cookbook's want table can change without breaking this
            // loop.
            foreach (Want want in Collection.CookBook.Wants.Values.ToList())
            {
                if (!string.IsNullOrEmpty(want.Id) && want.Amount != null)
                {
                    // Overwrites any earlier entry with the want's current amount, so the save
                    // gets the latest values.
                    gameData.WantAmounts[want.Id] = want.Amount;
                }
            }
            // Without a running LaborManager, the world's labor tracking is left as it is.
            if (LaborManager.Instance != null)
            {
                gameData.World.LaborTracking = LaborManager.Instance.Save();
            }
        }
        #endregion
    }
}
