// Stand-in for the Kongregate API plug-in (namespace KongregateAPI): the service is ready once
// initialised and its user stays a guest; asking to sign in answers on the frame loop that the
// user is still a guest. Nothing goes to the network.
using System;
using UnityEngine;

namespace KongregateAPI {
    public static class Kongregate {
        public static bool IsReady { get; private set; }

        public static bool IsGuest { get { return true; } }

        public static void Initialize() {
            IsReady = true;
            Debug.Log("[Kongregate] initialised; the user is a guest");
        }

        public static void ShowSignIn(Action onDone) {
            EngineLoop.Post(() => {
                Debug.Log("[Kongregate] sign-in closed; the user is still a guest");
                if (onDone != null) onDone();
            });
        }
    }
}
