// Stand-in for Facebook.Unity.FB (Facebook SDK for Unity): initialises, never signs anybody in.
// A login answers cancelled; calls that need a user answer an error. Answers arrive on the frame
// loop, as the SDK's do; nothing goes to the network.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity {
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET }

    public enum ShareDialogMode { AUTOMATIC }

    public static class FB {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static string AppId { get; } = string.Empty;

        /// <summary>
        /// onHideUnity is never called here, as no Facebook view ever covers the game; the SDK
        /// calls it when its dialogs show and hide.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null) {
            EngineLoop.Post(() => {
                IsInitialized = true;
                Debug.Log("[Facebook] initialised");
                if (onInitComplete != null) onInitComplete();
            });
        }

        public static void ActivateApp() {
            Debug.Log("[Facebook] app activated");
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) {
            Answer("login cancelled", callback, new FacebookResult { Cancelled = true, RawResult = "{\"cancelled\":true}" });
        }

        public static void LogOut() {
            AccessToken.CurrentAccessToken = null;
            Debug.Log("[Facebook] logged out");
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null) {
            Answer("graph " + method + " " + query + " refused: not logged in", callback, new FacebookResult { Error = "Not logged in" });
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null) {
            Answer("app request cancelled", callback, new FacebookResult { Cancelled = true, RawResult = "{\"cancelled\":true}" });
        }

        private static void Answer<T>(string what, FacebookDelegate<T> callback, T result) where T : IResult {
            EngineLoop.Post(() => {
                Debug.Log("[Facebook] " + what);
                if (callback != null) callback(result);
            });
        }

        public static class Mobile {
            public static ShareDialogMode ShareDialogMode { get; set; }

            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null) {
                Answer("no access token to refresh", callback, new FacebookResult { Error = "No current access token" });
            }
        }
    }
}
