/*
 * Tests of the platform layer, driven through the fake clients on Platform and the room that
 * Multiplayer.Room() returns. They cover a room peer that leaves, invitations taken or dropped by
 * variant, a cloud save and load round trip, failed saved-game opens, and the leaderboard and
 * achievements buttons. OpenRoom, Race, Touch and Scenes are used unqualified, so they come from
 * the Game base, which sets up scenes and input. Handlers added to the shared room are always
 * removed before asserting, so later tests don't see them.
 */
using System.IO;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.BasicApi.SavedGame;
using Racing;
using UnityEngine;
using Xunit;

public class PlatformTests : Game
{
    [Fact]
    public void APeerReportedTwiceLeavesOnce()
    {
        OpenRoom(true);
        int left = 0;
        PlayerLeftHandler count = player => left++;
        Multiplayer.Room().PlayerLeft += count;
        // The same peer is reported twice, first as disconnected and then as left, but PlayerLeft
        // must fire once and the remote player must be cleared.
        Platform.RealTimeClient.PeersDisconnected("p_a");
        Platform.RealTimeClient.PeerLeft("p_a");
        Multiplayer.Room().PlayerLeft -= count;
        Assert.Equal(1, left);
        Assert.Null(Multiplayer.RemotePlayer());
    }

    /// <summary>
    /// Only variant 0x10001 is accepted. With auto-accept it loads the garage, and without it the
    /// inbox opens while road1 stays. Every other variant is dropped silently.
    /// </summary>
    [Theory]
    [InlineData(0x10001u, true, "garage")]
    [InlineData(0x10001u, false, "inbox")]
    [InlineData(0x10002u, true, "dropped")]
    [InlineData(0x20001u, true, "dropped")]
    public void AnInvitationForRoad1IsTakenAndAnyOtherDropped(uint variant, bool autoAccept, string outcome)
    {
        // InboxOpened is shared by every case of this theory, so it is cleared first or an earlier
        // case would leak into this one.
        Platform.RealTimeClient.InboxOpened = false;
        EngineHost.LoadScene("road1");
        // The id joins the variant in decimal with the flag, for example "inv65537True", so each
        // case is accepted under a distinct id.
        Platform.RealTimeClient.DeliverInvitation(new Invitation("inv" + variant + autoAccept, (int)variant), autoAccept);
        Scenes.Run(0.1f);
        // The variant is recorded even when the invitation is dropped.
        Assert.Equal(variant, Multiplayer.Variant());
        Assert.Equal(outcome == "garage", Platform.RealTimeClient.LastAcceptedInvitationId == "inv" + variant + autoAccept);
        Assert.Equal(outcome == "garage" ? "garage" : "road1", Application.loadedLevelName);
        Assert.Equal(outcome == "inbox", Platform.RealTimeClient.InboxOpened);
    }

    [Fact]
    public void ACloudSaveRestoresThePlayersDataOnAFreshInstall()
    {
        NetworkPlatform room = Multiplayer.Room();
        room.SignIn();
        GameSettings.Coins = 4321;
        GameSettings.UnlockedVehicles.Add("moto2");
        GameSettings.SelectedVehicle = "moto2";
        GameSettings.PrimaryOption = true;
        GameSettings.SoundVolume = 0f;
        int saved = 0;
        RoomEventHandler count = () => saved++;
        room.GameSaved += count;
        room.SaveGame();
        room.GameSaved -= count;
        Assert.Equal(1, saved);

        // Pointing DataPath at a new empty folder and then resetting to defaults stands in for a
        // fresh install, so only the cloud copy can bring the values back.
        EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "racing-tests", "fresh-" + System.Guid.NewGuid().ToString("N"));
        GameSettings.ResetToDefaults();
        // PrimaryOption is forced off so that the true value checked after LoadGame must come from
        // the save.
        GameSettings.PrimaryOption = false;
        room.LoadGame();
        Assert.Equal(4321, GameSettings.Coins);
        // The list is compared in full and in order, so a load that lost entries or reordered them
        // fails.
        Assert.Equal(new[] { "moto4", "moto2" }, GameSettings.UnlockedVehicles);
        Assert.Equal("moto2", GameSettings.SelectedVehicle);
        Assert.True(GameSettings.PrimaryOption);
        Assert.Equal(0f, GameSettings.SoundVolume);
        // Loading also writes the coins back to PlayerPrefs as text, and not only to GameSettings.
        Assert.Equal("4321", PlayerPrefs.GetString(GameSettings.KeyCoins));
    }

    [Fact]
    public void AFailedSavedGameOpenIsReported()
    {
        NetworkPlatform room = Multiplayer.Room();
        room.SignIn();
        int failed = 0;
        RoomEventHandler count = () => failed++;
        room.SavedGameFailed += count;
        // The first failure comes from this timed-out open on LoadGame. The second comes from
        // saving after SignOut, which makes two.
        Platform.SavedGameClient.FailNextOpen = SavedGameRequestStatus.TimeoutError;
        room.LoadGame();
        room.SignOut();
        room.SaveGame();
        room.SavedGameFailed -= count;
        Assert.Equal(2, failed);
    }

    [Fact]
    public void TheLeaderboardAndAchievementsOpenFromTheRaceScreen()
    {
        Race(GameManager.RaceMode.Single);
        Scenes.Frame();
        // The counters on Platform carry across tests, so only the increase caused by the two
        // touches is checked.
        int leaderboard = Platform.LeaderboardShown;
        int achievements = Platform.AchievementsShown;
        Touch(Gui.aif);
        Touch(Gui.aht);
        Assert.Equal(leaderboard + 1, Platform.LeaderboardShown);
        Assert.Equal(achievements + 1, Platform.AchievementsShown);
    }
}
