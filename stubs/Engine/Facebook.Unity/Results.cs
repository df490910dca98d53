// Stand-in for the Facebook SDK for Unity's result types (IResult and the results its calls
// answer with): one plain result serves them all.
using System.Collections.Generic;

namespace Facebook.Unity {
    public interface IResult {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult { }

    public interface IAccessTokenRefreshResult : IResult {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult { }

    public interface IAppRequestResult : IResult { }

    internal class FacebookResult : ILoginResult, IAccessTokenRefreshResult, IGraphResult, IAppRequestResult {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public AccessToken AccessToken { get; set; }
    }
}
