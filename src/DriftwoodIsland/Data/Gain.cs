/*
 * Carries out reward and effect commands written as XML. Parse scans the document, and each
 * element whose name is in the commands list is cut out whole and passed to its handler. Most
 * handlers ask Filter for the target objects, then unlock, lock, modify or create them.
 * Commands.Origin, the object that set off the commands, shapes the targets and animations; the
 * overload taking a TriggeredWant sets it and the progress field for one run, then restores both.
 * IsNew decides whether handlers queue view refreshes and fly-in animations through
 * AnimationSequence.
 */
using DriftwoodIsland.Logic;
using System.Collections.Generic;
using System.Xml;
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace DriftwoodIsland.Data
{
    public static class Gain
    {
        /// <summary>
        /// Element names that Parse runs as commands. Other elements are stepped into, so commands
        /// nested inside them are still found.
        /// </summary>
        static List<string> commands = new List<string>(new string[] 
        {
            "unlock",
            "lock",
            "story",
            "itemModifier",
            "skillModifier",
            "energyModifier",
            "healthModifier",
            "itemAmountModifier",
            "durationModifier",
            "upgrade",
            "world",
            "login",
            "rateApp",
            "likePage",
            "inviteFriends",
            "support",
            "addMemory",
            "removeMemory"
        });

        /// <summary>
        /// When false, state changes still happen, but handlers queue no view refreshes or
        /// animations and unlocked objects are not marked new.
        /// </summary>
        public static bool IsNew = true;

        // the progress a want was checked at, given to the stories it starts
        static float progress = 1;

        /// <summary>
        /// Origin is swapped in only when the trigger carries one; otherwise the current origin
        /// stays. Both Origin and progress are put back after the run, so later calls don't see
        /// this want's values.
        /// </summary>
        public static void Parse(TriggeredWant triggered)
        {
            Base temp = Commands.Origin;
            if (triggered.origin != null)
            {
                Commands.Origin = triggered.origin;
            }
            progress = triggered.checkInfo.progress;

            Parse(triggered.want.Content);

            progress = 1;
            Commands.Origin = temp;
        }

        /// <summary>
        /// ReadOuterXml leaves the reader on the node after the command, so the inner loop checks
        /// that node at once. Calling Read first would step past a command that directly follows
        /// another.
        /// </summary>
        public static void Parse(string xml)
        {
            XmlReader reader = Collection.Factory.CreateXMLReader(xml);

            while (reader.Read())
            {
                while (reader.NodeType == XmlNodeType.Element && commands.IndexOf(reader.Name) > -1)
                {
                    string type = reader.Name;
                    string xmlTypeBlock = reader.ReadOuterXml();

                    switch (type)
                    {
                        case "unlock": GainUnlock(xmlTypeBlock); break;
                        case "lock": GainLock(xmlTypeBlock); break;
                        case "story": GainStory(xmlTypeBlock); break;
						case "itemModifier": GainItemModifier(xmlTypeBlock); break;
                        case "skillModifier": GainSkillModifier(xmlTypeBlock); break;
                        case "energyModifier": GainEnergyModifier(xmlTypeBlock); break;
                        case "healthModifier": GainEnergyModifier(xmlTypeBlock); break;
                        case "itemAmountModifier": GainItemAmountModifier(xmlTypeBlock); break;
                        case "durationModifier": GainDurationModifier(xmlTypeBlock); break;
                        case "upgrade": GainUpgrade(xmlTypeBlock); break;
                        case "world": GainWorld(xmlTypeBlock); break;
                        case "login": GainLogin(xmlTypeBlock); break;
                        case "rateApp": GainRateApp(xmlTypeBlock); break;
                        case "likePage": GainLikePage(xmlTypeBlock); break;
                        case "inviteFriends": GainInviteFriends(xmlTypeBlock); break;
                        case "support": GainSupport(xmlTypeBlock); break;
                        case "addMemory": GainAddMemory(xmlTypeBlock); break;
                        case "removeMemory": GainRemoveMemory(xmlTypeBlock); break;
                    }
                }
            }
        }

        /// <summary>
        /// ReadToFollowing finds every energyModifier at any depth, and ReadSubtree hands the
        /// factory a reader limited to that one element. Nothing is applied; the modifiers are only
        /// returned.
        /// </summary>
        public static List<EnergyModifier> FindEnergyModifiers(string xml)
        {
            List<EnergyModifier> result = new List<EnergyModifier>();
            XmlReader reader = Collection.Factory.CreateXMLReader(xml);
            while (reader.ReadToFollowing("energyModifier"))
            {
                result.Add(Collection.Factory.CreateEnergyModifier(reader.ReadSubtree()));
            }
            reader.Close();
            return result;
        }

        /// <summary>
        /// Same scan as FindEnergyModifiers, for skillModifier elements.
        /// </summary>
        public static List<SkillModifier> FindSkillModifiers(string xml)
        {
            List<SkillModifier> result = new List<SkillModifier>();
            XmlReader reader = Collection.Factory.CreateXMLReader(xml);
            while (reader.ReadToFollowing("skillModifier"))
            {
                result.Add(Collection.Factory.CreateSkillModifier(reader.ReadSubtree()));
            }
            reader.Close();
            return result;
        }

        /// <summary>
        /// Filter selects the targets from the child elements. The memory id comes from the id
        /// attribute of the command element itself, read by a second reader. The memory list is
        /// created when absent, and an id is stored at most once per object.
        /// </summary>
        private static void GainAddMemory(string xml)
        {
            List<Base> list = Collection.Filter.Parse(xml, Commands.Origin);
            XmlReader reader = Collection.Factory.CreateXMLReader(xml);
            reader.Read();
            string memoryId = reader.GetAttribute("id");
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Memory == null)
                    list[i].Memory = new List<string>();
                if (!list[i].Memory.Contains(memoryId))
                    list[i].Memory.Add(memoryId);
            }
        }

        /// <summary>
        /// Objects with no memory list, or without this id, are skipped.
        /// </summary>
        private static void GainRemoveMemory(string xml)
        {
            List<Base> list = Collection.Filter.Parse(xml, Commands.Origin);
            XmlReader reader = Collection.Factory.CreateXMLReader(xml);
            reader.Read();
            string memoryId = reader.GetAttribute("id");
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Memory != null && list[i].Memory.Contains(memoryId))
                    list[i].Memory.Remove(memoryId);
            }
        }

        /// <summary>
        /// Opens a mail draft to the support address; the command's content is not read.
        /// </summary>
        private static void GainSupport(string xml)
        {
            Application.OpenURL("mailto:support@islandstudio.example?subject=Feedback%20Tinker%20Island");
        }

        /// <summary>
        /// The command's content is not read; the invite goes through the social connection.
        /// </summary>
        private static void GainInviteFriends(string xml)
        {
            SocialManager.GetConnection<FacebookConnection>().InviteFriends();
        }

        /// <summary>
        /// Records the event for analytics before opening the page link.
        /// </summary>
        private static void GainLikePage(string xml)
		{
            //GA stats
            AnalyticsManager.SendEvent("social_event", new Dictionary<string,object>() { { "context", "FB like page"} });
            //open
            Application.OpenURL(string.Format("fb://page/{0}", "YOUR_FACEBOOK_PAGE_ID"));
        }

        /// <summary>
        /// The store link is built from this app's bundle identifier, so it points at the running
        /// app's own listing.
        /// </summary>
        private static void GainRateApp(string xml)
        {
            //GA stats
            AnalyticsManager.SendEvent("social_event", new Dictionary<string,object>() { { "context", "Rate App"} });
            //open store
            Application.OpenURL(string.Format("market://details?id={0}", Application.bundleIdentifier));
        }

        /// <summary>
        /// The service attribute of the command element chooses the connection. A missing, empty or
        /// unlisted service does nothing, and a connection that is already logged in is not
        /// connected again.
        /// </summary>
        private static void GainLogin(string xml)
        {
            XmlNode node = Collection.Factory.CreateXmlDocument(xml);
            node = node.FirstChild; // skip main node
            string service = node.Attributes["service"] != null ? node.Attributes["service"].Value : null;
            if (!string.IsNullOrEmpty(service))
            {
                switch (service)
                {
                    case "facebook":
                        {
                            FacebookConnection connection = SocialManager.GetConnection<FacebookConnection>();
                            if (!connection.IsLoggedIn) connection.Connect();
                            break;
                        }
                    case "kongregate":
                        {
                            KongregateConnection connection = SocialManager.GetConnection<KongregateConnection>();
                            if (!connection.IsLoggedIn) connection.Connect();
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Each attribute is optional: bool.TryParse fails on a missing or non-boolean value, so
        /// that flag is left alone and no refresh is queued for it. Each flag that is set queues a
        /// refresh of the view that shows it, so one command may queue the camp view several times.
        /// </summary>
        private static void GainWorld(string xml)
        {
            XmlReader reader = Collection.Factory.CreateXMLReader(xml);
            reader.Read();

            bool useParts = false;
            if (bool.TryParse(reader.GetAttribute("useParts"), out useParts))
            {
                Collection.GameData.World.UseParts = useParts;
                AnimationSequence.Add(Game.ExploreView.RefreshDelay());
                AnimationSequence.Add(Game.BuildView.RefreshDelay());
            }

            bool useSteamEngine = false;
            if (bool.TryParse(reader.GetAttribute("useSteamEngine"), out useSteamEngine))
            {
                Collection.GameData.World.UseSteamEngine = useSteamEngine;
                AnimationSequence.Add(Game.CampView.RefreshDelay());
            }

            bool useBottle = false;
            if (bool.TryParse(reader.GetAttribute("useBottle"), out useBottle))
            {
                Collection.GameData.World.UseBottle = useBottle;
                AnimationSequence.Add(Game.CampView.RefreshDelay());
            }
            bool usePackage = false;
            if (bool.TryParse(reader.GetAttribute("usePackage"), out usePackage))
            {
                Collection.GameData.World.UsePackage = usePackage;
                AnimationSequence.Add(Game.CampView.RefreshDelay());
            }
            bool useNewBuyerPack = false;
            if (bool.TryParse(reader.GetAttribute("useNewBuyerPack"), out useNewBuyerPack))
            {
                Collection.GameData.World.UseNewBuyerPack = useNewBuyerPack;
                AnimationSequence.Add(Game.CampView.RefreshDelay());
            }
            bool usePearls = false;
            if (bool.TryParse(reader.GetAttribute("usePearls"), out usePearls))
            {
                Collection.GameData.World.UsePearls = usePearls;
                AnimationSequence.Add(Game.BuildView.RefreshDelay(.5f));
            }

            bool useHeal = false;
            if (bool.TryParse(reader.GetAttribute("useHeal"), out useHeal))
            {
                Collection.GameData.World.UseHeal = useHeal;
                AnimationSequence.Add(Game.BuildView.RefreshDelay(.5f));
            }
        }

        /// <summary>
        /// Both ids are resolved to locations before Commands.Upgrade runs. With IsNew set, the
        /// view groups holding either location are refreshed afterwards.
        /// </summary>
        private static void GainUpgrade(string xml)
        {
            XmlReader reader = Collection.Factory.CreateXMLReader(xml);
            reader.Read();
            string from = reader.GetAttribute("from");
            string to = reader.GetAttribute("to");

            Location fromLocation = Collection.GetObject<Location>(from);
            Location toLocation = Collection.GetObject<Location>(to);

            Commands.Upgrade(fromLocation, toLocation);

            if (IsNew)
            {
                List<Base> list = new List<Base>();
                list.Add(fromLocation);
                list.Add(toLocation);
                foreach (BasicView v in Game.GetGroupsToBeRefreshed(list))
                {
                    AnimationSequence.Add(v.RefreshDelay(0.1f));
                }
            }
        }

        /// <summary>
        /// Unlocks every filtered target. For each new Location target it also queues a return to
        /// the main view, selection of the origin, and an icon flying from the origin's view to the
        /// target's view. The origin is Commands.Origin itself if it is a Location, or a Story's
        /// location. Without both an origin location and a Location target, the animation is
        /// skipped for that target.
        /// </summary>
        private static void GainUnlock(string xml)
        {
            List<Base> list = Collection.Filter.Parse(xml, Commands.Origin);

            for (int i = 0; i < list.Count; i++)
            {
                list[i].Unlock();
                // An object counts as new only while IsNew is set and its Lock count equals one
                // after unlocking.
                list[i].IsNew = IsNew && list[i].Lock.Count == 1f;
                
                if (list[i].IsNew)
				{
                    // main position
                    AnimationSequence.Add(Game.CloseToMain());

                    // get animation positions
                    Location origin = null;
                    Location location = null;
                    if (Commands.Origin != null && Commands.Origin is Location) origin = Commands.Origin as Location;
                    else if (Commands.Origin is Story) origin = (Commands.Origin as Story).Location;

                    if (list[i] != null && list[i] is Location) location = list[i] as Location;

                    if (origin == null || location == null) continue;

                    RectTransform fromPosition = null;
                    RectTransform toPosition = null;

					// highlight new and select
					if (origin is Explore)
					{
						fromPosition = Game.ExploreView.HandleView.AnimationTarget;
						AnimationSequence.Add(Game.ExploreView.SelectDelay(origin as Explore));
						AnimationSequence.Add(Game.ExploreView.FocusDelay(origin as Explore));
						AnimationSequence.Add(Game.ExploreView.HandleView.RefreshDelay(0f, 0.2f));
					}
					else if (origin is Forage)
					{
                        // locations with inside do not have a target yet
						continue;
                    }
					else if (origin is Build)
					{
						fromPosition = Game.BuildView.HandleView.AnimationTarget;
						AnimationSequence.Add(Game.BuildView.SelectDelay(origin as Build));
						AnimationSequence.Add(Game.BuildView.FocusDelay(origin as Build));
						AnimationSequence.Add(Game.BuildView.HandleView.RefreshDelay(0f, 0.2f));
					}
					else if (origin is Labor)
					{
						fromPosition = Game.LaborView.HandleView.AnimationTarget;
						AnimationSequence.Add(Game.LaborView.SelectDelay(origin as Labor));
						AnimationSequence.Add(Game.LaborView.FocusDelay(origin as Labor));
						AnimationSequence.Add(Game.LaborView.HandleView.RefreshDelay(0f, 0.2f));
					}

					// start animation
					// check, origin and location type
					if (location.GetType() == origin.GetType()) continue;

					// Explore targets get no fly-in. A target of the same type as its origin was
					// already skipped just above, after its selection was queued.
					if (location is Explore)
					{
                        continue;
					}
					if (location is Forage)
					{
						toPosition = Game.ForageView.HandleView.AnimationTarget;
					}
					else if (location is Build)
					{
						toPosition = Game.BuildView.HandleView.AnimationTarget;
					}
					else if (location is Labor)
					{
						toPosition = Game.LaborView.HandleView.AnimationTarget;
					}

					// play particles to fly in new stuff, but not for old things
                    if (location.IsNew)
                        AnimationSequence.AnimateIcon(location, fromPosition, toPosition);
                }
            }

            // Refreshes run for all targets after the loop, including those the loop skipped with
            // continue.
            if (IsNew)
            {
                foreach (BasicView v in Game.GetGroupsToBeRefreshed(list))
                {
                    AnimationSequence.Add(v.RefreshDelay(0.1f));
                }
            }
        }

        /// <summary>
        /// Each target is locked through LockExtension; refreshes follow only when IsNew is set.
        /// </summary>
        private static void GainLock(string xml)
        {
            List<Base> list = Collection.Filter.Parse(xml, Commands.Origin);

            for (int i = 0; i < list.Count; i++)
            {
                LockExtension.Lock(list[i]);
            }

            if (IsNew)
            {
                foreach (BasicView v in Game.GetGroupsToBeRefreshed(list))
                {
                    AnimationSequence.Add(v.RefreshDelay(0.1f));
                }
            }
        }

        /// <summary>
        /// The recipe is looked up by the command's id. An unknown id leaves recipe null, and when
        /// the factory yields nothing no story starts.
        /// </summary>
        private static void GainStory(string xml)
        {
            XmlReader reader = Collection.Factory.CreateXMLReader(xml);
            reader.Read();
            string id = reader.GetAttribute("id");
            Recipe recipe = null;

            Collection.CookBook.Recipes.TryGetValue(id, out recipe);
            Base b = Collection.Factory.Create(recipe);
            if (b == null)
            {
                return;
            }

            Story story = b as Story;
            // The story never starts further along than the want was. With progress 0.4 from a
            // trigger, a story at 1 starts at 0.4. Outside a triggered want progress is 1, so the
            // story keeps its own value.
            story.Progress = Mathf.Min(story.Progress, progress);
            // A Location origin ties the story to that place and to a new list of its current
            // workers, so later changes to the assignment's list don't change the story's people.
            // A Person origin gives a placeless story for that person. Any other origin keeps what
            // the factory set.
            if (Commands.Origin is Location)
            {
                Location loc = Commands.Origin as Location;
                story.Location = loc;
                story.People = new List<Person>(loc.Assignment.People);
            }
            else if (Commands.Origin is Person)
            {
                story.Location = null;
                story.People = new List<Person>();
                story.People.Add(Commands.Origin as Person);
            }

            // The story is attached to its location only when AddStory accepts it; the analytics
            // event is sent either way.
            if (Collection.AddStory(story.Id, story))
            {
                LocationExtension.AddStory(story.Location, story);
            }

            //GA stats
            AnalyticsManager.SendEvent("story_start", new Dictionary<string, object>() { { "story_id", story.Id } });
        }

        /// <summary>
        /// Targets come from Filter, but an id attribute on the command element replaces them with
        /// that single item. Only items with a limited amount change. A positive current value
        /// counts as a gain and anything else as a loss, while any change made from a ShopItem
        /// origin counts as a purchase. A locked item that is no longer empty after the change is
        /// unlocked.
        /// </summary>
        private static void GainItemModifier(string xml)
        {
            XmlReader reader = Collection.Factory.CreateXMLReader(xml);
            reader.Read();

            List<Base> list = Collection.Filter.Parse(xml, Commands.Origin);

            string id = reader.GetAttribute("id");
            if (id != null)
            {
                Item replace = Collection.GetObject<Item>(id);
                list = new List<Base>();
                list.Add(replace);
            }
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] is Item)
                {
                    Item item = list[i] as Item;
                    // A new modifier is built from the whole command for each item and bound to
                    // that item's id.
                    ItemModifier modifier = Collection.Factory.CreateItemModifier(Collection.Factory.CreateXMLReader(xml), item.Id);
                    if (item.Amount != null && !item.Amount.Unlimited)
                    {
                        ResourceChangeType type = modifier.Add().current > 0 ? ResourceChangeType.Gain : ResourceChangeType.Lose;
                        if (Commands.Origin != null && Commands.Origin is ShopItem) type = ResourceChangeType.Buy;

                        item.Change(modifier.Add(), type, null);

                        if (item.IsLocked() && !item.Amount.IsEmpty())
                            item.Unlock();
                    }
                }
            }
            if (IsNew)
            {
                foreach (BasicView v in Game.GetGroupsToBeRefreshed(list))
                {
                    AnimationSequence.Add(v.RefreshDelay());
                }
            }
        }

        /// <summary>
        /// One modifier object is built from the command element and added to every Person target.
        /// Other targets are ignored but still refreshed.
        /// </summary>
        private static void GainSkillModifier(string xml)
        {
            XmlReader reader = Collection.Factory.CreateXMLReader(xml);
            reader.Read();

            SkillModifier modifier = Collection.Factory.CreateSkillModifier(reader.ReadSubtree());
            List<Base> list = Collection.Filter.Parse(xml, Commands.Origin);
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] is Person)
                {
                    Person person = list[i] as Person;
                    person.Add(modifier);
                }
            }
            if (IsNew)
            {
                foreach (BasicView v in Game.GetGroupsToBeRefreshed(list))
                {
                    AnimationSequence.Add(v.RefreshDelay());
                }
            }
        }

        /// <summary>
        /// Follows the skill modifier path, but also queues a people view refresh even when IsNew
        /// is false.
        /// </summary>
        private static void GainEnergyModifier(string xml)
        {
            XmlReader reader = Collection.Factory.CreateXMLReader(xml);
            reader.Read();

            EnergyModifier modifier = Collection.Factory.CreateEnergyModifier(reader.ReadSubtree());
            List<Base> list = Collection.Filter.Parse(xml, Commands.Origin);
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] is Person)
                {
                    Person person = list[i] as Person;
                    person.Add(modifier);
                }
            }
            if (IsNew)
            {
                foreach (BasicView v in Game.GetGroupsToBeRefreshed(list))
                {
                    AnimationSequence.Add(v.RefreshDelay());
                }
            }

            AnimationSequence.Add(Game.PeopleView.RefreshDelay());
        }

        /// <summary>
        /// Each cost entry of every Build target is changed by the same modifier; Build targets
        /// without a cost list are skipped.
        /// </summary>
        private static void GainItemAmountModifier(string xml)
        {
            XmlReader reader = Collection.Factory.CreateXMLReader(xml);
            reader.Read();

            ItemAmountModifier modifier = Collection.Factory.CreateItemAmountModifier(reader.ReadSubtree());
            List<Base> list = Collection.Filter.Parse(xml, Commands.Origin);
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] is Build)
                {
                    Build build = list[i] as Build;
                    if (build.Cost != null)
                    {
                        for (int k = 0; k < build.Cost.Count; k++)
                        {
                            build.Cost[k].Change(modifier);
                        }
                    }
                }
            }
            if (IsNew)
            {
                foreach (BasicView v in Game.GetGroupsToBeRefreshed(list))
                {
                    AnimationSequence.Add(v.RefreshDelay());
                }
            }
        }

        private static void GainDurationModifier(string xml)
        {
            XmlReader reader = Collection.Factory.CreateXMLReader(xml);
            reader.Read();

            DurationModifier modifier = Collection.Factory.CreateDurationModifier(reader.ReadSubtree());
            List<Base> list = Collection.Filter.Parse(xml, Commands.Origin);
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] is Location)
                {
                    Location location = list[i] as Location;
                    if (location.Duration != null)
                    {
                        // The location's duration is scaled by one plus PercentMax and handed to
                        // Countdown. For example, a 10-minute duration with PercentMax -0.25 gives
                        // 7.5 minutes. The scaled tick count is truncated when cast back to long.
                        TimeSpan dur = new TimeSpan((long)(DurationExtension.Duration(location).Ticks * (1f + modifier.PercentMax)));
                        location.Duration.Countdown(dur);
                    }
                }
            }

            if (IsNew)
            {
                foreach (BasicView v in Game.GetGroupsToBeRefreshed(list))
                {
                    AnimationSequence.Add(v.RefreshDelay());
                }
            }
        }
    }
}
