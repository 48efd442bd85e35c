// Stand-in for the Google Play Games SDK's client configuration: only keeps what the builder was told.
namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        private readonly bool m_enableSavedGames;

        private PlayGamesClientConfiguration(bool enableSavedGames)
        {
            m_enableSavedGames = enableSavedGames;
        }

        public class Builder
        {
            private bool m_enableSavedGames;

            public Builder EnableSavedGames()
            {
                m_enableSavedGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration(m_enableSavedGames);
            }
        }
    }
}
