/*
 * Converts game content XML to and from rows of strings, and can reorder one document's top-level
 * elements to match another's. Each Extract method reads every node under its path into one row:
 * the node's id first, then a fixed list of fields, with durations flattened to whole seconds.
 * Each Assemble method takes rows in that same column layout, matches each row to a node by id,
 * and writes the cells back to the same paths, turning durations back into unit attributes.
 * Extract wraps text fields in double quotes, but Assemble writes cells exactly as given and does
 * not strip those quotes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Xml;

/// <summary>
/// Stateless helpers; every method works only on the document and rows passed in, and row cells are
/// addressed by position rather than by name.
/// </summary>
public static class XMLRemaper
{
    /// <summary>
    /// Returns a new document holding target's top-level children, ordered by where their element
    /// name first appears among src's top-level children. OrderBy is stable, so children with equal
    /// keys keep target's order. Names missing from src get index -1 and so come first. Example:
    /// src children a,b,c and target children c,x,a give keys 2,-1,0, so the result is x,a,c.
    /// </summary>
    public static XmlDocument Sort(XmlDocument src, XmlDocument target)
    {
        src.PreserveWhitespace = false;
        target.PreserveWhitespace = false;
        // Round-tripping through OuterXml gives an independent copy, so target itself is never
        // reordered. Only the copy's root element name survives the clearing below, because
        // RemoveAll on an element drops its attributes as well as its children.
        var org = new XmlDocument();
        org.LoadXml(target.OuterXml);

        //get order of node names in source
        var order = src.DocumentElement.ChildNodes.Cast<XmlNode>().ToList().ConvertAll(x => x.Name);

        //sort target
        var nodes = target.DocumentElement.ChildNodes.Cast<XmlNode>().OrderBy(x => order.IndexOf(x.Name)).ToList();

        //insert into new file, remove existing
        org.DocumentElement.RemoveAll();
        foreach (var node in nodes)
        {
            // Nodes from target belong to another document and cannot be appended directly;
            // importing with deep set to true copies each whole subtree into org.
            var n = org.ImportNode(node, true);
            org.DocumentElement.AppendChild(n);
        }
        return org;
    }
    /// <summary>
    /// Writes explore rows back into matching explore nodes. Row layout: 0 id, 1 discover amount
    /// max, 2 discover duration in seconds, 3–4 discover cost id and max, 5 search duration, 6–7
    /// search cost id and max, 8–13 three part id and chance pairs. A row needs at least 14 cells.
    /// Rows whose id matches no node are ignored, because nodes are never created here.
    /// </summary>
    public static void AssembleExplore(XmlDocument doc, List<string[]> lines, bool onlyChanges = true)
    {
        var nodes = doc.SelectNodes("//exploreLocations/explore");
        // Walking from the last node down means removing the current node cannot shift the index
        // of any node still to be visited.
        for (int i = nodes.Count - 1; i >= 0; i--)
        {
            var node = nodes.Item(i);
            // Each node must carry an id attribute; otherwise GetNamedItem returns null and
            // reading Value throws.
            var id = node.Attributes.GetNamedItem("id").Value;
            // Find is a linear scan that takes the first row whose first cell equals the id, so
            // any later duplicate rows are ignored.
            var line = lines.Find(l => l[0] == id);
            if (line == null)
            {
                // With onlyChanges set, a node that has no row is deleted from the document; with
                // it cleared, such nodes are left untouched.
                if (onlyChanges)
                {
                    node.ParentNode.RemoveChild(node);
                    Debug.LogFormat("Removed node with id {0} because it doesn't exist", id);
                }
                continue;
            }

            var changed = false;
            // SetValue returns false without writing when the path matches nothing, so a cell for
            // an absent attribute is dropped instead of creating the attribute.
            changed |= SetValue(node.SelectSingleNode("discover/amount/@max"), line[1]);
            // An empty duration cell deletes the whole duration element, and a non-integer cell
            // makes Int32.Parse throw.
            changed |= SetValueDuration(node.SelectSingleNode("discover/duration"), line[2]);
            changed |= SetValue(node.SelectSingleNode("discover/cost/itemAmount[1]/@id"), line[3]);
            changed |= SetValue(node.SelectSingleNode("discover/cost/itemAmount[1]/@max"), line[4]);

            changed |= SetValueDuration(node.SelectSingleNode("search/duration"), line[5]);
            changed |= SetValue(node.SelectSingleNode("search/cost/itemAmount[1]/@id"), line[6]);
            changed |= SetValue(node.SelectSingleNode("search/cost/itemAmount[1]/@max"), line[7]);
            changed |= SetValue(node.SelectSingleNode("search/parts/itemAmount[1]/@id"), line[8]);
            changed |= SetValue(node.SelectSingleNode("search/parts/itemAmount[1]/@chance"), line[9]);
            changed |= SetValue(node.SelectSingleNode("search/parts/itemAmount[2]/@id"), line[10]);
            changed |= SetValue(node.SelectSingleNode("search/parts/itemAmount[2]/@chance"), line[11]);
            changed |= SetValue(node.SelectSingleNode("search/parts/itemAmount[3]/@id"), line[12]);
            changed |= SetValue(node.SelectSingleNode("search/parts/itemAmount[3]/@chance"), line[13]);
        }
    }

    /// <summary>
    /// Forage rows: 0 id, 1 amount max, 2 duration in seconds, 3 gain item id, 4 gain current. A
    /// row needs at least 5 cells.
    /// </summary>
    public static void AssembleForage(XmlDocument doc, List<string[]> lines, bool onlyChanges = true)
    {
        var nodes = doc.SelectNodes("//forageLocations/forage");
        for (int i = nodes.Count - 1; i >= 0; i--)
        {
            var node = nodes.Item(i);
            var id = node.Attributes.GetNamedItem("id").Value;
            var line = lines.Find(l => l[0] == id);
            if (line == null)
            {
                if (onlyChanges)
                {
                    node.ParentNode.RemoveChild(node);
                    Debug.LogFormat("Removed node with id {0} because it doesn't exist", id);
                }
                continue;
            }

            var changed = false;
            changed |= SetValue(node.SelectSingleNode("amount/@max"), line[1]);
            changed |= SetValueDuration(node.SelectSingleNode("duration"), line[2]);
            changed |= SetValue(node.SelectSingleNode("gain/itemAmount[1]/@id"), line[3]);
            changed |= SetValue(node.SelectSingleNode("gain/itemAmount[1]/@current"), line[4]);
        }
    }

    /// <summary>
    /// Build rows: 0 id, 1–2 tier id and level, 3 amount max, 4 duration in seconds, 5–10 three
    /// cost id and max pairs, 11–13 three part ids. A row needs at least 14 cells.
    /// </summary>
    public static void AssembleBuild(XmlDocument doc, List<string[]> lines, bool onlyChanges = true)
    {
        var nodes = doc.SelectNodes("//buildLocations/build");
        for (int i = nodes.Count - 1; i >= 0; i--)
        {
            var node = nodes.Item(i);
            var id = node.Attributes.GetNamedItem("id").Value;
            var line = lines.Find(l => l[0] == id);
            if (line == null)
            {
                if (onlyChanges)
                {
                    node.ParentNode.RemoveChild(node);
                    Debug.LogFormat("Removed node with id {0} because it doesn't exist", id);
                }
                continue;
            }

            var changed = false;
            changed |= SetValue(node.SelectSingleNode("tier/@id"), line[1]);
            changed |= SetValue(node.SelectSingleNode("tier/@level"), line[2]);
            changed |= SetValue(node.SelectSingleNode("amount/@max"), line[3]);
            changed |= SetValueDuration(node.SelectSingleNode("duration"), line[4]);
            changed |= SetValue(node.SelectSingleNode("cost/itemAmount[1]/@id"), line[5]);
            changed |= SetValue(node.SelectSingleNode("cost/itemAmount[1]/@max"), line[6]);
            changed |= SetValue(node.SelectSingleNode("cost/itemAmount[2]/@id"), line[7]);
            changed |= SetValue(node.SelectSingleNode("cost/itemAmount[2]/@max"), line[8]);
            changed |= SetValue(node.SelectSingleNode("cost/itemAmount[3]/@id"), line[9]);
            changed |= SetValue(node.SelectSingleNode("cost/itemAmount[3]/@max"), line[10]);

            changed |= SetValue(node.SelectSingleNode("parts/itemAmount[1]/@id"), line[11]);
            changed |= SetValue(node.SelectSingleNode("parts/itemAmount[2]/@id"), line[12]);
            changed |= SetValue(node.SelectSingleNode("parts/itemAmount[3]/@id"), line[13]);
        }
    }

    /// <summary>
    /// Labor rows: 0 id, 1–3 tier level, slots and limit, 4 item modifier id, 5–6 factor base and
    /// skill. There is no duration column. A row needs at least 7 cells.
    /// </summary>
    public static void AssembleLabor(XmlDocument doc, List<string[]> lines, bool onlyChanges = true)
    {
        var nodes = doc.SelectNodes("//laborLocations/labor");
        for (int i = nodes.Count - 1; i >= 0; i--)
        {
            var node = nodes.Item(i);
            var id = node.Attributes.GetNamedItem("id").Value;
            var line = lines.Find(l => l[0] == id);
            if (line == null)
            {
                if (onlyChanges)
                {
                    node.ParentNode.RemoveChild(node);
                    Debug.LogFormat("Removed node with id {0} because it doesn't exist", id);
                }
                continue;
            }

            var changed = false;
            changed |= SetValue(node.SelectSingleNode("tier/@level"), line[1]);
            changed |= SetValue(node.SelectSingleNode("tier/@slots"), line[2]);
            changed |= SetValue(node.SelectSingleNode("tier/@limit"), line[3]);
            changed |= SetValue(node.SelectSingleNode("itemModifier/@id"), line[4]);
            changed |= SetValue(node.SelectSingleNode("factor/@base"), line[5]);
            changed |= SetValue(node.SelectSingleNode("factor/@skill"), line[6]);
        }
    }

    /// <summary>
    /// Tool rows: 0 id, 1 duration in seconds, then four skill modifier type and current pairs in
    /// cells 2–9. A row needs at least 10 cells.
    /// </summary>
    public static void AssembleTools(XmlDocument doc, List<string[]> lines, bool onlyChanges = true)
    {
        var nodes = doc.SelectNodes("//items/tools/tool");
        for (int i = nodes.Count - 1; i >= 0; i--)
        {
            var node = nodes.Item(i);
            var id = node.Attributes.GetNamedItem("id").Value;
            var line = lines.Find(l => l[0] == id);
            if (line == null)
            {
                if (onlyChanges)
                {
                    node.ParentNode.RemoveChild(node);
                    Debug.LogFormat("Removed node with id {0} because it doesn't exist", id);
                }
                continue;
            }

            var changed = false;
            changed |= SetValueDuration(node.SelectSingleNode("duration"), line[1]);
            changed |= SetValue(node.SelectSingleNode("skillModifier[1]/@type"), line[2]);
            changed |= SetValue(node.SelectSingleNode("skillModifier[1]/@current"), line[3]);
            changed |= SetValue(node.SelectSingleNode("skillModifier[2]/@type"), line[4]);
            changed |= SetValue(node.SelectSingleNode("skillModifier[2]/@current"), line[5]);
            changed |= SetValue(node.SelectSingleNode("skillModifier[3]/@type"), line[6]);
            changed |= SetValue(node.SelectSingleNode("skillModifier[3]/@current"), line[7]);
            changed |= SetValue(node.SelectSingleNode("skillModifier[4]/@type"), line[8]);
            changed |= SetValue(node.SelectSingleNode("skillModifier[4]/@current"), line[9]);
        }
    }

    /// <summary>
    /// Hat rows use the same ten-cell layout as tool rows, but match nodes under items/hats.
    /// </summary>
    public static void AssembleHats(XmlDocument doc, List<string[]> lines, bool onlyChanges = true)
    {
        var nodes = doc.SelectNodes("//items/hats/hat");
        for (int i = nodes.Count - 1; i >= 0; i--)
        {
            var node = nodes.Item(i);
            var id = node.Attributes.GetNamedItem("id").Value;
            var line = lines.Find(l => l[0] == id);
            if (line == null)
            {
                if (onlyChanges)
                {
                    node.ParentNode.RemoveChild(node);
                    Debug.LogFormat("Removed node with id {0} because it doesn't exist", id);
                }
                continue;
            }

            var changed = false;
            changed |= SetValueDuration(node.SelectSingleNode("duration"), line[1]);
            changed |= SetValue(node.SelectSingleNode("skillModifier[1]/@type"), line[2]);
            changed |= SetValue(node.SelectSingleNode("skillModifier[1]/@current"), line[3]);
            changed |= SetValue(node.SelectSingleNode("skillModifier[2]/@type"), line[4]);
            changed |= SetValue(node.SelectSingleNode("skillModifier[2]/@current"), line[5]);
            changed |= SetValue(node.SelectSingleNode("skillModifier[3]/@type"), line[6]);
            changed |= SetValue(node.SelectSingleNode("skillModifier[3]/@current"), line[7]);
            changed |= SetValue(node.SelectSingleNode("skillModifier[4]/@type"), line[8]);
            changed |= SetValue(node.SelectSingleNode("skillModifier[4]/@current"), line[9]);
        }
    }

    /// <summary>
    /// Buff rows: 0 id, 1 duration in seconds, 2 energy modifier current, then four skill modifier
    /// type and current pairs in cells 3–10. A row needs at least 11 cells.
    /// </summary>
    public static void AssembleBuffs(XmlDocument doc, List<string[]> lines, bool onlyChanges = true)
    {
        var nodes = doc.SelectNodes("//items/buffs/buff");
        for (int i = nodes.Count - 1; i >= 0; i--)
        {
            var node = nodes.Item(i);
            var id = node.Attributes.GetNamedItem("id").Value;
            var line = lines.Find(l => l[0] == id);
            if (line == null)
            {
                if (onlyChanges)
                {
                    node.ParentNode.RemoveChild(node);
                    Debug.LogFormat("Removed node with id {0} because it doesn't exist", id);
                }
                continue;
            }

            var changed = false;
            changed |= SetValueDuration(node.SelectSingleNode("duration"), line[1]);
            changed |= SetValue(node.SelectSingleNode("energyModifier[1]/@current"), line[2]);
            changed |= SetValue(node.SelectSingleNode("skillModifier[1]/@type"), line[3]);
            changed |= SetValue(node.SelectSingleNode("skillModifier[1]/@current"), line[4]);
            changed |= SetValue(node.SelectSingleNode("skillModifier[2]/@type"), line[5]);
            changed |= SetValue(node.SelectSingleNode("skillModifier[2]/@current"), line[6]);
            changed |= SetValue(node.SelectSingleNode("skillModifier[3]/@type"), line[7]);
            changed |= SetValue(node.SelectSingleNode("skillModifier[3]/@current"), line[8]);
            changed |= SetValue(node.SelectSingleNode("skillModifier[4]/@type"), line[9]);
            changed |= SetValue(node.SelectSingleNode("skillModifier[4]/@current"), line[10]);
        }
    }

    /// <summary>
    /// People rows: 0 id, 1–2 energy current and max, then current and max pairs for the explore,
    /// forage, build, consume and fight skills in cells 3–12. Skills are picked by their type
    /// attribute, not by position. A row needs at least 13 cells.
    /// </summary>
    public static void AssemblePeople(XmlDocument doc, List<string[]> lines, bool onlyChanges = true)
    {
        var nodes = doc.SelectNodes("//people/person");
        for (int i = nodes.Count - 1; i >= 0; i--)
        {
            var node = nodes.Item(i);
            var id = node.Attributes.GetNamedItem("id").Value;
            var line = lines.Find(l => l[0] == id);
            if (line == null)
            {
                if (onlyChanges)
                {
                    node.ParentNode.RemoveChild(node);
                    Debug.LogFormat("Removed node with id {0} because it doesn't exist", id);
                }
                continue;
            }

            var changed = false;
            changed |= SetValue(node.SelectSingleNode("energy/@current"), line[1]);
            changed |= SetValue(node.SelectSingleNode("energy/@max"), line[2]);
            // The predicate selects the skill element by its type value, so skill elements may
            // appear in any order.
            changed |= SetValue(node.SelectSingleNode("skills/skill[@type='explore']/@current"), line[3]);
            changed |= SetValue(node.SelectSingleNode("skills/skill[@type='explore']/@max"), line[4]);
            changed |= SetValue(node.SelectSingleNode("skills/skill[@type='forage']/@current"), line[5]);
            changed |= SetValue(node.SelectSingleNode("skills/skill[@type='forage']/@max"), line[6]);
            changed |= SetValue(node.SelectSingleNode("skills/skill[@type='build']/@current"), line[7]);
            changed |= SetValue(node.SelectSingleNode("skills/skill[@type='build']/@max"), line[8]);
            changed |= SetValue(node.SelectSingleNode("skills/skill[@type='consume']/@current"), line[9]);
            changed |= SetValue(node.SelectSingleNode("skills/skill[@type='consume']/@max"), line[10]);
            changed |= SetValue(node.SelectSingleNode("skills/skill[@type='fight']/@current"), line[11]);
            changed |= SetValue(node.SelectSingleNode("skills/skill[@type='fight']/@max"), line[12]);
        }
    }

    /// <summary>
    /// Shop rows: 0 id, 1 type, 2–3 cost modifier id and current, 4–5 gain modifier id and current.
    /// When a modifier's current value changes, the matching cost or gain value attribute is set to
    /// the same number with its sign removed.
    /// </summary>
    public static void AssembleShop(XmlDocument doc, List<string[]> lines, bool onlyChanges = true)
    {
        var nodes = doc.SelectNodes("//shop/shopItem");
        for (int i = nodes.Count - 1; i >= 0; i--)
        {
            var node = nodes.Item(i);
            var id = node.Attributes.GetNamedItem("id").Value;
            var line = lines.Find(l => l[0] == id);
            if (line == null)
            {
                if (onlyChanges)
                {
                    node.ParentNode.RemoveChild(node);
                    Debug.LogFormat("Removed node with id {0} because it doesn't exist", id);
                }
                continue;
            }

            var changed = false;
            // The type attribute sits on the shopItem node itself, so the path is relative to that
            // node.
            changed |= SetValue(node.SelectSingleNode("@type"), line[1]);
            changed |= SetValue(node.SelectSingleNode("cost/itemModifier[1]/@id"), line[2]);
            // The result is kept separately because it decides whether the cost value attribute
            // must be rewritten as well.
            var costval = SetValue(node.SelectSingleNode("cost/itemModifier[1]/@current"), line[3]);
            changed |= costval;
            if (costval)
                SetValue(node.SelectSingleNode("cost/@value"), line[3], true);
            changed |= SetValue(node.SelectSingleNode("gain/itemModifier[1]/@id"), line[4]);
            var gainval = SetValue(node.SelectSingleNode("gain/itemModifier[1]/@current"), line[5]);
            changed |= gainval;
            if (gainval)
                SetValue(node.SelectSingleNode("gain/@value"), line[5], true);
        }
    }

    /// <summary>
    /// Rebuilds the overrides element from scratch, with one override per row taking name, use and
    /// value from cells 0–2. Nodes are not matched by id as in the other Assemble methods. Any
    /// existing overrides element is deleted first, and the new one is appended as the last child
    /// of the root content element, so its position can move.
    /// </summary>
    public static void AssembleOverrides(XmlDocument doc, List<string[]> lines, bool onlyChanges = true)
    {
        var node = doc.SelectSingleNode("/content/overrides");
        if (node != null)
            node.ParentNode.RemoveChild(node);
        node = doc.CreateElement("overrides");
        // If the document has no content root, SelectSingleNode returns null and AppendChild
        // throws.
        doc.SelectSingleNode("/content").AppendChild(node);
        foreach (var line in lines)
        {
            var ele = doc.CreateElement("override");
            node.AppendChild(ele);
            ele.SetAttribute("name", line[0]);
            // The use flag is lowercased, so a cell of True is written as true.
            ele.SetAttribute("use", line[1].ToLower());
            ele.SetAttribute("value", line[2]);
        }
    }

    /// <summary>
    /// Reads every shopItem into a six-cell row. Id, type and item ids are quoted, and the current
    /// amounts are left raw, in the same order AssembleShop reads them.
    /// </summary>
    public static List<string[]> ExtractShop(XmlDocument doc)
    {
        var lines = new List<string[]>();
        var nodes = doc.SelectNodes("//shop/shopItem");
        for (int i = 0; i < nodes.Count; i++)
        {
            var node = nodes[i];
            // Any attribute that is missing becomes an empty cell rather than an error. Only the
            // id, read through GetNamedItem, must exist for a meaningful key.
            lines.Add(new string[] {
                GetValueString(node.Attributes.GetNamedItem("id")),
                GetValueString(node.Attributes.GetNamedItem("type")),
                GetValueString(node.SelectSingleNode("cost/itemModifier[1]/@id")),
                GetValueNumber(node.SelectSingleNode("cost/itemModifier[1]/@current")),
                GetValueString(node.SelectSingleNode("gain/itemModifier[1]/@id")),
                GetValueNumber(node.SelectSingleNode("gain/itemModifier[1]/@current"))});
        }
        return lines;
    }
    /// <summary>
    /// Produces the 13-cell rows that AssemblePeople reads. All cells except the id are raw numbers
    /// taken from energy and the five typed skill elements.
    /// </summary>
    public static List<string[]> ExtractPeople(XmlDocument doc)
    {
        var lines = new List<string[]>();
        var nodes = doc.SelectNodes("//people/person");
        for (int i = 0; i < nodes.Count; i++)
        {
            var node = nodes[i];
            lines.Add(new string[] {
                GetValueString(node.Attributes.GetNamedItem("id")),
                GetValueNumber(node.SelectSingleNode("energy/@current")),
                GetValueNumber(node.SelectSingleNode("energy/@max")),
                GetValueNumber(node.SelectSingleNode("skills/skill[@type='explore']/@current")),
                GetValueNumber(node.SelectSingleNode("skills/skill[@type='explore']/@max")),
                GetValueNumber(node.SelectSingleNode("skills/skill[@type='forage']/@current")),
                GetValueNumber(node.SelectSingleNode("skills/skill[@type='forage']/@max")),
                GetValueNumber(node.SelectSingleNode("skills/skill[@type='build']/@current")),
                GetValueNumber(node.SelectSingleNode("skills/skill[@type='build']/@max")),
                GetValueNumber(node.SelectSingleNode("skills/skill[@type='consume']/@current")),
                GetValueNumber(node.SelectSingleNode("skills/skill[@type='consume']/@max")),
                GetValueNumber(node.SelectSingleNode("skills/skill[@type='fight']/@current")),
                GetValueNumber(node.SelectSingleNode("skills/skill[@type='fight']/@max"))});
        }
        return lines;
    }
    /// <summary>
    /// Produces the 11-cell buff rows. The duration is rendered as total seconds by
    /// GetValueDuration.
    /// </summary>
    public static List<string[]> ExtractBuffs(XmlDocument doc)
    {
        var lines = new List<string[]>();
        var nodes = doc.SelectNodes("//items/buffs/buff");
        for (int i = 0; i < nodes.Count; i++)
        {
            var node = nodes[i];
            lines.Add(new string[] {
                GetValueString(node.Attributes.GetNamedItem("id")),
                GetValueDuration(node.SelectSingleNode("duration")),
                GetValueNumber(node.SelectSingleNode("energyModifier[1]/@current")),
                GetValueString(node.SelectSingleNode("skillModifier[1]/@type")),
                GetValueNumber(node.SelectSingleNode("skillModifier[1]/@current")),
                GetValueString(node.SelectSingleNode("skillModifier[2]/@type")),
                GetValueNumber(node.SelectSingleNode("skillModifier[2]/@current")),
                GetValueString(node.SelectSingleNode("skillModifier[3]/@type")),
                GetValueNumber(node.SelectSingleNode("skillModifier[3]/@current")),
                GetValueString(node.SelectSingleNode("skillModifier[4]/@type")),
                GetValueNumber(node.SelectSingleNode("skillModifier[4]/@current"))});
        }
        return lines;
    }
    /// <summary>
    /// Produces ten-cell hat rows in the same layout as tool rows.
    /// </summary>
    public static List<string[]> ExtractHats(XmlDocument doc)
    {
        var lines = new List<string[]>();
        var nodes = doc.SelectNodes("//items/hats/hat");
        for (int i = 0; i < nodes.Count; i++)
        {
            var node = nodes[i];
            lines.Add(new string[] {
                GetValueString(node.Attributes.GetNamedItem("id")),
                GetValueDuration(node.SelectSingleNode("duration")),
                GetValueString(node.SelectSingleNode("skillModifier[1]/@type")),
                GetValueNumber(node.SelectSingleNode("skillModifier[1]/@current")),
                GetValueString(node.SelectSingleNode("skillModifier[2]/@type")),
                GetValueNumber(node.SelectSingleNode("skillModifier[2]/@current")),
                GetValueString(node.SelectSingleNode("skillModifier[3]/@type")),
                GetValueNumber(node.SelectSingleNode("skillModifier[3]/@current")),
                GetValueString(node.SelectSingleNode("skillModifier[4]/@type")),
                GetValueNumber(node.SelectSingleNode("skillModifier[4]/@current"))});
        }
        return lines;
    }
    /// <summary>
    /// Produces the ten-cell tool rows that AssembleTools reads.
    /// </summary>
    public static List<string[]> ExtractTools(XmlDocument doc)
    {
        var lines = new List<string[]>();
        var nodes = doc.SelectNodes("//items/tools/tool");
        for (int i = 0; i < nodes.Count; i++)
        {
            var node = nodes[i];
            lines.Add(new string[] {
                GetValueString(node.Attributes.GetNamedItem("id")),
                GetValueDuration(node.SelectSingleNode("duration")),
                GetValueString(node.SelectSingleNode("skillModifier[1]/@type")),
                GetValueNumber(node.SelectSingleNode("skillModifier[1]/@current")),
                GetValueString(node.SelectSingleNode("skillModifier[2]/@type")),
                GetValueNumber(node.SelectSingleNode("skillModifier[2]/@current")),
                GetValueString(node.SelectSingleNode("skillModifier[3]/@type")),
                GetValueNumber(node.SelectSingleNode("skillModifier[3]/@current")),
                GetValueString(node.SelectSingleNode("skillModifier[4]/@type")),
                GetValueNumber(node.SelectSingleNode("skillModifier[4]/@current"))});
        }
        return lines;
    }

    /// <summary>
    /// Produces the seven-cell labor rows. Here the tier limit is quoted while the item modifier id
    /// is left raw.
    /// </summary>
    public static List<string[]> ExtractLabor(XmlDocument doc)
    {
        var lines = new List<string[]>(); var nodes = doc.SelectNodes("//laborLocations/labor");
        for (int i = 0; i < nodes.Count; i++)
        {
            var node = nodes[i];
            lines.Add(new string[] {
                GetValueString(node.Attributes.GetNamedItem("id")),
                GetValueNumber(node.SelectSingleNode("tier/@level")),
                GetValueNumber(node.SelectSingleNode("tier/@slots")),
                GetValueString(node.SelectSingleNode("tier/@limit")),
                GetValueNumber(node.SelectSingleNode("itemModifier/@id")),
                GetValueNumber(node.SelectSingleNode("factor/@base")),
                GetValueNumber(node.SelectSingleNode("factor/@skill"))});
        }
        return lines;
    }
    /// <summary>
    /// Produces the 14-cell build rows. The trailing comma in the array initializer is legal C# and
    /// adds no extra cell.
    /// </summary>
    public static List<string[]> ExtractBuild(XmlDocument doc)
    {
        var lines = new List<string[]>(); var nodes = doc.SelectNodes("//buildLocations/build");
        for (int i = 0; i < nodes.Count; i++)
        {
            var node = nodes[i];
            lines.Add(new string[] {
                GetValueString(node.Attributes.GetNamedItem("id")),
                GetValueString(node.SelectSingleNode("tier/@id")),
                GetValueNumber(node.SelectSingleNode("tier/@level")),
                GetValueNumber(node.SelectSingleNode("amount/@max")),
                GetValueDuration(node.SelectSingleNode("duration")),
                GetValueString(node.SelectSingleNode("cost/itemAmount[1]/@id")),
                GetValueNumber(node.SelectSingleNode("cost/itemAmount[1]/@max")),
                GetValueString(node.SelectSingleNode("cost/itemAmount[2]/@id")),
                GetValueNumber(node.SelectSingleNode("cost/itemAmount[2]/@max")),
                GetValueString(node.SelectSingleNode("cost/itemAmount[3]/@id")),
                GetValueNumber(node.SelectSingleNode("cost/itemAmount[3]/@max")),

                GetValueString(node.SelectSingleNode("parts/itemAmount[1]/@id")),
                GetValueString(node.SelectSingleNode("parts/itemAmount[2]/@id")),
                GetValueString(node.SelectSingleNode("parts/itemAmount[3]/@id")),});
        }
        return lines;
    }
    /// <summary>
    /// Produces the five-cell forage rows that AssembleForage reads.
    /// </summary>
    public static List<string[]> ExtractForage(XmlDocument doc)
    {
        var lines = new List<string[]>(); var nodes = doc.SelectNodes("//forageLocations/forage");
        for (int i = 0; i < nodes.Count; i++)
        {
            var node = nodes[i];
            lines.Add(new string[] {
                GetValueString(node.Attributes.GetNamedItem("id")),
                GetValueNumber(node.SelectSingleNode("amount/@max")),
                GetValueDuration(node.SelectSingleNode("duration")),
                GetValueString(node.SelectSingleNode("gain/itemAmount[1]/@id")),
                GetValueNumber(node.SelectSingleNode("gain/itemAmount[1]/@current")),});
        }
        return lines;
    }
    /// <summary>
    /// This path is relative to the document node, so it only matches explore elements under a
    /// content/locations root. AssembleExplore instead matches exploreLocations anywhere in the
    /// document.
    /// </summary>
    public static List<string[]> ExtractExplore(XmlDocument doc)
    {
        var lines = new List<string[]>();
        var nodes = doc.SelectNodes("content/locations/exploreLocations/explore");
        for (int i = 0; i < nodes.Count; i++)
        {
            var node = nodes[i];
            lines.Add(new string[] {
                GetValueString(node.Attributes.GetNamedItem("id")),
                GetValueNumber(node.SelectSingleNode("discover/amount/@max")),
                GetValueDuration(node.SelectSingleNode("discover/duration")),
                GetValueString(node.SelectSingleNode("discover/cost/itemAmount[1]/@id")),
                GetValueNumber(node.SelectSingleNode("discover/cost/itemAmount[1]/@max")),

                GetValueDuration(node.SelectSingleNode("search/duration")),
                GetValueString(node.SelectSingleNode("search/cost/itemAmount[1]/@id")),
                GetValueNumber(node.SelectSingleNode("search/cost/itemAmount[1]/@max")),

                GetValueString(node.SelectSingleNode("search/parts/itemAmount[1]/@id")),
                GetValueNumber(node.SelectSingleNode("search/parts/itemAmount[1]/@chance")),
                GetValueString(node.SelectSingleNode("search/parts/itemAmount[2]/@id")),
                GetValueNumber(node.SelectSingleNode("search/parts/itemAmount[2]/@chance")),
                GetValueString(node.SelectSingleNode("search/parts/itemAmount[3]/@id")),
                GetValueNumber(node.SelectSingleNode("search/parts/itemAmount[3]/@chance"))});
        }
        return lines;
    }
    /// <summary>
    /// Writes a whole-second count into a duration element as separate unit attributes and reports
    /// whether the total differs from before. Example: 93784 gives days 1 (86400), leaving 7384;
    /// then hours 2 (7200), leaving 184; then minutes 3, leaving 4 seconds. Units of zero are
    /// omitted, so 0 leaves the element with no attributes, which GetValueDuration later reads as
    /// an empty cell.
    /// </summary>
    private static bool SetValueDuration(XmlNode node, object val)
    {
        if (node == null)
            return false;
        var odur = val.ToString();
        // An empty cell deletes the element instead of writing a zero duration, and this counts as
        // a change.
        if (string.IsNullOrEmpty(odur))
        {
            node.ParentNode.RemoveChild(node);
            return true;
        }
        var dur = Int32.Parse(odur);
        // The old total is read before RemoveAll clears the element, because the comparison needs
        // the previous attributes.
        var oldSec = GetValueDuration(node);
        Debug.LogFormat("old : {0}, new: {1}", oldSec, odur);
        var changed = CheckForChange(oldSec, odur);
        // RemoveAll clears every attribute and child of the duration element, not just the four
        // unit attributes.
        node.RemoveAll();
        // Integer division truncates toward zero, so a negative total gives no positive unit and
        // no attribute is written.
        var days = dur / (60 * 60 * 24);
        dur -= days * 60 * 60 * 24;
        var hours = dur / (60 * 60);
        dur -= hours * 60 * 60;
        var min = dur / 60;
        dur -= min * 60;
        if (dur > 0)
        {
            var att = node.OwnerDocument.CreateAttribute("seconds");
            att.Value = dur.ToString();
            node.Attributes.Append(att);
        }
        if (min > 0)
        {
            var att = node.OwnerDocument.CreateAttribute("minutes");
            att.Value = min.ToString();
            node.Attributes.Append(att);
        }
        if (hours > 0)
        {
            var att = node.OwnerDocument.CreateAttribute("hours");
            att.Value = hours.ToString();
            node.Attributes.Append(att);
        }
        if (days > 0)
        {
            var att = node.OwnerDocument.CreateAttribute("days");
            att.Value = days.ToString();
            node.Attributes.Append(att);
        }
        return changed;
    }
    /// <summary>
    /// Sums the seconds, minutes, hours and days attributes into total seconds as a string. Each
    /// unit is parsed as a float with the current culture and rounded before it is scaled, so a
    /// fractional unit loses its fraction. Example: minutes of 1.5 rounds half-to-even to 2 and
    /// adds 120, not 90.
    /// </summary>
    private static string GetValueDuration(XmlNode node)
    {
        if (node == null)
            return string.Empty;
        var dur = 0;
        bool ex = false;
        if (node.Attributes.GetNamedItem("seconds") != null)
        {
            dur += Mathf.RoundToInt(float.Parse(node.Attributes.GetNamedItem("seconds").Value));
            ex = true;
        }
        if (node.Attributes.GetNamedItem("minutes") != null)
        {
            dur += Mathf.RoundToInt(float.Parse(node.Attributes.GetNamedItem("minutes").Value)) * 60;
            ex = true;
        }
        if (node.Attributes.GetNamedItem("hours") != null)
        {
            dur += Mathf.RoundToInt(float.Parse(node.Attributes.GetNamedItem("hours").Value)) * 60 * 60;
            ex = true;
        }
        if (node.Attributes.GetNamedItem("days") != null)
        {
            dur += Mathf.RoundToInt(float.Parse(node.Attributes.GetNamedItem("days").Value)) * 60 * 60 * 24;
            ex = true;
        }
        // The ex flag separates a node with no unit attributes, which gives an empty cell, from
        // one whose units add up to zero, which gives "0".
        if (!ex)
            return string.Empty;
        return dur.ToString();
    }
    /// <summary>
    /// Compares old and new values by meaning where possible. Integers are compared exactly, then
    /// floats within Mathf.Approximately, and otherwise the raw strings are compared ordinally.
    /// Example: "5" and "5.0" are not both integers but are equal floats, so no change is reported;
    /// "" and "0" fall through to string comparison and count as changed.
    /// </summary>
    private static bool CheckForChange(string oldStr, string newStr)
    {
        if (int.TryParse(oldStr, out int old) && int.TryParse(newStr, out int New))
            return (old != New);
        if (float.TryParse(oldStr, out float oldf) && float.TryParse(newStr, out float Newf))
            return (!Mathf.Approximately(oldf, Newf));
        return (oldStr != newStr);
    }
    /// <summary>
    /// Only attribute or text nodes have a non-null Value, so an element path is skipped and
    /// reports no change. When a value does apply, the new string is written even if CheckForChange
    /// finds it equivalent, so "5.0" can replace "5" without counting as a change.
    /// </summary>
    private static bool SetValue(XmlNode node, object val, bool absolute = false)
    {
        if (node == null || node.Value == null)
            return false;
        var str = val.ToString();
        if (absolute)
            str = str.Replace("-", string.Empty);
        var oldVal = node.Value;
        var changed = CheckForChange(oldVal, str);
        node.Value = str;
        return changed;
    }
    /// <summary>
    /// Returns the raw value, or an empty string when the node or its value is absent.
    /// </summary>
    private static string GetValueNumber(XmlNode node)
    {
        if (node == null || node.Value == null)
            return string.Empty;
        return node.Value;
    }
    /// <summary>
    /// Wraps the value in double quotes, so Wood becomes "Wood". Quotes already inside the value
    /// are not escaped, and a missing node gives an empty, unquoted cell.
    /// </summary>
    private static string GetValueString(XmlNode node)
    {
        if (node == null || node.Value == null)
            return string.Empty;
        return '\"' + node.Value + '\"';
    }
}
