/*
 * Schedules four test local notifications at 5, 15, 20 and 25 seconds after
 * Hourglass.ProjectedNow, each with its own test strings, whenever Schedule is called.
 */
using UnityEngine;
using DriftwoodIsland;
using static DriftwoodIsland.Game;
using DriftwoodIsland.Data;


public class TestNotifications : MonoBehaviour
{
	public void Schedule()
	{
		Notifications.ScheduleLocalNotification(Hourglass.ProjectedNow.AddSeconds(5), "test1", "body1", false);
		Notifications.ScheduleLocalNotification(Hourglass.ProjectedNow.AddSeconds(15), "test2", "body2", false);
		Notifications.ScheduleLocalNotification(Hourglass.ProjectedNow.AddSeconds(20), "test3", "body3", false);
		Notifications.ScheduleLocalNotification(Hourglass.ProjectedNow.AddSeconds(25), "test4", "body4", false);
	}
}
