namespace Racing
{
/// <summary>
/// A packet that travels between the peers; PacketId is its packet id (1 to 5).
/// </summary>
public interface IPacket
{
	byte PacketId { get; }
}

// 룸 준비 진행상황, 0 ~ 1
public delegate void RoomSetupProgressHandler(float percent);
// 메시지 수신
public delegate void MessageReceivedHandler(bool reliable, string senderId, IPacket data);

public delegate void RoomEventHandler();
public delegate void ConnectionHandler(bool success);
public delegate void MessageHandler(string[] who);
public delegate void PlayerLeftHandler(NetPlayer player);
}
