// Stand-in for Facebook.Unity.AccessToken (Facebook SDK for Unity): the signed-in user's token,
// which stays null because nobody signs in.
namespace Facebook.Unity {
    public class AccessToken {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; }

        public string UserId { get; }
    }
}
