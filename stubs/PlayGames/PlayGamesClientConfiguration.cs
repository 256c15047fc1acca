// Stand-in for the Google Play Games plugin's client configuration, for running the game without Android: keeps the builder's settings.
using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames.BasicApi
{
    public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);

    public enum DataSource
    {
        ReadNetworkOnly = 1
    }

    public class PlayGamesClientConfiguration
    {
        private PlayGamesClientConfiguration(InvitationReceivedDelegate invitationDelegate)
        {
            InvitationDelegate = invitationDelegate;
        }

        public InvitationReceivedDelegate InvitationDelegate { get; private set; }

        public class Builder
        {
            private InvitationReceivedDelegate invitationDelegate;

            public Builder()
            {
            }

            /// <summary>
            /// Does nothing. The stub's saved-game client works whether or not this is called.
            /// </summary>
            public Builder EnableSavedGames()
            {
                return this;
            }

            public Builder WithInvitationDelegate(InvitationReceivedDelegate invitationDelegate)
            {
                this.invitationDelegate = invitationDelegate;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration(invitationDelegate);
            }
        }
    }
}
