/*
 * Holds choices and the XML reader that story runs are built on. StoryReader parses a story's
 * content, indexes every element with an id as a shortcut, and keeps the current node. Read and
 * End raise events that a listener such as StoryBook answers. ChoiceHandler.Create turns an XML
 * choice element into a StoryChoice: it sets type flags, a content dictionary (origin, node,
 * costs, next node, shortcut, meta) and display text. Selecting the choice runs
 * ChoiceHandler.Select, which charges costs or plays an ad before Callback fires onChoice.
 * StoryChoice's helpers read and write that content dictionary by key.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;

using DriftwoodIsland;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;

/// <summary>
/// The type field is a flag set. A choice can hold several flags at once, and look.Type holds the
/// single type used for display.
/// </summary>
[Serializable]
public class StoryChoice
{
    public ChoiceLook look;
    public ChoiceType type;

    public System.Func<System.Action, bool> Handle;
    public System.Action Callback;
    public object content;

    public void AddFlag(ChoiceType flag) { type = type | flag; }
    public void RemoveFlag(ChoiceType flag) { type = type & ~flag; }
    /// <summary>
    /// True when any bit of the given flag is set, so a combined flag argument matches on any
    /// overlap.
    /// </summary>
    public bool HasFlag(ChoiceType flag) { return (type & flag) != 0; }

    /// <summary>
    /// Handle is set by ChoiceHandler.Create to call ChoiceHandler.Select. A StoryChoice built any
    /// other way has no Handle to run.
    /// </summary>
    public bool Select(System.Action fallback = null) { return Handle(fallback); }

    /// <summary>
    /// Both readers return false or null when content is missing or is not a string-keyed
    /// dictionary, rather than throwing.
    /// </summary>
    public bool HasContent(string key)
    {
        if (content == null) { return false; }
        Dictionary<string, object> data = content as Dictionary<string, object>;
        return data != null ? data.ContainsKey(key) : false;
    }

    public object GetContent(string key)
    {
        if (content == null) { return null; }
        Dictionary<string, object> data = content as Dictionary<string, object>;
        if (data == null) { return null; }
        object val = null;
        if (data.TryGetValue(key, out val)) { return val; }

        return null;
    }

    public void RemoveContent(string key)
    {
        if (content == null) { return; }
        Dictionary<string, object> data = content as Dictionary<string, object>;
        if (data == null) { return; }
        if (data.ContainsKey(key)) { data.Remove(key); }
    }

    /// <summary>
    /// Unlike the readers, this throws when content is not a dictionary. A duplicate key also
    /// throws, from Dictionary.Add.
    /// </summary>
    public void AddContent(string key, object obj)
    {
        Dictionary<string, object> dict = content as Dictionary<string, object>;
        if (dict != null) { dict.Add(key, obj); }
        else { throw new System.Exception("Content is not Dictionary<string, object>"); }
    }

    /// <summary>
    /// Meta entries live in a nested dictionary under ChoiceHandler.META, created on the first
    /// call. A key added twice throws.
    /// </summary>
    public void AddMeta(string key, object obj)
    {

        if (key == null) { throw new System.Exception("Key is null"); }
        if (obj == null) { throw new System.Exception("Object is null"); }
        Dictionary<string, object> dict = content as Dictionary<string, object>;
        if (dict != null)
        {
            object val = null;
            Dictionary<string, object> meta = null;
            if (dict.TryGetValue(ChoiceHandler.META, out val)) { meta = val as Dictionary<string, object>; }
            else
            {
                meta = new Dictionary<string, object>();
                dict.Add(ChoiceHandler.META, meta);
            }

            meta.Add(key, obj);
        }
        else { throw new System.Exception("Content is not Dictionary<string, object>"); }
    }

    /// <summary>
    /// Throws when no meta dictionary was ever added. A missing key inside an existing meta
    /// dictionary returns null.
    /// </summary>
    public object GetMeta(string key)
    {
        Dictionary<string, object> dict = content as Dictionary<string, object>;
        if (dict != null)
        {
            object val = null;
            if (dict.TryGetValue(ChoiceHandler.META, out val))
            {
                Dictionary<string, object> meta = val as Dictionary<string, object>;
                object ret = null;
                if (meta.TryGetValue(key, out ret)) { return ret; }
                return null;
            }
            else { throw new System.Exception("Meta doesn't exist"); }
        }
        else { throw new System.Exception("Content is not Dictionary<string, object>"); }
    }

    ~StoryChoice()
    {
        Handle = null;
        Callback = null;
        content = null;
        look.Text = null;
        look.RefinedText = null;
    }
}

public class ChoiceHandler
{
    /// <summary>
    /// Each StoryChoice's Callback raises this event; StoryBook handles it in OnChoice.
    /// </summary>
    public StoryChoiceEvent onChoice = new StoryChoiceEvent();

    /// <summary>
    /// These are keys into a choice's content dictionary. TITLE, SHORTCUT and META are also matched
    /// against lower-cased child element names in Create.
    /// </summary>
    public const string TITLE = "title";
    public const string COST_GAIN = "costGain";
    public const string CONTENT = "content";
    public const string NEXT = "next";
    public const string SHORTCUT = "shortcut";
    public const string META = "meta";
    const string META_KEY = "key";
    // origin needed to handle shop items
    public const string ORIGIN = "origin";

    public ChoiceHandler() { }
    public void Parse(Base owner, XmlNode telling, XmlNode node) { }

    /// <summary>
    /// Returns true only when the choice fired right away. Choices with no content always fire and
    /// return true.
    /// </summary>
    public bool Select(StoryChoice choice, System.Action callback = null)
    {
        bool result = true;
        if (choice.content != null)
        {
            Dictionary<string, object> data = choice.content as Dictionary<string, object>;
            if (data != null)
            {
                CostGain costs = null;
                object val = null;
                if (data.TryGetValue(COST_GAIN, out val)) costs = val as CostGain;

                // needs to be enough of something to select choice
                if (choice.HasFlag(ChoiceType.Cost) && !ShopManager.instance.CanPay(costs))
                {
                    MissingInfo missing = MissingManager.instance.Buy(costs);
                    missing.callback = callback;
                    MissingView.instance.Show(missing);
                    result = false;
                }
                // pay if possible, fail on fail
                if (result) { result = ShopManager.instance.TryToPay(costs); }
                // if everything goes fine, clear cost
                if (result && costs != null) { costs.Clear(); }
            }

            // The ad step runs after the payment step and always returns false, so Callback does
            // not fire now. On success the Ad flag is removed and the caller's callback runs, so a
            // later Select skips the ad. On failure the choice is disabled and the callback still
            // runs.
            if (choice.HasFlag(ChoiceType.Ad))
            {
                AdsManager.instance.ShowVideo("Pirate grind", "Reward", (bool success) =>
                {
                    if (success)
                    {
                        choice.RemoveFlag(ChoiceType.Ad);
                        if (callback != null) { callback(); }
                    }
                    else { choice.look.Type = choice.type = ChoiceType.Disabled; if (callback != null) { callback(); } }
                });
                result = false;
            }

            if (result) { choice.Callback(); }
            return result;
        }

        choice.Callback();
        return result;
    }

    /// <summary>
    /// No content dictionary is set, so selecting this choice skips costs and ads and fires at
    /// once.
    /// </summary>
    public StoryChoice Create(string title, ChoiceType type)
    {
        var choice = new StoryChoice();
        choice.type = type;
        choice.Handle = (cb) => { return Select(choice, cb); };
        choice.Callback = () => { onChoice.Invoke(choice); };
        choice.look = new ChoiceLook();
        choice.look.Text = choice.look.RefinedText = title;
        choice.look.Type = type;

        return choice;
    }

    /// <summary>
    /// Builds a choice from an XML choice element. Children are read in document order and later
    /// ones can undo earlier flags, but the first next node stored is kept. Example: story then end
    /// stores the story node, then removes it and sets End, so OnChoice ends the story.
    /// </summary>
    public StoryChoice Create(XmlNode telling, XmlNode node, Base origin = null)
    {
        var choice = new StoryChoice();
        CostGain costGain = new CostGain(node, origin);

        choice.Handle = (cb) => { return Select(choice, cb); };
        choice.Callback = () => { onChoice.Invoke(choice); };

        var dict = new Dictionary<string, object>();
        choice.content = dict;
        dict.Add(ORIGIN, origin);
        dict.Add(CONTENT, node);
        dict.Add(COST_GAIN, costGain);
        choice.type = ChoiceType.None;

        // Cost and Gain come only from the CostGain parsed from the node.
        if (costGain != null && costGain.HasCost)
        {
            choice.AddFlag(ChoiceType.Cost);
        }
        else { choice.RemoveFlag(ChoiceType.Cost); }

        if (costGain != null && costGain.HasGain)
        {
            choice.AddFlag(ChoiceType.Gain);
        }
        else { choice.RemoveFlag(ChoiceType.Gain); }

        // End is the default. Any child that leads on (story, fight, garden, continue, shortcut,
        // escape) removes it.
        choice.AddFlag(ChoiceType.End);

        string title = null;
        foreach (XmlNode child in node.ChildNodes)
        {
            switch (child.Name.ToLower())
            {
                case TITLE:
                    int i = 0;
                    // An i18n attribute above zero picks a localized title; otherwise the element
                    // text is used. The dictionary keeps the first title with icons replaced,
                    // while the look uses the last raw title.
                    if (child.Attributes["i18n"] != null) { int.TryParse(child.Attributes["i18n"].Value, out i); }
                    title = i > 0 ? Localization.Get(i) : child.InnerText;
                    if (!dict.ContainsKey(TITLE)) { dict.Add(TITLE, DisplayUtil.ReplaceWithIcons(title)); }
                    break;

                case "story":
                    if (!dict.ContainsKey(NEXT)) { dict.Add(NEXT, child); }
                    choice.AddFlag(ChoiceType.Story);
                    choice.RemoveFlag(ChoiceType.End);
                    break;

                case "fight":
                    if (!dict.ContainsKey(NEXT)) { dict.Add(NEXT, child); }
                    choice.AddFlag(ChoiceType.Fight);
                    choice.RemoveFlag(ChoiceType.End);
                    break;

                case "garden":
                    if (!dict.ContainsKey(NEXT)) { dict.Add(NEXT, child); }
                    choice.AddFlag(ChoiceType.Garden);
                    choice.RemoveFlag(ChoiceType.End);
                    break;

                case "end":
                    // Drops any next node set by an earlier child, so OnChoice has nothing to read
                    // and takes the end path.
                    dict.Remove(NEXT);
                    choice.AddFlag(ChoiceType.End);
                    if (child.Attributes != null && child.Attributes.GetNamedItem("noIcon") != null) { choice.AddFlag(ChoiceType.NoIcon); }
                    break;

                case "continue":
                    // The next node is the current node, so the same node is read again.
                    if (!dict.ContainsKey(NEXT)) { dict.Add(NEXT, telling); }
                    choice.AddFlag(ChoiceType.Continue);
                    choice.RemoveFlag(ChoiceType.End);
                    break;

                // Only the id is stored. StoryBook resolves it against reader.shortcuts when the
                // choice is made, and an element without an id still gets the Shortcut flag.
                case SHORTCUT:
                    var id = child.Attributes["id"] != null ? child.Attributes["id"].Value : string.Empty;
                    if (!string.IsNullOrEmpty(id)) { if (!dict.ContainsKey(SHORTCUT)) { dict.Add(SHORTCUT, id); } }
                    choice.AddFlag(ChoiceType.Shortcut);
                    choice.RemoveFlag(ChoiceType.End);
                    break;

                case "escape":
                    if (!dict.ContainsKey(NEXT)) { dict.Add(NEXT, telling); }
                    choice.AddFlag(ChoiceType.Escape);
                    choice.RemoveFlag(ChoiceType.End);
                    break;

                case META:
                    Dictionary<string, object> metaDict = new Dictionary<string, object>();
                    string metaKey = null;
                    // The attribute named "key" names the meta entry, and every other attribute
                    // becomes part of its value. Without a key attribute the element adds nothing.
                    foreach (XmlAttribute attr in child.Attributes)
                    {
                        if (attr.Name == META_KEY) { metaKey = attr.Value; }
                        else { metaDict.Add(attr.Name, attr.Value); }
                    }
                    if (metaKey != null)
                    {
                        choice.AddMeta(metaKey, metaDict);
                    }
                    break;

                case "huntend":
                    choice.AddFlag(ChoiceType.HuntEnd);
                    choice.AddFlag(ChoiceType.End);
                    // Keeps End and also sets the current node as next. OnChoice checks End first,
                    // so the story still closes.
                    if (!dict.ContainsKey(NEXT)) { dict.Add(NEXT, telling); }
                    
                    // All four attributes must be present and parse, or this throws. A second
                    // huntend child also throws, since the payload key is added with Add.
                    var rewardType = (HuntRewardType)Enum.Parse(typeof(HuntRewardType), child.Attributes["type"].Value);
                    var rewardChance = int.Parse(child.Attributes["chance"].Value);
                    var rewardAmount = int.Parse(child.Attributes["amount"].Value);
                    var rewardId = child.Attributes["id"].Value;
                    var rewardPayload = new StoryRewardItem()
                    {
                        Type = rewardType,
                        Chance = rewardChance,
                        Amount = rewardAmount,
                        Id = rewardId
                    };
                    dict.Add("huntPayload", rewardPayload);
                    break;

                case "ad":
                    choice.AddFlag(ChoiceType.Ad);
                    break;
            }
        }

        choice.look = new ChoiceLook();

        string text = title;
        // Display type priority is End, then Fight, then Escape, then a cost that can neither be
        // paid nor bought (Disabled), else Default. Story, garden, continue and shortcut choices
        // show as Default.
        if (choice.HasFlag(ChoiceType.End))
        {
            choice.look.Type = ChoiceType.End;                       
            // Unless NoIcon is set, an end choice's text gets a sprite tag in front of the title.
            if (!choice.HasFlag(ChoiceType.NoIcon)) { text = "<i><b><sprite name=icons_exit_log></b></i><space=5>" + title; }
        }
        else if (choice.HasFlag(ChoiceType.Fight))
        {
            choice.look.Type = ChoiceType.Fight;
        }
        else if (choice.HasFlag(ChoiceType.Escape))
        {
            choice.look.Type = ChoiceType.Escape;
        }
        else if (choice.HasFlag(ChoiceType.Cost) && !ShopManager.instance.CanPay(costGain) && !ShopManager.instance.CanBuy(costGain))
        {
            choice.look.Type = ChoiceType.Disabled;
        }
        else
        {
            choice.look.Type = ChoiceType.Default;
        }

        if (choice.HasFlag(ChoiceType.Cost))
        {
            var priceTags = ShopManager.instance.GetPriceTags(costGain);
            if (priceTags != null && priceTags.Count > 0)
            {
                // Price tags go on a new line after the title. Item modifiers whose item is not a
                // Resource use the fitted format; every other tag uses the plain one.
                text = text + "\n";
                foreach (var priceTag in priceTags)
                {
                    var im = priceTag.mod as ItemModifier;
                    if (im != null && !(im.Item is Resource))
                    {
                        text = text + string.Format(" {0}", DisplayUtil.ToStringFit(priceTag, true, true, false));
                    }
                    else
                    {
                        text = text + string.Format(" {0}", DisplayUtil.ToString(priceTag, true, true, false));
                    }
                }
            }
        }

        if (choice.HasFlag(ChoiceType.Ad))
        {
            // An ad choice's text is rebuilt from the title alone, so the price line and end icon
            // above are dropped.
            text = title + "<space=5><i><b><sprite name=general_button_playg></b></i>";
        }

        // Text keeps the plain title and RefinedText holds the decorated version.
        choice.look.Text = title;
        choice.look.RefinedText = text;

        return choice;
    }
}

public class StoryReaderEvent : UnityEngine.Events.UnityEvent<StoryReader> { }

public class StoryReader
{
    public StoryReaderEvent onOpen = new StoryReaderEvent();
    public StoryReaderEvent onClose = new StoryReaderEvent();
    public StoryReaderEvent onStart = new StoryReaderEvent();
    public StoryReaderEvent onRead = new StoryReaderEvent();
    public StoryReaderEvent onEnd = new StoryReaderEvent();

    public Story story;
    /// <summary>
    /// Rebuilt on every Open and maps each id attribute value to its element in the story content.
    /// </summary>
    public Dictionary<string, XmlNode> shortcuts = new Dictionary<string, XmlNode>();
    XmlNode _telling;
    bool _isReading;

    public XmlNode telling { get { return _telling; } set { _telling = value; } }
    public bool IsReading { get { return _isReading; } }

    /// <summary>
    /// Order matters here: shortcuts are indexed, the start node is chosen and IsReading is set
    /// before onOpen fires, so listeners already see an open reader.
    /// </summary>
    public void Open(Story story)
    {
        this.story = story;
        shortcuts.Clear();

        XmlDocument content = Load(story.Content);
        if (content != null)
        {
            foreach (XmlNode node in content.SelectNodes("//*[@id]"))
            {
                string id = node.Attributes["id"].Value;
                if (!shortcuts.ContainsKey(id)) { shortcuts.Add(id, node); }
            }
        }

        XmlDocument saved = Load(story.Telling);
        // A saved position wins over the content root. The saved XML is parsed into its own
        // document, so that node does not belong to the content document. With neither, reading
        // starts at null.
        _telling = saved != null ? saved.DocumentElement : (content != null ? content.DocumentElement : null);
        _isReading = true;
        onOpen.Invoke(this);
    }

    static XmlDocument Load(string xml)
    {
        // A null or empty string gives null. Malformed XML throws from LoadXml.
        if (string.IsNullOrEmpty(xml)) { return null; }
        XmlDocument document = new XmlDocument();
        // With no resolver, external entities and DTDs in story XML are not fetched.
        document.XmlResolver = null;
        document.LoadXml(xml);
        return document;
    }

    public void Start() { onStart.Invoke(this); }

    public void Read(XmlNode node)
    {
        // The current node is replaced before onRead fires, so listeners read the new node through
        // telling.
        _telling = node;
        onRead.Invoke(this);
    }

    public void Save(XmlNode node)
    {
        // Stores the node's XML as the story's resume point, or clears it when given null. The
        // next Open starts there.
        if (story != null) { story.Telling = node != null ? node.OuterXml : null; }
    }

    public void End()
    {
        // Only the first call after Open raises the events, so repeated End calls are harmless.
        // onEnd fires before onClose.
        if (!_isReading) { return; }
        _isReading = false;
        onEnd.Invoke(this);
        onClose.Invoke(this);
    }
}
