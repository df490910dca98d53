// Stand-in for PlayFab.PlayFabSettings (PlayFab client SDK): the title id the client logs in to.
namespace PlayFab {
    public static class PlayFabSettings {
        public static string TitleId;
    }
}
