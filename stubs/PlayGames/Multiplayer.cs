// Stand-in for the Google Play Games plugin's real-time multiplayer types, for running the game without Android.
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Invitation
    {
        public Invitation(string invitationId, int variant)
        {
            InvitationId = invitationId;
            Variant = variant;
        }

        public string InvitationId { get; private set; }

        public int Variant { get; private set; }
    }

    public class Participant
    {
        public Participant(string participantId, string displayName)
        {
            ParticipantId = participantId;
            DisplayName = displayName;
        }

        public string ParticipantId { get; private set; }

        public string DisplayName { get; private set; }
    }

    /// <summary>
    /// The plugin's listener also has OnRoomSetupProgress and OnPeersConnected. This stub leaves
    /// them out, so setup progress and peer joins are never reported.
    /// </summary>
    public interface RealTimeMultiplayerListener
    {
        void OnRoomConnected(bool success);
        void OnLeftRoom();
        void OnParticipantLeft(Participant participant);
        void OnPeersDisconnected(string[] participantIds);
        void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data);
    }

    public interface IRealTimeMultiplayerClient
    {
        void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener);
        void CreateWithInvitationScreen(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener);
        void AcceptInvitation(string invitationId, RealTimeMultiplayerListener listener);
        void AcceptFromInbox(RealTimeMultiplayerListener listener);
        void LeaveRoom();
        void SendMessageToAll(bool reliable, byte[] data);
        void SendMessage(bool reliable, string participantId, byte[] data);
        List<Participant> GetConnectedParticipants();
        Participant GetSelf();
    }
}
