// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms (Game Center): nobody is ever
// signed in; the achievements UI only logs.
namespace UnityEngine.SocialPlatforms {
    public interface ILocalUser {
        bool authenticated { get; }
    }

    internal sealed class LocalUser : ILocalUser {
        public bool authenticated { get { return false; } }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter {
    public static class GameCenterPlatform { }
}

namespace UnityEngine {
    public static class Social {
        private static readonly SocialPlatforms.ILocalUser user = new SocialPlatforms.LocalUser();

        public static SocialPlatforms.ILocalUser localUser { get { return user; } }

        public static void ShowAchievementsUI() { Debug.Log("Social: achievements UI (not signed in)"); }
    }
}
