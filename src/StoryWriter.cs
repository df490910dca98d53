/*
 * Collects a story's pages as deferred onPage calls in a queue that a consumer drains, and raises
 * the start and end events around them. StartStory and EndStory each fire only once until Reset,
 * which also drops any pages not yet handed on.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;

/// <summary> Queues the pages of a story; the StoryBook hands them on to the logbook one frame at a time. </summary>
public class StoryWriter
{
    public UnityEvent onStart = new UnityEvent();
    public UnityEvent onEnd = new UnityEvent();
    public UnityEvent onRequestContent = new UnityEvent();
    public StoryPageEvent onPage = new StoryPageEvent();

    Queue<Action> _pageQueue = new Queue<Action>();
    bool _isStarted;
    bool _isEnded;

    public Queue<Action> PageQueue { get { return _pageQueue; } }
    public bool IsStarted { get { return _isStarted; } }
    public bool IsEnded { get { return _isEnded; } }

    public void StartStory()
    {
        if (_isStarted) { return; }
        _isStarted = true;
        _isEnded = false;
        onStart.Invoke();
        // onRequestContent is raised after onStart, so the start listeners have run before any
        // content is asked for.
        onRequestContent.Invoke();
    }

    public void Write(StoryPage page)
    {
        _pageQueue.Enqueue(() => { onPage.Invoke(page); });
    }

    public void EndStory()
    {
        if (_isEnded) { return; }
        _isEnded = true;
        onEnd.Invoke();
    }

    public void Reset()
    {
        _pageQueue.Clear();
        _isStarted = false;
        _isEnded = false;
    }
}
