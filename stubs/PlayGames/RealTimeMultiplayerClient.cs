// Stand-in for the Google Play Games plugin's real-time client, for running the game without Android: records requests and sends, and lets a driver play the room's side.
using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class SentMessage
    {
        public SentMessage(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }
    }

    public class RealTimeMultiplayerClient : IRealTimeMultiplayerClient
    {
        private readonly InvitationReceivedDelegate invitationDelegate;
        private readonly List<Participant> participants = new List<Participant>();
        private Participant self;

        public RealTimeMultiplayerClient(PlayGamesClientConfiguration configuration)
        {
            if (configuration != null)
            {
                invitationDelegate = configuration.InvitationDelegate;
            }
            Sent = new List<SentMessage>();
        }

        public RealTimeMultiplayerListener Listener { get; private set; }

        public string LastAcceptedInvitationId { get; private set; }

        public bool InboxOpened { get; set; }

        public List<SentMessage> Sent { get; private set; }

        /// <summary>
        /// Only stores the listener; no matchmaking happens. A room forms only when a driver calls
        /// SetRoom and then ConnectRoom.
        /// </summary>
        public void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener)
        {
            Listener = listener;
        }

        public void CreateWithInvitationScreen(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener)
        {
            Listener = listener;
        }

        public void AcceptInvitation(string invitationId, RealTimeMultiplayerListener listener)
        {
            Listener = listener;
            LastAcceptedInvitationId = invitationId;
        }

        public void AcceptFromInbox(RealTimeMultiplayerListener listener)
        {
            Listener = listener;
            InboxOpened = true;
        }

        /// <summary>
        /// The listener is cleared first, and OnLeftRoom then runs at once, before this returns.
        /// </summary>
        public void LeaveRoom()
        {
            RealTimeMultiplayerListener listener = Listener;
            Listener = null;
            participants.Clear();
            self = null;
            if (listener != null)
            {
                listener.OnLeftRoom();
            }
        }

        /// <summary>
        /// Nothing is sent. A copy of the data is recorded in Sent, and reliable and participantId
        /// are ignored, as they are in SendMessage.
        /// </summary>
        public void SendMessageToAll(bool reliable, byte[] data)
        {
            Sent.Add(new SentMessage(Copy(data)));
        }

        public void SendMessage(bool reliable, string participantId, byte[] data)
        {
            Sent.Add(new SentMessage(Copy(data)));
        }

        public List<Participant> GetConnectedParticipants()
        {
            List<Participant> result = new List<Participant>(participants);
            result.Sort((a, b) => string.CompareOrdinal(a.ParticipantId, b.ParticipantId));
            return result;
        }

        public Participant GetSelf()
        {
            return self;
        }

        public void SetRoom(Participant self, params Participant[] others)
        {
            participants.Clear();
            this.self = self;
            if (self != null)
            {
                participants.Add(self);
            }
            if (others != null)
            {
                participants.AddRange(others);
            }
        }

        public void ConnectRoom(bool success)
        {
            if (Listener != null)
            {
                Listener.OnRoomConnected(success);
            }
        }

        public void Deliver(bool reliable, string senderId, byte[] data)
        {
            if (Listener != null)
            {
                Listener.OnRealTimeMessageReceived(reliable, senderId, data);
            }
        }

        public void PeerLeft(string id)
        {
            Participant left = participants.Find(p => p.ParticipantId == id);
            if (left == null)
            {
                left = new Participant(id, "");
            }
            participants.Remove(left);
            if (Listener != null)
            {
                Listener.OnParticipantLeft(left);
            }
        }

        public void PeersDisconnected(params string[] ids)
        {
            participants.RemoveAll(p => Array.IndexOf(ids, p.ParticipantId) >= 0);
            if (Listener != null)
            {
                Listener.OnPeersDisconnected(ids);
            }
        }

        public void DeliverInvitation(Invitation invitation, bool autoAccept)
        {
            if (invitationDelegate != null)
            {
                invitationDelegate(invitation, autoAccept);
            }
        }

        private static byte[] Copy(byte[] data)
        {
            return data == null ? null : (byte[])data.Clone();
        }
    }
}
