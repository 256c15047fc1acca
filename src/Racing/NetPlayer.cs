/*
 * Holds one room participant: an id fixed at construction, a display name, whether it belongs to
 * this device (false until set), and an attached NetEntity.
 */
namespace Racing
{
public class NetPlayer
{
	private string id;
	private string displayName;
	private bool isLocal;
	private NetEntity entity;

	public NetPlayer(string id)
	{
		this.IsLocal = false;

		this.Id = id;
	}

	public string Id {
		get {
			return this.id;
		}
		private set {
			this.id = value;
		}
	}

	public string DisplayName {
		get {
			return this.displayName;
		}
		set {
			this.displayName = value;
		}
	}

	public bool IsLocal {
		get {
			return this.isLocal;
		}
		set {
			this.isLocal = value;
		}
	}

	public NetEntity Entity {
		get {
			return this.entity;
		}
		set {
			this.entity = value;
		}
	}
}
}
