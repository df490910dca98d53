/// <summary>
/// A Unity event that hands its listeners one bool.
/// </summary>
public class StoryInteruptEvent : UnityEngine.Events.UnityEvent<bool> { }
