// Stand-in for the local-notification plug-in's global Notifications: it is ready at once and
// writes each call to the log; the device shows nothing.
using System;
using UnityEngine;

public static class Notifications {
    public static bool IsInited { get { return true; } }

    public static void RegisterNotifications() {
        Debug.Log("[Notifications] registered for local notifications");
    }

    public static void ScheduleLocalNotification(DateTime fireDate, string title, string body, bool sound) {
        Debug.Log("[Notifications] scheduled at " + fireDate.ToString("u") + ": " + title + " - " + body);
    }

    public static void CancelAllLocalNotifications() {
        Debug.Log("[Notifications] cancelled the scheduled notifications");
    }

    public static void ClearAllNotifications() {
        Debug.Log("[Notifications] cleared the delivered notifications");
    }
}
