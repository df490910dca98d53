/*
 * Decides whether a set of XML conditions all hold against the current game state, and also
 * reports the lowest location progress it read. Parse(string, Base) points the shared
 * Commands.Origin at the given origin for the duration of the scan, then puts the previous origin
 * back. Every child element of a check element is dispatched by name to a Check method, and the
 * results are ANDed into one answer. Most of those methods select objects with
 * Collection.Filter.Parse relative to that origin and need every matching object to pass, so an
 * empty selection usually passes. Numeric tests go through CheckLME's less, more and equal
 * attributes.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using System;
using System.Linq;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;

namespace DriftwoodIsland.Data
{
	/// <summary>
	/// All state here is static: progress and Commands.Origin are shared, so results are only
	/// correct when Parse calls don't overlap.
	/// </summary>
	public static class Check
	{
		// lowest location progress a locationProgress condition read in this parse
		static float progress = 1;

		/// <summary>
		/// canTrigger is the AND of all conditions, and progress is the minimum Location progress
		/// read, or 1 when no locationProgress condition ran. A null origin keeps whatever
		/// Commands.Origin already holds rather than clearing it.
		/// </summary>
		public static CheckInfo Parse(string xml, Base origin)
		{
			Base temp = Commands.Origin;
			if (origin != null)
			{
				Commands.Origin = origin;
			}
			// Reset so that progress from an earlier parse cannot lower this one's result.
			progress = 1;

			bool result = Parse(DriftwoodIsland.Data.Collection.Factory.CreateXMLReader(xml));

			// Restoring the saved origin lets a caller that set Commands.Origin itself keep it
			// after this check.
			Commands.Origin = temp;
			return new CheckInfo { canTrigger = result, progress = progress };
		}

		/// <summary>
		/// Scans the whole document, so conditions spread over several check elements are all ANDed
		/// into one result.
		/// </summary>
		static bool Parse(XmlReader reader)
		{
			bool check = true;
			while (reader.Read()) 
			{
				if (reader.NodeType == XmlNodeType.Element && reader.Name == "check") 
				{
					// Steps from the check start tag onto its first child; the inner loop then
					// runs until the reader reaches the closing check tag.
					reader.Read();

					while (reader.Name != "check")
					{
						string name = reader.Name;
						// ReadOuterXml returns the child's markup and moves the reader past it, so
						// each Check method gets a standalone string to re-parse.
						string readerStr = reader.ReadOuterXml();

						switch (name)
						{
						case "itemAmount":
							// Because && short-circuits, once any condition fails the later ones
							// are never evaluated: a later chance roll is not made and a later
							// locationProgress does not lower progress. Element order therefore
							// affects the reported progress.
							check = check && CheckItemAmount(readerStr);
							break;
						case "chance":
							check = check && CheckChance(readerStr);
							break;
						case "unlocked":
							check = check && CheckUnlocked(readerStr);
							break;
						case "locked":
							check = check && CheckLocked(readerStr);
							break;
						case "locationProgress":
							check = check && CheckLocationProgress(readerStr);
							break;
						case "locationExplored":
							// Explored and built share one test, as do foraged and consumed below;
							// CheckLocationFull tests only Explore and Build entries.
							check = check && CheckLocationFull(readerStr);
							break;
						case "locationForaged":
							check = check && CheckLocationEmpty(readerStr);
							break;
						case "locationBuilt":
							check = check && CheckLocationFull(readerStr);
							break;
						case "locationConsumed":
							check = check && CheckLocationEmpty(readerStr);
							break;
						case "locationBusy":
							check = check && CheckLocationBusy(readerStr);
							break;
						case "locationComplete":
							check = check && CheckLocationComplete(readerStr);
							break;
						case "personEnergy":
							check = check && CheckPersonEnergy(readerStr);
							break;
						case "personHealth":
							check = check && CheckPersonHealth(readerStr);
							break;
						case "personDead":
							check = check && CheckPersonDead(readerStr);
							break;
						case "personAlive":
							check = check && CheckPersonAlive(readerStr);
							break;
						case "personTogether":
							check = check && CheckPersonTogether(readerStr);
							break;
						case "personApart":
							check = check && CheckPersonApart(readerStr);
							break;
						case "personExplored":
							check = check && CheckPersonExplored(readerStr);
							break;
						case "personForaged":
							check = check && CheckPersonForaged(readerStr);
							break;
						case "personBuilt":
							check = check && CheckPersonBuilt(readerStr);
							break;
						case "personConsumed":
							check = check && CheckPersonConsumed(readerStr);
							break;
						case "numOfUse":
							check = check && CheckNumOfUse(readerStr);
							break;
						case "older":
							check = check && CheckOlder(readerStr);
							break;
						case "younger":
							check = check && CheckYounger(readerStr);
							break;
						case "loggedIn":
							check = check && CheckSocial(readerStr);
							break;
						case "loggedOut":
							// With the negation, a loggedOut element without a service attribute
							// always fails, since CheckSocial returns true in that case, while an
							// unrecognised service makes loggedOut pass.
							check = check && !CheckSocial(readerStr);
							break;
						case "hasMemory":
							check = check && CheckMemory(readerStr, true);
							break;
						case "noMemory":
							check = check && CheckMemory(readerStr, false);
							break;

						}
					}

				}
			}

			reader.Close();

			return check;
		}

		/// <summary>
		/// Passes when every filtered object holds the element's id in Memory (test true) or when
		/// none does (test false). A null Memory counts as not holding it, and an empty selection
		/// passes.
		/// </summary>
		static bool CheckMemory(string xml, bool test)
		{
			XmlReader reader = Collection.Factory.CreateXMLReader(xml);
			reader.Read();

			string id = Collection.Factory.CreateId(reader);


			List<Base> list = Collection.Filter.Parse(xml, Commands.Origin);

			for (int i = 0; i < list.Count; i++)
			{
				if (((list[i].Memory != null) && list[i].Memory.Contains(id)) != test)
				{
					return false;
				}
			}

			return true;	
		}


		static bool CheckSocial(string xml)
		{
			// Check if the user is logged in to a social network
			bool test = false;

			XmlNode node = Collection.Factory.CreateXmlDocument(xml);
			node = node.FirstChild;

			string service = node.Attributes["service"] != null ? node.Attributes["service"].Value : null;
			// With no service attribute the result defaults to true; a service name other than the
			// two handled below leaves it false.
			test = service == null;

			if (service != null)
			{
				switch (service)
				{
					case "facebook":
						test = SocialManager.GetConnection<FacebookConnection>().IsLoggedIn;
						break;
					case "kongregate":
						test = SocialManager.GetConnection<KongregateConnection>().IsLoggedIn;
						break;
				}
			}

			return test;
		}

		/// <summary>
		/// Passes only when no filtered object is old enough for the duration; CheckOlder is the
		/// mirror case. Both pass on an empty selection.
		/// </summary>
		static bool CheckYounger(string xml)
		{
			XmlReader reader = Collection.Factory.CreateXMLReader(xml);
			Duration duration = Collection.Factory.CreateDuration(reader);

			List<Base> list = Collection.Filter.Parse(xml, Commands.Origin);


			for (int i = 0; i < list.Count; i++)
			{
				bool old = list[i].IsOldEnough(duration.Countdown());
				if (old)
				{
					return false;
				}
			}



			return true;	
		}

		static bool CheckOlder(string xml)
		{
			XmlReader reader = Collection.Factory.CreateXMLReader(xml);
			Duration duration = Collection.Factory.CreateDuration(reader);

			List<Base> list = Collection.Filter.Parse(xml, Commands.Origin);


			for (int i = 0; i < list.Count; i++)
			{
				bool old = list[i].IsOldEnough(duration.Countdown());
				if (!old)
				{
					return false;
				}
			}

			return true;			
		}

		/// <summary>
		/// Sums the Sequence counters of all matching Locations and Items and the energy Sequence
		/// of People, then compares the total once. Example: two locations with Sequence 2 and 3
		/// and less="4" give 5, and 4 &gt;= 5 fails.
		/// </summary>
		static bool CheckNumOfUse(string xml)
		{

			List<Base> bases = Collection.Filter.Parse(xml, Commands.Origin);



			float val = 0f;



			for (int i = 0; i < bases.Count; i++)
			{
				if (bases[i] is Location)
				{
					Location l = bases[i] as Location;
					val += l.Amount.Sequence;
				}
				else if (bases[i] is Item)
				{
					Item item = bases[i] as Item; 
					val += item.Amount.Sequence;
				}
				else if (bases[i] is Person)
				{
					Person per = bases[i] as Person; 
					val += per.Energy.Sequence;
				}
			}

			return CheckLME(val, xml);
		}

		/// <summary>
		/// Passes when the item's current amount is at least the max attribute; for example,
		/// max="3" with 3 held passes. A missing or non-numeric max fails the condition outright.
		/// </summary>
		static bool CheckItemAmount(string xml)
		{
			XmlReader reader = Collection.Factory.CreateXMLReader(xml);
			reader.Read();

			string itemId = string.Empty;
			float max = -1;

			itemId = reader.GetAttribute("item");

			if (!float.TryParse(reader.GetAttribute("max"), out max))
			{
				return false;
			}

			Item item = Collection.GetObject<Item>(itemId);

			return (item.Amount.Current >= max);
		}

		static bool Exists(string xml)
		{
			return true;
		}

		/// <summary>
		/// UnityEngine.Random.value lies in [0, 1], so less="0.25" passes about one time in four,
		/// with a fresh roll on each evaluation.
		/// </summary>
		static bool CheckChance(string xml)
		{
			float chanceRoll = UnityEngine.Random.value;
			return CheckLME(chanceRoll, xml);
		}



		/// <summary>
		/// Re-parses the condition markup and moves the reader onto its element, so the attribute
		/// reads in the overload below can see it.
		/// </summary>
		static bool CheckLME(float target, string xml)
		{

			XmlReader reader = Collection.Factory.CreateXMLReader(xml);
			reader.Read();


			return CheckLME(target, reader);


		}

		/// <summary>
		/// less and more are inclusive bounds, so the test passes when more &lt;= target &lt;= less
		/// for whichever bounds are present; with no attributes it passes. Example: target 0.5 with
		/// more="0.2" and less="1" passes, while less="0.4" fails.
		/// </summary>
		static bool CheckLME(float target, XmlReader reader)
		{
			float less = -1;
			float more = -1;
			float equal = -1;


			bool test = true;

			if (float.TryParse(reader.GetAttribute("less"), out less))
			{
				test = test && less >= target;
			}
			if (float.TryParse(reader.GetAttribute("more"), out more))
			{
				test = test && more <= target;
			}
			if (float.TryParse(reader.GetAttribute("equal"), out equal))
			{
				//only checked when there is no less or more
				if (reader.GetAttribute("less") == null && reader.GetAttribute("more") == null)
				{
					// equal is ignored whenever a less or more attribute exists, even one that
					// does not parse as a number, so it acts as an exact match only on its own.
					test = test && equal == target;
				}
			}

			return test;		
		}


		/// <summary>
		/// Passes only if no filtered object is locked; CheckLocked needs all of them locked. An
		/// empty selection passes both.
		/// </summary>
		static bool CheckUnlocked(string xml)
		{
			List<Base> bases = Collection.Filter.Parse(xml, Commands.Origin);


			for (int i = 0; i < bases.Count; i++)
			{
				if (bases[i].IsLocked())
				{
					return false;
				}
			}
			return true;
		}

		static bool CheckLocked(string xml)
		{


			List<Base> bases = Collection.Filter.Parse(xml, Commands.Origin);


			for (int i = 0; i < bases.Count; i++)
			{
				if (!bases[i].IsLocked())
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Non-Location entries are skipped. progress is lowered before the comparison, so a
		/// failing location still counts toward the reported minimum, but locations after it are
		/// never read.
		/// </summary>
		static bool CheckLocationProgress(string xml)
		{
			

			XmlReader reader = Collection.Factory.CreateXMLReader(xml);
			reader.Read();


			List<Base> bases = Collection.Filter.Parse(xml, Commands.Origin);


			for (int i = 0; i < bases.Count; i++)
			{
				if (bases[i] is Location)
				{
					Location l = bases[i] as Location;
					float prog = l.Amount.Progress();
					progress = Mathf.Min(progress, prog);


					bool test = CheckLME(prog, xml);

					if (!test)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Every filtered Location must have a full Amount; other types are ignored.
		/// </summary>
		static bool CheckLocationComplete(string xml)
		{


			List<Base> bases = Collection.Filter.Parse(xml, Commands.Origin);


			for (int i = 0; i < bases.Count; i++)
			{


				if (bases[i] is Location)
				{
					Location l = bases[i] as Location;


					if (!l.Amount.IsFull())
					{
						return false;
					}
				}
			}
			return true;

		}

		static bool CheckLocationFull(string xml)
		{
			List<Base> bases = Collection.Filter.Parse(xml, Commands.Origin);


			for (int i = 0; i < bases.Count; i++)
			{
				// Only Explore and Build entries are tested, and each needs a full Amount;
				// anything else in the selection is ignored.
				if ((bases[i] is Explore) ||(bases[i] is Build))
				{
					Location l = bases[i] as Location;

					if (!l.Amount.IsFull())
					{
						return false;
					}
				}
			}
			return true;

		}

		static bool CheckLocationEmpty(string xml)
		{
			List<Base> bases = Collection.Filter.Parse(xml, Commands.Origin);


			for (int i = 0; i < bases.Count; i++)
			{
				// Applies the same IsFull test as CheckLocationFull, but to Forage and Consume
				// entries.
				if ((bases[i] is Forage) ||(bases[i] is Consume))
				{
					Location l = bases[i] as Location;

					if (!l.Amount.IsFull())
					{
						return false;
					}
				}
			}
			return true;

		}

		/// <summary>
		/// Every filtered Location must be occupied; an empty selection passes.
		/// </summary>
		static bool CheckLocationBusy(string xml)
		{
			

			List<Base> bases = Collection.Filter.Parse(xml, Commands.Origin);

			for (int i = 0; i < bases.Count; i++)
			{

				if (bases[i] is Location)
				{
					Location l = bases[i] as Location;

				
					if (!l.IsOccupied())
					{
						return false;
					}
					
				}
			}
			return true;

		}




		/// <summary>
		/// The max or current attribute only picks which value is compared; its number is not used.
		/// The comparison comes from less, more or equal: for example, current="0" less="2" needs
		/// every person's current energy at or below 2. With neither attribute present, the
		/// condition passes.
		/// </summary>
		static bool CheckPersonEnergy(string xml)
		{


			List<Base> bases = Collection.Filter.Parse(xml, Commands.Origin);
			XmlReader reader = Collection.Factory.CreateXMLReader(xml);
			reader.Read();

			float max = 0;
			float current = 0;

			//Is person's energy matching Check criteria
			if (float.TryParse(reader.GetAttribute("max"), out max))
			{
				for (int i = 0; i < bases.Count; i++)
				{
					if (bases[i] is Person)
					{
						Person p = bases[i] as Person;

						bool test = CheckLME(p.Energy.Max, xml);
						if (!test)
						{
							return false;
						}
					}
				}
			}
			else if (float.TryParse(reader.GetAttribute("current"), out current))
			{
				for (int i = 0; i < bases.Count; i++)
				{
					if (bases[i] is Person)
					{
						Person p = bases[i] as Person;

						bool test = CheckLME(p.Energy.Current, xml);
						if (!test)
						{
							return false;
						}
					}
				}
			}


			return true;
		}


		/// <summary>
		/// Same scheme as CheckPersonEnergy, applied to Health.Max or Health.Current.
		/// </summary>
		static bool CheckPersonHealth(string xml)
		{


			List<Base> bases = Collection.Filter.Parse(xml, Commands.Origin);
			XmlReader reader = Collection.Factory.CreateXMLReader(xml);
			reader.Read();

			float max = 0;
			float current = 0;

			//Is person's health matching Check criteria
			if (float.TryParse(reader.GetAttribute("max"), out max))
			{
				for (int i = 0; i < bases.Count; i++)
				{
					if (bases[i] is Person)
					{
						Person p = bases[i] as Person;

						bool test = CheckLME(p.Health.Max, xml);
						if (!test)
						{
							return false;
						}
					}
				}
			}
			else if (float.TryParse(reader.GetAttribute("current"), out current))
			{
				for (int i = 0; i < bases.Count; i++)
				{
					if (bases[i] is Person)
					{
						Person p = bases[i] as Person;

						bool test = CheckLME(p.Health.Current, xml);
						if (!test)
						{
							return false;
						}
					}
				}
			}


			return true;
		}

		/// <summary>
		/// A person counts as dead only if IsDead and IsLocked both hold, while CheckPersonAlive
		/// needs both to be false. A dead but unlocked person therefore fails both conditions.
		/// </summary>
		static bool CheckPersonDead(string xml)
		{


			List<Base> bases = Collection.Filter.Parse(xml, Commands.Origin);

			for (int i = 0; i < bases.Count; i++)
			{
				if (bases[i] is Person)
				{
					Person p = bases[i] as Person;

					if (!p.IsDead())
					{
						return false;
					}
					if (!p.IsLocked())
					{
						return false;
					}
				}
			}


			return true;
		}

		static bool CheckPersonAlive(string xml)
		{


			List<Base> bases = Collection.Filter.Parse(xml, Commands.Origin);

			for (int i = 0; i < bases.Count; i++)
			{
				if (bases[i] is Person)
				{
					Person p = bases[i] as Person;

					if (p.IsDead())
					{
						return false;
					}
					if (p.IsLocked())
					{
						return false;
					}
				}
			}


			return true;
		}

		/// <summary>
		/// The filter runs relative to the origin, and an empty result fails. Each Person must be
		/// assigned to the origin Location or listed in the origin Story; for any other origin type
		/// the check passes.
		/// </summary>
		static bool CheckPersonTogether(string xml)
		{
			XmlReader reader = Collection.Factory.CreateXMLReader(xml);
			reader.Read();

			//The origin is the target
			Base target = Commands.Origin;

			//Filter gives us the remaining people
			List<Base> bases = Collection.Filter.Parse(xml, target);

			bool test = true;

			if (bases == null || bases.Count == 0)
			{
				return false;
			}

			if (target is Location)
			{
				Location l = target as Location;

				for (int i = 0; i < bases.Count; i++)
				{
					if (bases[i] is Person)
					{
						Person p = bases[i] as Person;
						test = test && l.Assignment.People.Contains(p);
					}
				}
			}

			else if (target is Story)
			{
				Story s = target as Story;

				for (int i = 0; i < bases.Count; i++)
				{
					if (bases[i] is Person)
					{
						Person p = bases[i] as Person;
						test = test && s.People.Contains(p);
					}
				}
			}


			return test;
		}

		/// <summary>
		/// Mirror of CheckPersonTogether: no listed Person may be with the origin. Unlike most
		/// checks here, an empty selection still fails.
		/// </summary>
		static bool CheckPersonApart(string xml)
		{
			XmlReader reader = Collection.Factory.CreateXMLReader(xml);
			reader.Read();

			//The origin is the target
			Base target = Commands.Origin;

			//Filter gives us the remaining people
			List<Base> bases = Collection.Filter.Parse(xml, target);

			bool test = true;

			if (bases == null || bases.Count == 0)
			{
				return false;
			}

			if (target is Location)
			{
				Location l = target as Location;

				for (int i = 0; i < bases.Count; i++)
				{
					if (bases[i] is Person)
					{
						Person p = bases[i] as Person;
						test = test && !l.Assignment.People.Contains(p);
					}
				}
			}

			else if (target is Story)
			{
				Story s = target as Story;

				for (int i = 0; i < bases.Count; i++)
				{
					if (bases[i] is Person)
					{
						Person p = bases[i] as Person;
						test = test && !s.People.Contains(p);
					}
				}
			}


			return test;
		}

		/// <summary>
		/// Returns true without reading xml, so a personExplored condition never blocks a check;
		/// the Built, Foraged and Consumed versions below do the same.
		/// </summary>
		static bool CheckPersonExplored(string xml)
		{


			return true;
		}

		static bool CheckPersonBuilt(string xml)
		{

			return true;
		}

		static bool CheckPersonForaged(string xml)
		{

			return true;
		}

		static bool CheckPersonConsumed(string xml)
		{


			return true;
		}





	}



}
