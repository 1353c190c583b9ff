// Stand-in for the Facebook SDK for Unity (Facebook.Unity): a failed call's result, its raw JSON holding
// {"error": {"message": ...}} as the Graph API reports errors.
using System.Collections.Generic;
using GameDevWare.Serialization;

namespace Facebook.Unity
{
    internal sealed class ErrorResult : IGraphResult, ILoginResult, IAppInviteResult
    {
        public ErrorResult(string error)
        {
            this.Error = error;
            var body = new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "message", error } } } };
            this.RawResult = Json.SerializeToString(body, SerializationOptions.SuppressTypeInformation);
            this.ResultDictionary = Json.Deserialize<Dictionary<string, object>>(this.RawResult);
        }

        public string Error { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public string RawResult { get; private set; }
        public AccessToken AccessToken { get { return null; } }
    }
}
