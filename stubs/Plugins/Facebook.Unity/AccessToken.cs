// Stand-in for the Facebook SDK for Unity (Facebook.Unity.AccessToken): there is never a signed-in user, so no
// current token.
namespace Facebook.Unity
{
    public sealed class AccessToken
    {
        private AccessToken()
        {
        }

        public static AccessToken CurrentAccessToken { get { return null; } }

        public string TokenString { get; }

        public string UserId { get; }
    }
}
