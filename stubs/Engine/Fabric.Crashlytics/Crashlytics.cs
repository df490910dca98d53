// Stand-in for Fabric.Crashlytics.Crashlytics (crash reporting plug-in): accepts the game's
// breadcrumbs and writes them to the log; nothing is sent.
using UnityEngine;

namespace Fabric.Crashlytics {
    public static class Crashlytics {
        public static void Log(string message) {
            Debug.Log("[Crashlytics] " + message);
        }
    }
}
