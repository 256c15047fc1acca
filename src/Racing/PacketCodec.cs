using System;
using System.Runtime.InteropServices;

namespace Racing
{
/// <summary>
/// Packet codec: [packet id][target][the struct as marshalled, with its MarshalAs sizes].
/// </summary>
public static class PacketCodec
{
	public static byte[] Encode(IPacket data, byte who)
	{
		int _size = Marshal.SizeOf(data.GetType());
		byte[] _buffer = new byte[_size + 2];
		_buffer[0] = data.PacketId;
		_buffer[1] = who;

		IntPtr _ptr = Marshal.AllocHGlobal(_size);
		try
		{
			// Zeroed first, so padding and the rest of a short string go out as zeros.
			Marshal.Copy(new byte[_size], 0, _ptr, _size);
			Marshal.StructureToPtr(data, _ptr, false);
			Marshal.Copy(_ptr, _buffer, 2, _size);
		}
		finally
		{
			Marshal.FreeHGlobal(_ptr);
		}
		return _buffer;
	}

	/// <summary>
	/// Null for an unknown packet id or a buffer too short for its packet; who is set only for a
	/// packet that decodes.
	/// </summary>
	public static IPacket Decode(byte[] data, ref byte who)
	{
		if(null == data || data.Length < 2)
			return null;

		Type _type = PacketCodec.PacketType(data[0]);
		if(null == _type)
			return null;

		int _size = Marshal.SizeOf(_type);
		if(data.Length < _size + 2)
			return null;

		IntPtr _ptr = Marshal.AllocHGlobal(_size);
		try
		{
			Marshal.Copy(data, 2, _ptr, _size);
			who = data[1];
			return (IPacket)Marshal.PtrToStructure(_ptr, _type);
		}
		finally
		{
			Marshal.FreeHGlobal(_ptr);
		}
	}

	static Type PacketType(byte id)
	{
		switch(id)
		{
			case LobbyJoinPacket.Id:
				return typeof(LobbyJoinPacket);
			case RoomJoinPacket.Id:
				return typeof(RoomJoinPacket);
			case PositionPacket.Id:
				return typeof(PositionPacket);
			case ChatPacket.Id:
				return typeof(ChatPacket);
			case BlackMarblePacket.Id:
				return typeof(BlackMarblePacket);
		}
		return null;
	}
}
}
