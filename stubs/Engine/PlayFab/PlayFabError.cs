// Stand-in for PlayFab.PlayFabError and PlayFabErrorCode (PlayFab client SDK): the error a call
// answers with through its error callback.
using System;

namespace PlayFab {
    public enum PlayFabErrorCode {
        ServiceUnavailable,
        InvalidFacebookToken,
        LinkedAccountAlreadyClaimed,
        NotAuthenticated,
        AccountNotFound,
        AccountNotLinked,
        ItemNotFound,
        InvalidParams
    }

    public class PlayFabError {
        public string ApiEndpoint;
        public PlayFabErrorCode Error;
        public string ErrorMessage;

        public string GenerateErrorReport() {
            return ApiEndpoint + ": " + Error + " " + ErrorMessage;
        }
    }

    // Carries an error out of a call's work to its error callback.
    internal class PlayFabException : Exception {
        public readonly PlayFabErrorCode Code;
        public PlayFabException(PlayFabErrorCode code, string message) : base(message) { Code = code; }
    }
}
