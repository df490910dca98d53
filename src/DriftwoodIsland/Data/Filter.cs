/*
 * Turns an XML selection into a list of game objects. Parse walks every element of the document in
 * order. A one element adds an object by id, and all, known and unknown draw random members of a
 * named group, with unknown taking only locked members and known only unlocked ones. A group
 * element draws from the people tied to the origin, and a not element removes an object added
 * earlier. The private list field is reset at each Parse and filled by the helpers, so the helpers
 * only make sense during a Parse call.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Xml;
using DriftwoodIsland.Logic;

namespace DriftwoodIsland.Data
{
    public class Filter
    {
        private List<Base> list;

        public Filter()
        {
        }

        /// <summary>
        /// Parses the specified xml.
        /// </summary>
        /// <param name="xml">The xml.</param>
        /// <param name="origin">The origin.</param>
        /// <returns>as List<Base></returns>
        public List<Base> Parse(string xml, Base origin)
        {
            return Parse(Collection.Factory.CreateXMLReader(xml), origin);
        }

        /// <summary>
        /// A missing or non-numeric num becomes int.MaxValue, which the helpers clamp to the pool
        /// size, so the whole pool is taken. Element order matters: a not element only removes what
        /// came before it, and a later element may add the same object back.
        /// </summary>
        private List<Base> Parse(XmlReader reader, Base origin)
        {
            list = new List<Base>();
            string id=string.Empty;
            int num=0;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case "one": 
                            id = reader.GetAttribute("id");
                            AddOne(id); 
                            break;
                        case "all": 
                            id = reader.GetAttribute("id");
                            if (int.TryParse(reader.GetAttribute("num"), out num)) AddAll(id, num);
                            else AddAll(id, int.MaxValue);
                            break;
                        case "group": 
                            // Without an origin there are no people to draw from, so group
                            // elements are ignored.
                            if (origin != null)
                            {
                                id = reader.GetAttribute("id");
                                if (int.TryParse(reader.GetAttribute("num"), out num)) AddGroup(id, num, origin);
                                else AddGroup(id, int.MaxValue, origin);
                            }    
                            break;
                        case "unknown":
                            id = reader.GetAttribute("id");
                            if (int.TryParse(reader.GetAttribute("num"), out num)) AddAll(id, num, true);
                            else AddAll(id, int.MaxValue, true);
                            break;
                        case "known":
                            id = reader.GetAttribute("id");
                            if (int.TryParse(reader.GetAttribute("num"), out num)) AddAll(id, num, false);
                            else AddAll(id, int.MaxValue, false);
                            break;
                        case "not": 
                            id = reader.GetAttribute("id");
                            RemoveOne(id); 
                            break;
                    }
                }
            }
            reader.Close();
            return list;
        }

        private void AddOne(string id)
        {
            Base obj = Collection.GetObject(id);
            if (obj != null) list.Add(obj);
        }

        /// <summary>
        /// The pool is the people assigned to an occupied Location, the people of a Story, or a
        /// Person on its own. An unoccupied Location or any other kind of origin adds nothing.
        /// </summary>
        private void AddGroup(string id, int num, Base origin)
        {
            List<Base> randomList = new List<Base>();

            if (origin is Location)
            {
                Location location = origin as Location;
                
                if (!location.IsOccupied())
                {
                    return;
                }

                for (int i = 0; i < location.Assignment.People.Count; i++)
                {
                    randomList.Add(location.Assignment.People[i]);
                }
            }
            else if (origin is Story)
            {
                Story story = origin as Story;
                for (int i = 0; i < story.People.Count; i++)
                {
                    randomList.Add(story.People[i]);
                }
            }
            else if (origin is Person)
            {
                Person person = origin as Person;
                randomList.Add(person);
            }
            else
            {
                return;
            }

            num = Mathf.Min(randomList.Count, num);
            AddRandomSelection(randomList, num);
        }

        private void AddAll(string id, int num, bool? locked = null)
        {
            List<Base> randomList = Collection.GetGroup(id);
            if (randomList == null || randomList.Count == 0)
            {
                return;
            }
            // A null locked keeps every member, true keeps only locked ones and false only
            // unlocked ones. ToList gives a fresh list, which matters because AddRandomSelection
            // removes entries from the list it is handed.
            randomList = randomList.Where(x => locked == null || x.IsLocked() == locked).ToList();
            num = Mathf.Min(num, randomList.Count);
            AddRandomSelection(randomList, num);
        }

        private void RemoveOne(string id)
        {
            Base obj = Collection.GetObject(id);
            // Removing an object that was never added, or an id that does not resolve, leaves the
            // list unchanged.
            if (list.Contains(obj)) list.Remove(obj);
        }

        /// <summary>
        /// Draws without replacement: each pick leaves the pool, and picks already in the result
        /// don't count toward num. Example: the pool is A, B, C, A is already listed and num is 2.
        /// Picking A, then C, then B adds C and B and stops when num reaches 0. It stops earlier if
        /// the pool runs out.
        /// </summary>
        private void AddRandomSelection(List<Base> randomList, int num)
        {
            while (num > 0 && randomList.Count > 0)
            {
                int index = Random.Range(0, randomList.Count);
                if (!list.Contains(randomList[index]))
                {
                    list.Add(randomList[index]);
                    num--;
                }
                randomList.RemoveAt(index);
            }
        }
    }
}
