using UnityEngine;

namespace Racing
{
/// <summary>
/// A bike in an online race; isMine is true on this side's own bike.
/// </summary>
public class NetEntity : MonoBehaviour
{
	public bool isMine;
}
}
