/*
 * A Unity event type whose listeners receive two bool arguments.
 */
using UnityEngine.Events;

public class AchievementEvent : UnityEvent<bool, bool>
{
}
