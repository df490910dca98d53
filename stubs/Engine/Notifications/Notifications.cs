// Stand-in for the local-notification plug-in's global Notifications: it is ready at once, keeps
// the notifications scheduled until they are cancelled, and writes each call to the log; the
// device shows nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Notifications {
    private struct Scheduled {
        public DateTime fireDate;
        public string title;
        public string body;
    }

    private static readonly List<Scheduled> scheduled = new List<Scheduled>();

    public static bool IsInited { get { return true; } }

    public static void RegisterNotifications() {
        Debug.Log("[Notifications] registered for local notifications");
    }

    public static void ScheduleLocalNotification(DateTime fireDate, string title, string body, bool sound) {
        lock (scheduled) scheduled.Add(new Scheduled { fireDate = fireDate, title = title, body = body });
        Debug.Log("[Notifications] scheduled at " + fireDate.ToString("u") + ": " + title + " - " + body);
    }

    public static void CancelAllLocalNotifications() {
        int count;
        lock (scheduled) { count = scheduled.Count; scheduled.Clear(); }
        Debug.Log("[Notifications] cancelled " + count + " scheduled");
    }

    public static void ClearAllNotifications() {
        Debug.Log("[Notifications] cleared the delivered notifications");
    }
}
