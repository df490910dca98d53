using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;

namespace DriftwoodIsland.Data
{
    /// <summary>
    /// The game's clock: UTC, corrected to the server's time once it is known, plus the time that
    /// the dev tools skip (kept in World.TimeOffset, so it stays with the save). Until the time is
    /// checked (server time, or the device's when offline) the game does not tick.
    /// </summary>
    public static class Hourglass
    {
        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private static TimeSpan serverOffset = TimeSpan.Zero;
        private static bool isChecked;
        private static bool isEnforced;
        private static bool isSlow;
        private static NetworkReachability reachability = Application.internetReachability;

        public static UnityEvent onInternetReachabiliyChange = new UnityEvent();

        public static DateTime ProjectedNow
        {
            get { return DateTime.UtcNow + serverOffset + Duration; }
        }

        /// <summary>
        /// The time skipped so far.
        /// </summary>
        public static TimeSpan Duration
        {
            get
            {
                World world = Collection.World;
                return world != null ? world.TimeOffset : TimeSpan.Zero;
            }
        }

        /// <summary>
        /// Whether the server's time can be asked for: online, and the last request did not fail.
        /// </summary>
        public static bool CanCheck
        {
            get { return !isSlow && Application.internetReachability != NetworkReachability.NotReachable; }
        }

        public static bool IsChecked
        {
            get { return isChecked; }
        }

        /// <summary>
        /// Whether the time comes from the server.
        /// </summary>
        public static bool IsEnforced
        {
            get { return isEnforced; }
        }

        public static void AddOffset(TimeSpan offset)
        {
            World world = Collection.World;
            if (world != null)
            {
                world.TimeOffset += offset;
            }
        }

        /// <summary>
        /// Sets the time: the server's (enforced) or the device's, given as now (UTC).
        /// </summary>
        public static void EnforceServerTime(bool enforced, DateTime now)
        {
            serverOffset = now - DateTime.UtcNow;
            isEnforced = enforced;
            isChecked = true;
        }

        /// <summary>
        /// The time must be checked again (the game was paused).
        /// </summary>
        public static void Invalidate()
        {
            isChecked = false;
        }

        public static void SetInternetSpeed(bool slow)
        {
            isSlow = slow;
        }

        public static void Tick()
        {
            NetworkReachability current = Application.internetReachability;
            if (current != reachability)
            {
                reachability = current;
                isSlow = false;
                onInternetReachabiliyChange.Invoke();
            }
        }

        public static DateTime ConvertFromUnixTimestamp(double timestamp)
        {
            return epoch.AddSeconds(timestamp);
        }

        public static double ConvertToUnixTimestamp(DateTime date)
        {
            return (date - epoch).TotalSeconds;
        }

        public static string DateTimeToString(DateTime date)
        {
            return date.ToString("o", CultureInfo.InvariantCulture);
        }

        public static DateTime DateTimeFromString(string text)
        {
            DateTime date;
            if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date))
            {
                return date;
            }
            return DateTime.MinValue;
        }
    }
}
