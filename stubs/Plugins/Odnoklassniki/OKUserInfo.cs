// Stand-in for the Odnoklassniki SDK for Unity (OKUserInfo): a user's profile and the fields one may ask for.
namespace Odnoklassniki.HTTP
{
    public sealed class OKUserInfo
    {
        private OKUserInfo()
        {
        }

        public enum Field
        {
            uid,
            name,
            url_profile,
            pic128x128
        }

        public string uid { get; }

        public string name { get; }

        public string pic128x128 { get; }
    }
}
