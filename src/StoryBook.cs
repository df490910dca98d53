/*
 * Runs one story for the player. It ties a StoryReader, which walks the story's XML, to a
 * StoryWriter, which queues pages for the logbook, and to a ChoiceHandler for the player's picks,
 * all through event listeners. Open leads through reader.Open, then onOpen and reader.Start, to
 * writer.StartStory. Each node the reader reaches is handed to an interpreter picked by its
 * element name, and each choice picks the next node and feeds it back into reader.Read until an
 * end or escape choice closes both sides. Consume plays the queued pages. Destroy detaches every
 * listener and nulls the shared references, so the book cannot be used after it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

using DriftwoodIsland;
using DriftwoodIsland.Data;
using DriftwoodIsland.Logic;

public class StoryBook
{
    public Story story;
    public StoryWriter writer;
    public StoryReader reader;
    public ChoiceHandler handler;
    Location _location;
    List<Person> _people;
    string _id;
    /// <summary>
    /// Starts from the story's Progress, or the progress argument, and is only read through Order.
    /// </summary>
    float _order = 0f;
    bool _hasInteruptable;
    bool _isInterupted;
    StoryInteruptEvent _onInterupt = new StoryInteruptEvent();
    /// <summary>
    /// Keyed by XML element name. OnReaderRead looks up the current node's name here, and a name
    /// with no entry ends the story.
    /// </summary>
    Dictionary<string, Action<StoryReader, StoryWriter, ChoiceHandler>> contentInterpreters = new Dictionary<string, Action<StoryReader, StoryWriter, ChoiceHandler>>();

    public StoryBook(Story story)
    {
        this.story = story;
        _order = story.Progress;
        _hasInteruptable = !story.IgnoreInterupt;
        _id = story.Id;
        _location = story.Location;
        _people = story.People;

        this.writer = new StoryWriter();
        this.reader = new StoryReader();
        this.handler = new ChoiceHandler();

        // These names match the children that ChoiceHandler.Create stores as a choice's next node,
        // so those nodes reach an interpreter here.
        contentInterpreters.Add("story", StoryPart.Interpret);
        contentInterpreters.Add("fight", Fight.Interpret);
        contentInterpreters.Add("garden", Garden.Interpret);

        // Fight and Garden are reached through their type names, so these events are shared by
        // every StoryBook, and Destroy removes the listeners again.
        Fight.onFightStart.AddListener(OnFightStart);
        Garden.onGardenStart.AddListener(OnGardenStart);

        reader.onOpen.AddListener(OnReaderOpen);
        reader.onClose.AddListener(OnReaderClose);
        reader.onStart.AddListener(OnReaderStart);
        reader.onRead.AddListener(OnReaderRead);
        reader.onEnd.AddListener(OnReaderEnd);

        handler = new ChoiceHandler();
        handler.onChoice.AddListener(OnChoice);

        writer.onStart.AddListener(OnWriterStart);
        writer.onPage.AddListener(OnWriterPage);
        writer.onEnd.AddListener(OnWriterEnd);
        writer.onRequestContent.AddListener(OnWriterRequestContent);

        // With the story-backed constructor, an interrupt also removes the story from Collection.
        _onInterupt.AddListener(HandleDefaultInterupt);
    }

    /// <summary> Story that is not in reader! </summary>
    public StoryBook(string id, StoryWriter writer, Location location, List<Person> people, float progress = 0f, bool interuptable = true)
    {
        // Writer-only book: story, reader and handler stay null and the interpreter map stays
        // empty. Open therefore goes straight to writer.StartStory, and no onRequestContent
        // listener is attached here.
        this.writer = writer;
        _hasInteruptable = interuptable;
        _order = progress;
        _id = id;
        _location = location;
        _people = people;

        this.writer.onStart.AddListener(OnWriterStart);
        this.writer.onPage.AddListener(OnWriterPage);
        this.writer.onEnd.AddListener(OnWriterEnd);

        _onInterupt.AddListener(HandleWriterOnlyInterupt);
    }

    public List<Person> People { get { return _people; } }
    public Location Location { get { return _location; } }
    public string Id { get { return _id; } }
    /// <summary>
    /// An interruptable book reports no content while interrupted, even with pages queued.
    /// Otherwise this is true only when the writer's page queue holds at least one entry.
    /// </summary>
    public bool HasContent
    {
        get
        {
            if (IsInterupted && HasInteruptable) { return false; }
            return writer != null && writer.PageQueue != null ? writer.PageQueue.Count > 0 : false;
        }
    }
    public float Order { get { return _order; } }

    public bool HasInteruptable { get { return _hasInteruptable; } }
    public bool IsInterupted
    {
        get { return _isInterupted; }
        set
        {
            // A non-interruptable book ignores the setter, and setting the current value again
            // fires nothing. Listeners get the new value, so true means interrupted and false
            // means resumed.
            if (_hasInteruptable && value != _isInterupted)
            {
                _isInterupted = value;
                _onInterupt.Invoke(_isInterupted);
            }
        }
    }

    public bool IsStarted { get { return writer != null ? writer.IsStarted : false; } }
    public bool IsEnded { get { return writer != null ? writer.IsEnded : false; } }

    /// <summary>
    /// On interrupt the logbook is closed and FightView is told. On resume the writer's content
    /// request leads to OnWriterRequestContent, which re-reads the current node.
    /// </summary>
    void HandleDefaultInterupt(bool interupt)
    {
        if (interupt)
        {
            if (story != null) { Collection.RemoveStory(story.Id); }
            FightView.instance.Interupt(this);
            OnWriterEnd();
        }
        else { writer.onRequestContent.Invoke(); }
    }

    void HandleWriterOnlyInterupt(bool interupt)
    {
        if (interupt)
        {
            OnWriterEnd();
            FightView.instance.Interupt(this);
        }
        else { writer.onRequestContent.Invoke(); }
    }

    public void Open()
    {
        // A null reader, as in the writer-only book, or one that is already reading, skips opening
        // and only restarts the writer.
        if (reader != null && !reader.IsReading) { reader.Open(this.story); }
        else { writer.StartStory(); }
    }

    public void Consume()
    {
        if (!HasContent) { return; }

        System.Action pageAction = null;
        // Count is checked on every pass, so actions that queue more pages while running are
        // played in the same call. Null entries are dropped.
        while (writer.PageQueue.Count > 0)
        {
            pageAction = writer.PageQueue.Dequeue();
            if (pageAction != null) { pageAction.Invoke(); }
        }
    }

    void OnReaderOpen(StoryReader reader) { reader.Start(); }
    void OnReaderClose(StoryReader reader) { }
    void OnReaderStart(StoryReader reader) { writer.StartStory(); }

    void OnReaderRead(StoryReader reader)
    {
        // A null node means there is nothing left to read, so reading ends.
        if (reader.telling != null)
        {
            Action<StoryReader, StoryWriter, ChoiceHandler> action = null;

            if (contentInterpreters.TryGetValue(reader.telling.Name, out action))
            {
                action(reader, writer, handler);
            }
            else
            {
                // Unknown element: the saved position is cleared and the story is taken off its
                // location before reading ends.
                reader.Save(null);
                LocationExtension.RemoveStory(reader.story.Location, reader.story);
                reader.End();
            }
        }
        else { reader.End(); }
    }

    void OnReaderEnd(StoryReader reader)
    {
        // Ending the reader also ends the writer and refreshes the explore and people views.
        Collection.RemoveStory(reader.story.Id);
        writer.EndStory();
        Game.ExploreView.Refresh();
        Game.PeopleView.Refresh();
    }

    void OnChoice(StoryChoice choice)
    {
        // Listeners on StoryManager hear of the choice before any node is resolved.
        StoryManager.onChoice.Invoke(choice);

        XmlNode nextNode = null;
        object val = null;

        var dict = choice.content as Dictionary<string, object>;
        if (dict != null && dict.TryGetValue(ChoiceHandler.NEXT, out val)) { nextNode = val as XmlNode; }
        // Each person is checked for death before the choice branches, including end and escape
        // choices.
        RehabilitateEmpty();

        // remove story
        if (choice.HasFlag(ChoiceType.End))
        {
            reader.Save(null);
            LocationExtension.RemoveStory(reader.story.Location, reader.story);
        }

        // End and escape choices stop here. For each person, wants are triggered and one charge is
        // used. Both reader and writer are ended, so no further node is read.
        if (choice.HasFlag(ChoiceType.Escape) || choice.HasFlag(ChoiceType.End))
        {
            if (reader.story.People != null)
            {
                for (int i = 0; i < reader.story.People.Count; i++)
                {
                    WantManager.Instance.TriggerWants(reader.story.People[i], reader.story.People[i]);
                    if (reader.story.People[i] != null) { reader.story.People[i].UseCharge(); }
                }
            }
            reader.End();
            writer.EndStory();
            return;
        }

        // A shortcut id that is not in reader.shortcuts makes TryGetValue set nextNode to null.
        // That null is then read, and OnReaderRead ends the story.
        if (choice.HasFlag(ChoiceType.Shortcut) && dict != null) { if (dict.TryGetValue(ChoiceHandler.SHORTCUT, out val)) { reader.shortcuts.TryGetValue(val as string, out nextNode); } }
        // Only a real node is saved, so a null next node keeps the last saved position.
        if (nextNode != null) { reader.Save(nextNode); }
        reader.telling = nextNode;
        reader.Read(reader.telling);
    }

    void RehabilitateEmpty()
    {
        if (reader.story.People == null) { return; }
        foreach (Person person in reader.story.People)
        {
            RehabManager.CheckDeath(person);
        }
    }

    public void Destroy()
    {
        if (writer != null)
        {
            // This only takes effect for interruptable books. Those then report no content, so the
            // clear below runs only for non-interruptable books that still have pages.
            IsInterupted = true;
            if (HasContent)
            {
                writer.PageQueue.Clear();
                OnWriterEnd();
            }
        }

        if (reader != null)
        {
            reader.onOpen.RemoveListener(OnReaderOpen);
            reader.onClose.RemoveListener(OnReaderClose);
            reader.onStart.RemoveListener(OnReaderStart);
            reader.onRead.RemoveListener(OnReaderRead);
            reader.onEnd.RemoveListener(OnReaderEnd);
        }

        if (handler != null) { handler.onChoice.RemoveListener(OnChoice); }
        if (contentInterpreters != null) { contentInterpreters.Clear(); }
        if (writer != null)
        {
            writer.onStart.RemoveAllListeners();
            writer.onEnd.RemoveAllListeners();
            writer.onPage.RemoveAllListeners();
            writer.onRequestContent.RemoveAllListeners();
            writer.Reset();
        }
        Fight.onFightStart.RemoveListener(OnFightStart);
        Garden.onGardenStart.RemoveListener(OnGardenStart);

        _onInterupt.RemoveAllListeners();

        // After this point Open, Consume and the reader callbacks would dereference null.
        contentInterpreters = null;
        writer = null; reader = null; handler = null;
        story = null; _people = null; _location = null;
    }

    void OnWriterRequestContent() { reader.Read(reader.telling); }

    void OnWriterStart() { LogbookView.instance.AddLogStart(); }

    /// <summary>
    /// Every page reopens the logbook and removes any shown choices before the new page is added.
    /// </summary>
    void OnWriterPage(StoryPage page)
    {
        LogbookView.instance.Show();
        LogbookView.instance.RemoveChoices();
        AudioController.Play("page_turn");
        LogbookView.instance.AddPage(page);
    }

    void OnWriterEnd()
    {
        LogbookView.instance.RemoveChoices();
        LogbookView.instance.Hide();
    }

    void OnFightStart(Fight data)
    {
        // A starting fight or garden takes over from the logbook, which is hidden.
        FightView.instance.StartFight(data);
        LogbookView.instance.Hide();
        LogbookView.instance.RemoveChoices();
    }

    void OnGardenStart(Garden data)
    {
        DialogGardenWinter.instance.Show(data);
        LogbookView.instance.Hide();
    }
}
