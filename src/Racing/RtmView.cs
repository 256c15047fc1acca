using UnityEngine;

namespace Racing
{
/// <summary>
/// The network view of one bike: its id is its lane, its owner the player it stands for.
/// </summary>
public class RtmView : MonoBehaviour
{
	private byte id;
	private NetPlayer owner;

	public void SetLane(byte lane)
	{
		this.id = lane;
	}

	public void Bind(NetPlayer player)
	{
		this.owner = player;
	}

	public byte ViewId()
	{
		return this.id;
	}

	public NetPlayer Owner()
	{
		return this.owner;
	}

	// 이 뷰로 온 메시지
	public void Receive(bool reliable, string senderId, IPacket data)
	{
		RtmPlayerSync _sync = this.GetComponent<RtmPlayerSync>();
		if(null != _sync && data is PositionPacket)
			_sync.Receive((PositionPacket)data);
	}
}
}
