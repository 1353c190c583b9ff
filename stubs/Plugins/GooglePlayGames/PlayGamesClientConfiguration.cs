// Stand-in for Google Play Games plugin for Unity (GooglePlayGames.BasicApi.PlayGamesClientConfiguration).
namespace GooglePlayGames.BasicApi
{
    public sealed class PlayGamesClientConfiguration
    {
        private PlayGamesClientConfiguration()
        {
        }

        public sealed class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}
