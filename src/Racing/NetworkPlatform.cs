/*
 * An abstract bridge between the game and a network platform. Subclasses implement sign-in, rooms,
 * messaging, saves and achievements, and report back through the protected Raise methods, which
 * fire the public events. The base keeps the room state those callbacks change: players by id and
 * in join order, views by entity and by byte id, and the local and host players. Initialize must
 * run first, because it creates the collections that every other method uses, and it then calls
 * the OnInitialize hook.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Racing
{
/// <summary>
/// 네트워크와 게임 사이의 통로
/// </summary>
public abstract class NetworkPlatform
{
	/// <summary>
	/// playersById and players always hold the same players; AddPlayer and RemovePlayer keep the
	/// two in step, and the list keeps join order for Players.
	/// </summary>
	private Dictionary<string, NetPlayer> playersById;			// 플레이어
	/// <summary>
	/// Filled only by RegisterView(NetEntity, RtmView); viewsById is filled only by the other
	/// overload, so a view can be in one map and not the other.
	/// </summary>
	private Dictionary<NetEntity, RtmView> viewsByEntity;		// entity => view
	private List<NetPlayer> players;
	private Dictionary<byte, RtmView> viewsById;				// id => view

	// 이벤트
	private RoomSetupProgressHandler roomSetupProgress;
	/// <summary>
	/// Each delegate field stays null until a handler is added, which is why each Raise method
	/// checks for null.
	/// </summary>
	private ConnectionHandler roomConnected;
	private RoomEventHandler leftRoom;
	private MessageHandler peersConnected;
	private MessageHandler peersDisconnected;
	private PlayerLeftHandler playerLeft;
	private MessageReceivedHandler messageReceived;
	private RoomEventHandler gameLoaded;
	private RoomEventHandler gameSaved;
	private RoomEventHandler savedGameFailed;

	// 내 플레이어와 호스트
	private NetPlayer localPlayer;
	private NetPlayer hostPlayer;

#region 인터페이스
	// 구글 플레이, 게임 센터, 유니티 등등 로그인
	public abstract void SignIn();
	public abstract void SignInSilently();
	public abstract void SignOut();
	public abstract void Refresh();
	public abstract string UserName { get; }
	public abstract bool IsSignedIn();

	// 네트워크 관련
	public abstract void LeaveRoom();
	public abstract void CreateQuickGame(uint variant);
	public abstract void CreateWithInvitationScreen(uint variant);
	public abstract void SendToAll(bool reliable, IPacket data, byte who);
	public abstract void SendTo(bool reliable, string who, IPacket data, byte target);

	// 플랫폼 저장공간 연동
	public abstract void SaveGame();

	// 업적
	public abstract void IncrementAchievement(string achievementId, int steps);
	public abstract void ReportProgress(string achievementId, float progress);
	public abstract void UnlockAchievement(string achievementId, System.Action<bool> callback);

	// 점수
	public abstract void ReportScore(string leaderboardId, long score);

	// ui, 불러오기
	public abstract void ShowLeaderboard();
	public abstract void ShowAchievements();
	public abstract void LoadGame();
#endregion
#region 이벤트
	// 룸 준비 진행상황
	public event RoomSetupProgressHandler RoomSetupProgress {
		// Synchronized locks the instance during add and remove, so subscriptions made at the same
		// moment from different threads are not lost.
		[MethodImpl(MethodImplOptions.Synchronized)]
		add {
			this.roomSetupProgress += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove {
			this.roomSetupProgress -= value;
		}
	}

	// 룸 연결 결과
	public event ConnectionHandler RoomConnected {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add {
			this.roomConnected += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove {
			this.roomConnected -= value;
		}
	}

	// 룸에서 나감
	public event RoomEventHandler LeftRoom {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add {
			this.leftRoom += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove {
			this.leftRoom -= value;
		}
	}

	// 룸에 참가
	public event MessageHandler PeersConnected {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add {
			this.peersConnected += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove {
			this.peersConnected -= value;
		}
	}

	// 룸에 참가자 이탈
	public event MessageHandler PeersDisconnected {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add {
			this.peersDisconnected += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove {
			this.peersDisconnected -= value;
		}
	}

	// 룸을 떠난 참가자
	public event PlayerLeftHandler PlayerLeft {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add {
			this.playerLeft += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove {
			this.playerLeft -= value;
		}
	}

	// 메시지 수신
	public event MessageReceivedHandler MessageReceived {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add {
			this.messageReceived += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove {
			this.messageReceived -= value;
		}
	}

	// 저장된 게임 불러오기 완료
	public event RoomEventHandler GameLoaded {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add {
			this.gameLoaded += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove {
			this.gameLoaded -= value;
		}
	}

	// 게임 저장 완료
	public event RoomEventHandler GameSaved {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add {
			this.gameSaved += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove {
			this.gameSaved -= value;
		}
	}

	// 저장공간 작업 실패
	public event RoomEventHandler SavedGameFailed {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add {
			this.savedGameFailed += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove {
			this.savedGameFailed -= value;
		}
	}
#endregion
#region 함수
	/// <summary>
	/// The collections are created before OnInitialize so that callbacks started by platform
	/// activation already find them.
	/// </summary>
	public void Initialize()
	{
		this.playersById = new Dictionary<string, NetPlayer>();
		this.players = new List<NetPlayer>();
		this.viewsByEntity = new Dictionary<NetEntity, RtmView>();
		this.viewsById = new Dictionary<byte, RtmView>();

		this.OnInitialize();
	}

	protected virtual void OnInitialize()
	{
	}

	/// <summary>
	/// 0 ~ 1
	/// </summary>
	/// <param name="percent">퍼센트. </param>
	protected void RaiseRoomSetupProgress(float percent)
	{
		if(null != this.roomSetupProgress)
			this.roomSetupProgress(percent);
	}

	protected void RaiseRoomConnected(bool success)
	{
		if(null != this.roomConnected)
			this.roomConnected(success);
	}

	protected void RaiseLeftRoom()
	{
		if(null != this.leftRoom)
			this.leftRoom();
	}

	protected void RaisePeersConnected(string[] who)
	{
		if(null != this.peersConnected)
			this.peersConnected(who);
	}

	protected void RaisePeersDisconnected(string[] who)
	{
		if(null != this.peersDisconnected)
			this.peersDisconnected(who);
	}

	protected void RaisePlayerLeft(NetPlayer player)
	{
		if(null != this.playerLeft)
			this.playerLeft(player);
	}

	protected void RaiseMessageReceived(bool reliable, string senderId, IPacket data)
	{
		if(null != this.messageReceived)
			this.messageReceived(reliable, senderId, data);
	}

	protected void RaiseGameLoaded()
	{
		if(null != this.gameLoaded)
			this.gameLoaded();
	}

	protected void RaiseGameSaved()
	{
		if(null != this.gameSaved)
			this.gameSaved();
	}

	protected void RaiseSavedGameFailed()
	{
		if(null != this.savedGameFailed)
			this.savedGameFailed();
	}

	/// <summary>
	/// HostPlayer is not reset here; ElectHost sets it again after the roster is rebuilt.
	/// </summary>
	protected void ClearRoom()
	{
		this.playersById.Clear();
		this.players.Clear();
		this.viewsByEntity.Clear();
		this.viewsById.Clear();

		this.LocalPlayer = null;
	}

	protected void AddPlayer(NetPlayer player)
	{
		// Dictionary.Add throws on a duplicate id, so callers clear the room before rebuilding it.
		this.playersById.Add(player.Id, player);
		this.players.Add(player);
	}

	protected void RemovePlayer(string id)
	{
		NetPlayer player = this.GetPlayer(id);
		if(null != player)
		{
			this.players.Remove(player);
			this.playersById.Remove(id);

			// Only the first view owned by the player is removed from both maps; the break also
			// leaves the loop before enumerating the map it has just changed, which would throw.
			foreach(KeyValuePair<NetEntity, RtmView> _kp in this.viewsByEntity)
			{
				if(_kp.Value.Owner() == player)
				{
					this.viewsById.Remove(_kp.Value.ViewId());
					this.viewsByEntity.Remove(_kp.Key);
					break;
				}
			}
		}
	}

	public List<string> GetSortedPlayerIds()
	{
		List<string> _players = new List<string>();
		foreach(NetPlayer player in this.Players)
		{
			_players.Add(player.Id);
		}
		// Ordinal sort, the same on every device whatever its locale; every peer sorts the same ids,
		// so all sides agree on the host without exchanging messages.
		_players.Sort(string.CompareOrdinal);
		return _players;
	}

	protected void ElectHost()
	{
		// Cleared first so an empty roster leaves no stale host.
		this.HostPlayer = null;

		List<string> _players = this.GetSortedPlayerIds();
		if(_players.Count > 0)
		{
			// The lowest ordinal id wins. For ids "p2", "P1" and "p10", the sort gives "P1",
			// "p10", "p2", because 'P' precedes 'p' and '1' precedes '2', so "P1" becomes host.
			string _name = _players[0];
			this.HostPlayer = this.playersById[_name];
		}
	}

	protected void DispatchToViews(byte viewId, bool reliable, string senderId, IPacket data)
	{
		// View id 0 broadcasts to every view registered by id; views registered only by entity are
		// not reached.
		if(0 == viewId)
		{
			foreach(KeyValuePair<byte, RtmView> _kp in this.viewsById)
			{
				_kp.Value.Receive(reliable, senderId, data);
			}
		}
		else
		{
			// Messages for an unregistered id are dropped.
			RtmView view = this.GetView(viewId);
			if(null != view)
				view.Receive(reliable, senderId, data);
		}
	}

	public void RegisterView(NetEntity entity, RtmView view)
	{
		// Registering again for the same entity replaces the earlier view.
		if(this.viewsByEntity.ContainsKey(entity))
		{
			this.viewsByEntity[entity] = view;
		}
		else
		{
			this.viewsByEntity.Add(entity, view);
		}
	}

	public void RegisterView(RtmView view)
	{
		// Keyed by the view's own ViewId at registration time; a second view with the same id
		// replaces the first.
		if(this.viewsById.ContainsKey(view.ViewId()))
		{
			this.viewsById[view.ViewId()] = view;
		}
		else
		{
			this.viewsById.Add(view.ViewId(), view);
		}
	}

	public RtmView GetView(NetEntity entity)
	{
		if(this.viewsByEntity.ContainsKey(entity))
			return this.viewsByEntity[entity];

		return null;
	}

	public RtmView GetView(byte viewId)
	{
		if(this.viewsById.ContainsKey(viewId))
			return this.viewsById[viewId];

		return null;
	}

	/// <summary>
	/// Same lookup as GetPlayer; an unknown id gives null, while a null id throws from ContainsKey.
	/// </summary>
	public NetPlayer FindPlayer(string id)
	{
		if(this.playersById.ContainsKey(id))
			return this.playersById[id];

		return null;
	}

	public NetPlayer LocalPlayer {
		get {
			return this.localPlayer;
		}
		// Only subclasses assign it; ClearRoom resets it to null.
		protected set {
			this.localPlayer = value;
		}
	}

	public NetPlayer HostPlayer {
		get {
			return this.hostPlayer;
		}
		protected set {
			this.hostPlayer = value;
		}
	}

	public ReadOnlyCollection<NetPlayer> Players {
		get {
			// A read-only wrapper over the live list: callers cannot change it, but they see later
			// joins and leaves.
			return this.players.AsReadOnly();
		}
	}

	public NetPlayer GetPlayer(string id)
	{
		if(this.playersById.ContainsKey(id))
			return this.playersById[id];

		return null;
	}
#endregion
}
}
