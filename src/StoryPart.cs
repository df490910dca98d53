/*
 * Turns the element children of a story's telling node into logbook pages, in document order, and
 * queues each one on the StoryWriter. A description or an image becomes a page of its own. A
 * textblock becomes one page that its child descriptions and images are merged into. Choices are
 * gathered through the ChoiceHandler and written last, after every other page, as a single choice
 * page.
 */
using System.Collections.Generic;
using System.Xml;
using DriftwoodIsland.Data;

/// <summary> Interprets a story node: its descriptions, images and text blocks become pages, its choices one choice page. </summary>
public static class StoryPart
{
    public static void Interpret(StoryReader reader, StoryWriter writer, ChoiceHandler handler)
    {
        XmlNode telling = reader.telling;
        Story story = reader.story;
        // Without a story, the pages have no owner and no location.
        Location location = story != null ? story.Location : null;
        List<StoryChoice> choices = new List<StoryChoice>();

        foreach (XmlNode child in telling.ChildNodes)
        {
            // Text, comment and whitespace nodes are skipped, and element names are matched in any
            // case.
            if (child.NodeType != XmlNodeType.Element) { continue; }
            switch (child.Name.ToLower())
            {
                case "description":
                case "image":
                    writer.Write(Page(child, story, location));
                    break;

                case "textblock":
                    StoryPage page = Page(child, story, location);
                    // Each description child adds its text after a newline, so several of them
                    // make one text. A later image child replaces the id set by an earlier one.
                    foreach (XmlNode part in child.ChildNodes) { Fill(page, part); }
                    writer.Write(page);
                    break;

                case "choice":
                    choices.Add(handler.Create(telling, child, story));
                    break;
            }
        }

        if (choices.Count > 0)
        {
            StoryPage page = new StoryPage();
            page.type = StoryPageType.Choice;
            // a search story offers the parts of its explore beside its choices
            if (story != null && story.Generated == "search" && location is Explore) { page.type |= StoryPageType.PartShop; }
            page.owner = story;
            page.location = location;
            page.choices = choices;
            writer.Write(page);
        }
    }

    static StoryPage Page(XmlNode node, Story story, Location location)
    {
        StoryPage page = new StoryPage();
        page.owner = story;
        page.location = location;
        Fill(page, node);
        return page;
    }

    static void Fill(StoryPage page, XmlNode node)
    {
        switch (node.Name.ToLower())
        {
            case "description":
                int i = 0;
                // A missing or unparsable i18n attribute leaves i at 0, and then the node's own
                // text is used. For example, i18n="12" reads Localization entry 12 instead.
                if (node.Attributes["i18n"] != null) { int.TryParse(node.Attributes["i18n"].Value, out i); }
                string text = i > 0 ? Localization.Get(i) : node.InnerText;
                page.text = page.text == null ? DisplayUtil.ReplaceWithIcons(text) : page.text + "\n" + DisplayUtil.ReplaceWithIcons(text);
                break;

            case "image":
                string id = node.Attributes["id"] != null ? node.Attributes["id"].Value : null;
                // An image of type person sets the portrait id; any other image, or one with no
                // type, sets the picture id. A missing id attribute stores null.
                if (node.Attributes["type"] != null && node.Attributes["type"].Value == "person") { page.personId = id; }
                else { page.imageId = id; }
                break;
        }
    }
}
