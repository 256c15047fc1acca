namespace Racing
{
/// <summary>
/// Holds the one NetworkPlatform and what the other side of an online race has told this one.
/// Everything goes to target 255, the platform's own, and comes back through MessageReceived.
/// </summary>
public static class Multiplayer
{
	// 초대 참가 상태
	public enum JoinState
	{
		None = 0,
		FromInvitation = 1,
	}

	const byte TARGET = 255;

	static NetworkPlatform platform;

	static BlackMarblePacket? receivedTraffic;
	static bool opponentReady;
	static string opponentCarId;
	static float opponentTime;
	static int opponentScore;
	static bool rematchAsked;
	static bool opponentRematchAsked;

	static uint variant;
	static JoinState joinState;

	public static NetworkPlatform Room()
	{
		if(null == Multiplayer.platform)
		{
			Multiplayer.platform = new GooglePlayGamesApi();
			Multiplayer.platform.Initialize();
			Multiplayer.platform.MessageReceived += Multiplayer.OnMessageReceived;
		}
		return Multiplayer.platform;
	}

	public static NetPlayer LocalPlayer()
	{
		return Multiplayer.Room().LocalPlayer;
	}

	/// <summary>
	/// The roster entry that is not the local player; null once the opponent has left.
	/// </summary>
	public static NetPlayer RemotePlayer()
	{
		foreach(NetPlayer _player in Multiplayer.Room().Players)
		{
			if(false == _player.IsLocal)
				return _player;
		}
		return null;
	}

	public static bool IsHost()
	{
		NetworkPlatform _room = Multiplayer.Room();
		return null != _room.HostPlayer && _room.HostPlayer == _room.LocalPlayer;
	}

	public static void SendTraffic(BlackMarblePacket traffic)
	{
		Multiplayer.Room().SendToAll(true, traffic, TARGET);
	}

	public static BlackMarblePacket? ReceivedTraffic()
	{
		return Multiplayer.receivedTraffic;
	}

	/// <summary>
	/// Tells the other side that this side is ready, and which bike it rides.
	/// </summary>
	public static void MarkTrafficReady()
	{
		LobbyJoinPacket _packet = new LobbyJoinPacket();
		_packet.Text = GameSettings.SelectedVehicle;
		Multiplayer.Room().SendToAll(true, _packet, TARGET);
	}

	public static bool IsOpponentReady()
	{
		return Multiplayer.opponentReady;
	}

	public static string OpponentCarId()
	{
		return Multiplayer.opponentCarId;
	}

	// Value0: race time (0 for a side that did not finish), State: score
	public static void SendFinish()
	{
		Multiplayer.SendResult(GameManager.Instance.ElapsedTime, GameManager.Instance.Score);
	}

	public static void SendScore(int score)
	{
		Multiplayer.SendResult(0f, score);
	}

	static void SendResult(float time, int score)
	{
		PositionPacket _packet = new PositionPacket();
		_packet.Value0 = time;
		_packet.State = score;
		Multiplayer.Room().SendToAll(true, _packet, TARGET);
	}

	public static float OpponentTime()
	{
		return Multiplayer.opponentTime;
	}

	public static int OpponentScore()
	{
		return Multiplayer.opponentScore;
	}

	// 재경기 요청
	public static void RequestRematch()
	{
		Multiplayer.rematchAsked = true;
		RoomJoinPacket _packet = new RoomJoinPacket();
		_packet.Room = (int)RoomJoinPacket.RoomKind.Room1;
		Multiplayer.Room().SendToAll(true, _packet, TARGET);
	}

	public static bool RematchRequested()
	{
		return Multiplayer.rematchAsked;
	}

	public static bool OpponentRequestedRematch()
	{
		return Multiplayer.opponentRematchAsked;
	}

	/// <summary>
	/// A race has begun: what came for the last one is dropped, so a rematch starts clean.
	/// </summary>
	public static void OnRaceStarted()
	{
		Multiplayer.receivedTraffic = null;
		Multiplayer.opponentReady = false;
		Multiplayer.opponentTime = 0f;
		Multiplayer.opponentScore = 0;
	}

	/// <summary>
	/// A new race's scene has started: a rematch asked for the last race is spent.
	/// </summary>
	public static void OnRaceLoaded()
	{
		Multiplayer.rematchAsked = false;
		Multiplayer.opponentRematchAsked = false;
	}

	public static void SetVariant(uint variant)
	{
		Multiplayer.variant = variant;
	}

	public static uint Variant()
	{
		return Multiplayer.variant;
	}

	public static void SetJoinState(JoinState state)
	{
		Multiplayer.joinState = state;
	}

	static void OnMessageReceived(bool reliable, string senderId, IPacket data)
	{
		if(data is BlackMarblePacket)
		{
			Multiplayer.receivedTraffic = (BlackMarblePacket)data;
		}
		else if(data is LobbyJoinPacket)
		{
			Multiplayer.opponentReady = true;
			Multiplayer.opponentCarId = ((LobbyJoinPacket)data).Text;
		}
		else if(data is PositionPacket)
		{
			PositionPacket _result = (PositionPacket)data;
			if(_result.Value0 > 0f)
				Multiplayer.opponentTime = _result.Value0;
			Multiplayer.opponentScore = _result.State;
		}
		else if(data is RoomJoinPacket)
		{
			Multiplayer.opponentRematchAsked = true;
		}
	}
}
}
