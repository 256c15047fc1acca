/*
 * Connects the game to Google Play Games services: sign-in, real-time rooms, cloud saves,
 * achievements and leaderboards. OnInitialize configures and activates the platform and registers
 * OnInvitationReceived for invitations. Room callbacks from the plugin rebuild the base class
 * roster and raise its events. Received messages are decoded and either raised as events or handed
 * to views. Saving and loading each run as a chain of asynchronous callbacks: open the slot, then
 * write or read it, then raise GameSaved, GameLoaded or SavedGameFailed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Racing
{
public class GooglePlayGamesApi : NetworkPlatform, GooglePlayGames.BasicApi.Multiplayer.RealTimeMultiplayerListener
{
	/// <summary>
	/// Name of the single cloud save slot; SaveGame and LoadGame both open it, so a load reads back
	/// what the last save wrote.
	/// </summary>
	const string KEY = "ridingintraffic1";
	/// <summary>
	/// Holds an invitation that was not auto-accepted, while the inbox UI is shown.
	/// </summary>
	GooglePlayGames.BasicApi.Multiplayer.Invitation _invitation;

	// Functions

	protected override void OnInitialize()
	{
		// Saved games must be enabled here for the SavedGame client used by SaveGame and LoadGame
		// to work.
		GooglePlayGames.BasicApi.PlayGamesClientConfiguration _configuration = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration
			.Builder()
			.EnableSavedGames()
			.WithInvitationDelegate(this.OnInvitationReceived)
			.Build();
		// InitializeInstance must come before Activate. Activate makes this platform
		// Social.Active, which later casts to PlayGamesPlatform depend on.
		GooglePlayGames.PlayGamesPlatform.InitializeInstance(_configuration);
		GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = false;
		GooglePlayGames.PlayGamesPlatform.Activate();
	}

	void OnInvitationReceived(GooglePlayGames.BasicApi.Multiplayer.Invitation invitation, bool shouldAutoAccept)
	{
		// The variant is stored before the road check, so even an invitation that is then ignored
		// leaves Multiplayer's variant changed.
		Multiplayer.SetVariant((uint)invitation.Variant);

		if( false == GameManager.IsRoadCode(Multiplayer.Variant()) )
			return;

		string _scene = GameManager.GetRoadName(Multiplayer.Variant());
		// string.Compare returns 0 only when the road name equals "road1", so case 0 is the only
		// branch that acts; any other road drops the invitation.
		switch( string.Compare("road1", _scene) )
		{
			// 도로
			case 0:
			{
				Multiplayer.SetJoinState(Multiplayer.JoinState.FromInvitation);

				if(shouldAutoAccept)
				{
					// Joins the room with this object as listener, then switches to the garage
					// scene unless it is already loaded (the name check ignores case).
					GooglePlayGames.PlayGamesPlatform.Instance.RealTime.AcceptInvitation(invitation.InvitationId, this);
					if(false == Application.loadedLevelName.Equals("garage", StringComparison.OrdinalIgnoreCase))
						Application.LoadLevel("garage");
				}
				else
				{
					_invitation = invitation;
					// Opens the invitation inbox UI; the room callbacks below fire if the player
					// accepts there.
					GooglePlayGames.PlayGamesPlatform.Instance.RealTime.AcceptFromInbox(this);
				}

				break;
			}
		}
	}

	/// <summary>
	/// No-op completion callbacks: the sign-in, achievement and score results are discarded.
	/// </summary>
	static void OnSignedIn(bool success) { }
	static void OnSilentSignedIn(bool success) { }

	// achievement
	static void OnAchievementIncremented(bool success) { }
	// progression
	static void OnProgressReported(bool success) { }
	// score
	static void OnScoreReported(bool success) { }

	// 로그인
	public override void SignIn()
	{
		// The false argument asks for interactive sign-in; SignInSilently passes true so no UI is
		// shown.
		GooglePlayGames.PlayGamesPlatform.Instance.Authenticate(GooglePlayGamesApi.OnSignedIn, false);
	}

	// 로컬
	public override void SignInSilently()
	{
		GooglePlayGames.PlayGamesPlatform.Instance.Authenticate(GooglePlayGamesApi.OnSilentSignedIn, true);
	}

	public override void SignOut()
	{
		GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
	}

	public override void Refresh()
	{
	}

	public override bool IsSignedIn()
	{
		return GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated();
	}

	public override void LeaveRoom()
	{
		GooglePlayGames.PlayGamesPlatform.Instance.RealTime.LeaveRoom();
	}

	// 버디와 함께 빠른 게임 시작
	public override void CreateQuickGame(uint variant)
	{
		// One minimum and one maximum opponent make a two-player room; only players asking for the
		// same variant are matched.
		GooglePlayGames.PlayGamesPlatform.Instance.RealTime.CreateQuickGame(1, 1, variant, this);
	}

	// UI를 통해 게임 시작
	public override void CreateWithInvitationScreen(uint variant)
	{
		GooglePlayGames.PlayGamesPlatform.Instance.RealTime.CreateWithInvitationScreen(1, 1, variant, this);
	}

	public override void SendToAll (bool reliable, IPacket data, byte who)
	{
		// The byte is encoded with the packet; on arrival, OnRealTimeMessageReceived routes by it,
		// with 255 meaning the message event, 0 every view, and any other value one view id.
		byte[] _buffer = PacketCodec.Encode(data, who);
		GooglePlayGames.PlayGamesPlatform.Instance.RealTime.SendMessageToAll(reliable, _buffer);
	}

	public override void SendTo (bool reliable, string who, IPacket data, byte target)
	{
		byte[] _buffer = PacketCodec.Encode(data, target);
		GooglePlayGames.PlayGamesPlatform.Instance.RealTime.SendMessage(reliable, who, _buffer);
	}
			
	public override string UserName
	{
		get
		{
			return GooglePlayGames.PlayGamesPlatform.Instance.GetUserDisplayName();
		}
	}
	public void OnRoomSetupProgress(float percent)
	{
		this.RaiseRoomSetupProgress(percent);
	}
	public void OnRoomConnected(bool success)
	{
		// The roster is emptied first: AddPlayer uses Dictionary.Add, which would throw on an id
		// left from an earlier room.
		this.ClearRoom();

		if(success)
		{
			List<GooglePlayGames.BasicApi.Multiplayer.Participant> _result = GooglePlayGames.PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants();
			foreach(GooglePlayGames.BasicApi.Multiplayer.Participant _participant in _result)
			{
				NetPlayer _player = new NetPlayer(_participant.ParticipantId);
				_player.DisplayName = _participant.DisplayName;

				// Only the participant whose id matches GetSelf becomes LocalPlayer.
				if(GooglePlayGames.PlayGamesPlatform.Instance.RealTime.GetSelf().ParticipantId == _participant.ParticipantId)
				{
					_player.IsLocal = true;
					this.LocalPlayer = _player;
				}
				else
				{
					_player.IsLocal = false;
				}

				this.AddPlayer(_player);
			}
		}

		// Runs after the roster is filled and before the event, so handlers see HostPlayer; on
		// failure the roster is empty and HostPlayer ends up null.
		this.ElectHost();

		base.RaiseRoomConnected(success);
	}
	public void OnLeftRoom()
	{
		this.ClearRoom();

		this.RaiseLeftRoom();
	}
	public void OnPeersConnected(string[] who)
	{
		foreach(string _id in who)
		{
		}

		// Players are added only in OnRoomConnected; this just forwards the ids.
		base.RaisePeersConnected(who);
	}
	public void OnPeersDisconnected(string[] who)
	{
		foreach(string _id in who)
		{
			// Ids not in the roster are skipped, so a player reported here and by
			// OnParticipantLeft raises PlayerLeft only once.
			NetPlayer _player = this.GetPlayer(_id);
			if(null != _player)
			{
				this.RemovePlayer(_id);
				this.RaisePlayerLeft(_player);
			}
		}

		base.RaisePeersDisconnected(who);
	}
	public void OnParticipantLeft(GooglePlayGames.BasicApi.Multiplayer.Participant p)
	{
		NetPlayer _player = this.GetPlayer(p.ParticipantId);
		if(null != _player)
		{
			this.RemovePlayer(p.ParticipantId);
			this.RaisePlayerLeft(_player);
		}
	}
	public void OnRealTimeMessageReceived (bool isReliable, string senderId, byte[] data)
	{
		byte _who = 0;
		// A packet that Decode returns as null is dropped without an event.
		IPacket _data = PacketCodec.Decode(data, ref _who);
		if(null == _data)
		{
			return;
		}

		// 255 marks a room-wide message for MessageReceived subscribers; any other value goes to
		// DispatchToViews.
		if( _who == 255 )
		{
			this.RaiseMessageReceived(isReliable, senderId, _data);
		}
		else
		{
			this.DispatchToViews(_who, isReliable, senderId, _data);
		}
	}

	public override void SaveGame()
	{
		GooglePlayGames.BasicApi.SavedGame.ISavedGameClient _savedGame = ((GooglePlayGames.PlayGamesPlatform)UnityEngine.Social.Active).SavedGame;
		// ReadNetworkOnly reads the slot from the server; UseUnmerged resolves conflicts
		// automatically. The save continues in OnSaveGameOpened.
		_savedGame.OpenWithAutomaticConflictResolution(KEY, GooglePlayGames.BasicApi.DataSource.ReadNetworkOnly, GooglePlayGames.BasicApi.SavedGame.ConflictResolutionStrategy.UseUnmerged, this.OnSaveGameOpened);
	}
	/// <summary>
	/// Second half of a save: writes the bytes into the slot opened by SaveGame and stamps it with
	/// the time in UTC.
	/// </summary>
	void CommitSave(GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata metadata, byte[] data)
	{
		GooglePlayGames.BasicApi.SavedGame.ISavedGameClient _savedGame = ((GooglePlayGames.PlayGamesPlatform)UnityEngine.Social.Active).SavedGame;
		GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate _update 
			= new GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate.Builder()
			.WithUpdatedDescription("Saved game at " + System.DateTime.UtcNow.ToString("u"))
			.Build();
		_savedGame.CommitUpdate(metadata , _update, data, this.OnGameSaved);
	}
	public void OnGameSaved(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata metadata)
	{
		if(status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
		{
			this.RaiseGameSaved();
		}
		else
		{
			this.RaiseSavedGameFailed();
		}
	}
	void OnLoadGameOpened(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata metadata)
	{
		if(status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
		{
			GooglePlayGames.BasicApi.SavedGame.ISavedGameClient _savedGame = ((GooglePlayGames.PlayGamesPlatform)UnityEngine.Social.Active).SavedGame;
			// The load continues in OnGameDataRead with the slot's bytes.
			_savedGame.ReadBinaryData(metadata, this.OnGameDataRead);

		}
		else
		{
			this.RaiseSavedGameFailed();
		}
	}
	void OnSaveGameOpened(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata metadata)
	{
		if(status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
		{
			// The save data is taken from CloudSave at the moment the slot opens, not when
			// SaveGame was called.
			this.CommitSave(metadata, CloudSave.ToBytes());
		}
		else
		{
			this.RaiseSavedGameFailed();
		}
	}
	void OnGameDataRead(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, byte[] data)
	{
		if(status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
		{
			// Restored before the event so GameLoaded handlers see the loaded state.
			CloudSave.Restore(data);
			this.RaiseGameLoaded();
		}
		else
		{
			this.RaiseSavedGameFailed();
		}
	}

	/// <summary>
	/// The cast throws InvalidCastException unless OnInitialize has already activated this
	/// platform.
	/// </summary>
	public override void IncrementAchievement(string achievementId, int steps)
	{
		((GooglePlayGames.PlayGamesPlatform)UnityEngine.Social.Active).IncrementAchievement(achievementId, steps, GooglePlayGamesApi.OnAchievementIncremented);
	}
	public override void ReportProgress(string achievementId, float progress)
	{
		UnityEngine.Social.ReportProgress(achievementId, progress, GooglePlayGamesApi.OnProgressReported);
	}
	public override void UnlockAchievement(string achievementId, Action<bool> callback)
	{
		// A progress of 100 marks the achievement complete; the caller's callback gets the result.
		UnityEngine.Social.ReportProgress(achievementId, 100.0, callback);
	}
	public override void ReportScore(string leaderboardId, long score)
	{
		UnityEngine.Social.ReportScore(score, leaderboardId, GooglePlayGamesApi.OnScoreReported);
	}
	public override void ShowLeaderboard()
	{
		UnityEngine.Social.ShowLeaderboardUI();
	}
	public override void ShowAchievements()
	{
		UnityEngine.Social.ShowAchievementsUI();
	}
	public override void LoadGame()
	{
		GooglePlayGames.BasicApi.SavedGame.ISavedGameClient _savedGame = ((GooglePlayGames.PlayGamesPlatform)UnityEngine.Social.Active).SavedGame;
		_savedGame.OpenWithAutomaticConflictResolution(KEY, GooglePlayGames.BasicApi.DataSource.ReadNetworkOnly, GooglePlayGames.BasicApi.SavedGame.ConflictResolutionStrategy.UseUnmerged, this.OnLoadGameOpened);
	}
	public void OnSavedGameSelected(GooglePlayGames.BasicApi.SavedGame.SelectUIStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata metadata)
	{
		// Only a cancelled or failed selection raises SavedGameFailed; a selected slot causes no
		// action here.
		if(GooglePlayGames.BasicApi.SavedGame.SelectUIStatus.SavedGameSelected == status)
		{
		}
		else
		{
			this.RaiseSavedGameFailed();
		}
	}
}
}
