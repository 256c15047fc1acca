namespace Racing
{
/// <summary>
/// A packet that travels between the peers; 귤 is its packet id (1 to 5).
/// </summary>
public interface 귿
{
	byte 귤 { get; }
}

// 룸 준비 진행상황, 0 ~ 1
public delegate void 귀(float percent);
// 메시지 수신
public delegate void 귱(bool reliable, string senderId, 귿 data);

public delegate void RoomEventHandler();
public delegate void ConnectionHandler(bool success);
public delegate void MessageHandler(string[] who);
public delegate void PlayerLeftHandler(NetPlayer player);
}
