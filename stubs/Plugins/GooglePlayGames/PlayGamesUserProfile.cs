// Stand-in for Google Play Games plugin for Unity (GooglePlayGames.PlayGamesUserProfile and PlayGamesLocalUser):
// a player's profile; the local user stays unauthenticated with no id.
namespace GooglePlayGames
{
    public class PlayGamesUserProfile
    {
        internal PlayGamesUserProfile()
        {
        }

        public string id { get; }

        public string userName { get; }

        public string AvatarURL { get; }
    }

    public class PlayGamesLocalUser : PlayGamesUserProfile
    {
        internal PlayGamesLocalUser()
        {
        }
    }
}
