// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms (Game Center): nobody is ever
// signed in; authentication answers false on the next frame, the achievements UI only logs.
using System;

namespace UnityEngine.SocialPlatforms {
    public interface ILocalUser {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    internal sealed class LocalUser : ILocalUser {
        public bool authenticated { get { return false; } }
        public void Authenticate(Action<bool> callback) { EngineLoop.Post(() => callback(false)); }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter {
    public static class GameCenterPlatform {
        public static void ShowDefaultAchievementCompletionBanner(bool value) { }
    }
}

namespace UnityEngine {
    public static class Social {
        private static readonly SocialPlatforms.ILocalUser user = new SocialPlatforms.LocalUser();

        public static SocialPlatforms.ILocalUser localUser { get { return user; } }

        public static void ShowAchievementsUI() { Debug.Log("Social: achievements UI (not signed in)"); }
    }
}
