using UnityEngine;

namespace Racing
{
/// <summary>
/// Keeps the two copies of a bike together: the own bike sends its position and speed to its view
/// id a few times a second, and the other side's copy is moved to what arrives.
/// </summary>
public class RtmPlayerSync : MonoBehaviour
{
	public float sendInterval = 0.1f;

	private float lastSendTime;

	void Update()
	{
		NetEntity _entity = this.GetComponent<NetEntity>();
		if(null == _entity || false == _entity.isMine || Time.time - this.lastSendTime < this.sendInterval)
			return;

		this.lastSendTime = Time.time;
		Vector3 _position = this.transform.position;
		PositionPacket _packet = new PositionPacket();
		_packet.Value0 = _position.x;
		_packet.Value1 = _position.y;
		_packet.Value2 = _position.z;
		_packet.Value3 = this.GetComponent<RoarCar>().currSpeed;
		Multiplayer.Room().SendToAll(false, _packet, this.GetComponent<RtmView>().ViewId());
	}

	public void Receive(PositionPacket packet)
	{
		this.transform.position = new Vector3(packet.Value0, packet.Value1, packet.Value2);
		this.GetComponent<RoarCar>().currSpeed = packet.Value3;
	}
}
}
