using System.Runtime.InteropServices;

namespace Racing
{
// 플레이어 정보교환

// 로비 합류
public struct LobbyJoinPacket : IPacket
{
	/// <summary>
	/// Packet type ids 1 to 5 must stay unique across all packet structs.
	/// </summary>
	public const byte Id = 1;

	public byte Data0;
	public byte Data1;
	public byte Data2;
	public byte Data3;

	/// <summary>
	/// Marshalled as a fixed 12-character field; longer text is cut off.
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst=12)]
	public string Text;

	public byte PacketId
	{
		get
		{
			return LobbyJoinPacket.Id;
		}
	}
}

// 룸 참가
public struct RoomJoinPacket : IPacket
{
	public const byte Id = 2;

	public int Room;
	public int Extra;

	public byte PacketId
	{
		get
		{
			return RoomJoinPacket.Id;
		}
	}

	public enum RoomKind
	{
		Room1 = 1,			// room 1
		Room2 = 2,			// room 2
		Room3 = 3,			// room 3
		MultipleUsers = 4,	// multiple user
	}
}

// 위치
public struct PositionPacket : IPacket
{
	public const byte Id = 3;

	public float Value0;
	public float Value1;
	public float Value2;
	public float Value3;
	public float Value4;
	public float Value5;
	public float Value6;
	public float Value7;

	public int State;

	public byte PacketId
	{
		get
		{
			return PositionPacket.Id;
		}
	}
}

// 채팅
public struct ChatPacket : IPacket
{
	public const byte Id = 4;

	/// <summary>
	/// Marshalled as a fixed 16-character field; longer messages are cut off.
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst=16)]
	public string Message;

	public byte PacketId
	{
		get
		{
			return ChatPacket.Id;
		}
	}
}

// 교통 차량 하나: 모델, 차선, z
public struct TrafficCarData
{
	public byte model;
	public byte lane;
	public float z;
}

// 까망구슬
public struct BlackMarblePacket : IPacket
{
	public const byte Id = 5;
	public const byte Count = 40;

	/// <summary>
	/// The marshalled length is Count; use Create so the array is never null or of the wrong size.
	/// </summary>
	[MarshalAs(UnmanagedType.ByValArray, SizeConst=Count)]
	public TrafficCarData[] Marbles;

	public static BlackMarblePacket Create()
	{
		BlackMarblePacket result;
		result.Marbles = new TrafficCarData[Count];
		return result;
	}

	public byte PacketId
	{
		get
		{
			return BlackMarblePacket.Id;
		}
	}
}
}
