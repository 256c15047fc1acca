// Stand-in for the Google Play Games plugin's client configuration, for running the game without Android: keeps the builder's settings.
using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames.BasicApi
{
    public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);

    public enum DataSource
    {
        ReadCacheOrNetwork,
        ReadNetworkOnly
    }

    public class PlayGamesClientConfiguration
    {
        private PlayGamesClientConfiguration(bool savedGamesEnabled, InvitationReceivedDelegate invitationDelegate)
        {
            SavedGamesEnabled = savedGamesEnabled;
            InvitationDelegate = invitationDelegate;
        }

        public bool SavedGamesEnabled { get; private set; }

        public InvitationReceivedDelegate InvitationDelegate { get; private set; }

        public class Builder
        {
            private bool savedGamesEnabled;
            private InvitationReceivedDelegate invitationDelegate;

            public Builder()
            {
            }

            public Builder EnableSavedGames()
            {
                savedGamesEnabled = true;
                return this;
            }

            public Builder WithInvitationDelegate(InvitationReceivedDelegate invitationDelegate)
            {
                this.invitationDelegate = invitationDelegate;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration(savedGamesEnabled, invitationDelegate);
            }
        }
    }
}
