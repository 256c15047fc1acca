/*
 * Runs two-player races through the fake real-time client. FromOpponent injects the other side's
 * packets, and SentPackets reads back what this side addressed to Multiplayer. The tests cover the
 * host and guest roles, shared traffic, the ready handshake, finish results and coin awards,
 * rematches, leaving, and malformed packets. A LobbyJoinPacket naming a bike serves as the ready
 * signal. A PositionPacket sent to 255 carries a finish time in Value0 and a score in State, and a
 * time of 0 means its sender has not finished.
 */
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi.Multiplayer;
using Racing;
using UnityEngine;
using Xunit;

public class OnlineRaceTests : Game
{
    // What this side sent to the other side's Multiplayer (target 255).
    static List<IPacket> SentPackets()
    {
        // Every recorded message is decoded, and who starts at 0 and is filled through ref by
        // Decode. Messages to any other target, such as a view id, are skipped.
        List<IPacket> packets = new List<IPacket>();
        foreach (SentMessage message in Platform.RealTimeClient.Sent)
        {
            byte who = 0;
            IPacket packet = PacketCodec.Decode(message.Data, ref who);
            if (who == 255)
            {
                packets.Add(packet);
            }
        }
        return packets;
    }

    static LobbyJoinPacket Ready(string bike)
    {
        LobbyJoinPacket packet = new LobbyJoinPacket();
        packet.Text = bike;
        return packet;
    }

    static PositionPacket Result(float time, int score)
    {
        PositionPacket packet = new PositionPacket();
        packet.Value0 = time;
        packet.State = score;
        return packet;
    }

    // The host's side of a race whose opponent said ready and whose countdown ran.
    static void HostRace()
    {
        OpenRoom(true);
        Race(GameManager.RaceMode.Multiplayer);
        FromOpponent(Ready("moto2"));
        RunUntil(() => Manager.State == GameManager.GameState.Playing);
    }

    static void CrossFinish()
    {
        // Keeps x, sets y to 0 and puts z half a unit past the finish line; the frame lets the
        // game notice the crossing.
        Bike.transform.position = new Vector3(Bike.transform.position.x, 0f, Scenes.FinishZ + 0.5f);
        Scenes.Frame();
    }

    [Fact]
    public void TheHostSendsItsTrafficSpawnsTheReadyOpponentAndWinsAtTheFinish()
    {
        OpenRoom(true);
        Assert.True(Multiplayer.IsHost());
        Race(GameManager.RaceMode.Multiplayer);
        Scenes.Frame();
        // Single proves the host sends its 40-car traffic exactly once, and the second assert
        // shows it announces its own default bike, moto4.
        BlackMarblePacket traffic = SentPackets().OfType<BlackMarblePacket>().Single();
        Assert.Equal(40, traffic.Marbles.Length);
        Assert.Equal("moto4", SentPackets().OfType<LobbyJoinPacket>().Single().Text);
        // Without the opponent's ready, the race stays in Ready with the ags panel shown even
        // after 4 seconds.
        Scenes.Run(4f);
        Assert.Equal(GameManager.GameState.Ready, Manager.State);
        Assert.True(Gui.ags.gameObject.activeSelf);

        FromOpponent(Ready("moto2"));
        RunUntil(() => Manager.State == GameManager.GameState.Playing);
        NetEntity opponent = Multiplayer.RemotePlayer().Entity;
        Assert.Equal("moto2", opponent.name);
        // On the host, the opponent gets view id 2 and lane 2 while the host's bike takes lane 1;
        // the guest test shows the mirror case, with view id 1 and lane 2 for its own bike.
        Assert.Equal(2, opponent.GetComponent<RtmView>().ViewId());
        Assert.Equal(Scenes.Lanes[2], opponent.transform.position.x);
        Assert.Equal(Scenes.Lanes[1], Bike.transform.position.x);
        Assert.Equal("Rival", Gui.ajj.text);

        EngineHost.SetKey(KeyCode.UpArrow, true);
        RunUntil(() => Manager.State == GameManager.GameState.Finished, 90f);
        Assert.True(Manager.ReachedFinish);
        Assert.True(SentPackets().OfType<PositionPacket>().Last().Value0 > 0f);
        // The opponent reports time 0, so it has not finished. Its score of 40 gives it 40 * 2.85
        // = 114 coins on top of LOSE_BONUS.
        FromOpponent(Result(0f, 40));
        Scenes.Run(1.1f);
        Assert.Equal(GameManager.RaceResult.Win, Manager.Result);
        Assert.Equal(GameManager.WIN_BONUS + (int)(Manager.Score * 2.85f), Manager.Coins);
        Assert.Equal(GameManager.LOSE_BONUS + 114, Manager.OpponentCoins);
        Assert.Equal(GameSettings.DefaultCoins + Manager.Coins, GameSettings.Coins);
        Assert.Equal(1, GameSettings.Wins);
        Assert.Equal(100.0, Platform.AchievementProgress[Achievements.FirstWin]);
        Assert.True(Gui.aij.activeSelf);
        Scenes.Frame();
        Assert.Equal("1800", Gui.aio.text);
        Assert.Equal("Winner Bonus", Gui.aiq.text);
    }

    [Fact]
    public void TheGuestRebuildsTheHostsTrafficThenReadiesAndRaces()
    {
        OpenRoom(false);
        Race(GameManager.RaceMode.Multiplayer);
        Scenes.Run(0.5f);
        Assert.Empty(SentPackets());

        BlackMarblePacket traffic = BlackMarblePacket.Create();
        for (int i = 0; i < BlackMarblePacket.Count; i++)
        {
            // The traffic cycles through model 0 to 2 and lane 0 to 3, every 10 units from z 50.
            // For example, car 5 has model 2, lane 1 and z 100, and it must come back as
            // trafficModel2(Clone) at Lanes[1].
            traffic.Marbles[i].model = (byte)(i % 3);
            traffic.Marbles[i].lane = (byte)(i % 4);
            traffic.Marbles[i].z = 50f + 10f * i;
        }
        FromOpponent(traffic);
        Scenes.Frame();
        CarAI[] cars = EngineHost.SceneObjects.Select(o => o.GetComponent<CarAI>()).Where(c => c != null && c.gameObject.activeInHierarchy).ToArray();
        Assert.Equal(40, cars.Length);
        for (int i = 0; i < BlackMarblePacket.Count; i++)
        {
            Assert.Equal(new Vector3(Scenes.Lanes[i % 4], 0.007767067f, 50f + 10f * i), cars[i].transform.position);
            Assert.Equal("trafficModel" + (i % 3) + "(Clone)", cars[i].name);
        }
        Assert.Equal("moto4", SentPackets().OfType<LobbyJoinPacket>().Single().Text);

        FromOpponent(Ready("moto3"));
        RunUntil(() => Manager.State == GameManager.GameState.Playing);
        Assert.Equal(Scenes.Lanes[2], Bike.transform.position.x);
        Assert.Equal(1, Multiplayer.RemotePlayer().Entity.GetComponent<RtmView>().ViewId());
    }

    [Theory]
    [InlineData("both finish, opponent faster")]
    [InlineData("only the opponent finishes")]
    [InlineData("opponent leaves")]
    public void TheResultRules(string race)
    {
        HostRace();
        Scenes.Run(1f);
        switch (race)
        {
            // Both sides finish, but the opponent's 0.5 seconds beats the host, so the host loses.
            // The opponent's 30 points give (int)(30 * 2.85) = 85 coins plus WIN_BONUS.
            case "both finish, opponent faster":
                CrossFinish();
                FromOpponent(Result(0.5f, 30));
                break;
            case "only the opponent finishes":
                FromOpponent(Result(20f, 30));
                Scenes.Frame();
                // The opponent finished first, so the host's last position packet still carries
                // time 0, meaning not finished.
                Assert.Equal(0f, SentPackets().OfType<PositionPacket>().Last().Value0);
                break;
            case "opponent leaves":
                Platform.RealTimeClient.PeerLeft(OpponentId);
                // The aje control, the one touched in the rematch test, stays hidden and the panel
                // names the departure. The host wins, and the departed opponent is credited 0
                // coins.
                Assert.False(Gui.aje.gameObject.activeSelf);
                Assert.Equal("Opponent left the race", Gui.ajc.text);
                break;
        }
        Assert.Equal(GameManager.GameState.Finished, Manager.State);
        Scenes.Run(1.1f);
        bool won = race == "opponent leaves";
        Assert.Equal(won ? GameManager.RaceResult.Win : GameManager.RaceResult.Lose, Manager.Result);
        Assert.Equal((won ? GameManager.WIN_BONUS : GameManager.LOSE_BONUS) + (int)(Manager.Score * 2.85f), Manager.Coins);
        int opponentCoins = race == "opponent leaves" ? 0 : (won ? GameManager.LOSE_BONUS : GameManager.WIN_BONUS) + 85;
        Assert.Equal(opponentCoins, Manager.OpponentCoins);
        Assert.Equal(won ? 1 : 0, GameSettings.Wins);
    }

    [Fact]
    public void ARematchLoadsANewRaceOnceBothSidesAskedAndIsSpentThere()
    {
        HostRace();
        CrossFinish();
        Scenes.Run(1.1f);
        GameManager finished = Manager;
        Touch(Gui.aje);
        // Touching aje shows ait, but the race does not reload until the opponent also asks. The
        // opponent's RoomJoinPacket is answered with this side's own RoomJoinPacket.
        Assert.True(Gui.ait.gameObject.activeSelf);
        Scenes.Run(0.5f);
        Assert.Same(finished, Manager);
        FromOpponent(new RoomJoinPacket());
        Assert.IsType<RoomJoinPacket>(SentPackets().Last());
        RunUntil(() => GameManager.Instance != finished, 2f);
        // The new race starts clean: it waits for the opponent to say ready again.
        Scenes.Run(4f);
        Assert.Equal(GameManager.GameState.Ready, Manager.State);

        // The rematch asked in the last race does not reload this one when it ends.
        GameManager rematch = Manager;
        // The opponent leaving the new race gives a win, and the Assert.Same shows the earlier
        // rematch request does not load a third race.
        Platform.RealTimeClient.PeerLeft(OpponentId);
        Scenes.Run(2f);
        Assert.Same(rematch, Manager);
        Assert.Equal(GameManager.RaceResult.Win, Manager.Result);
    }

    [Fact]
    public void AnOpponentWhoLeavesDuringTheCountdownEndsTheRaceOnce()
    {
        OpenRoom(true);
        Race(GameManager.RaceMode.Multiplayer);
        FromOpponent(Ready("moto3"));
        Scenes.Run(1.5f);
        Platform.RealTimeClient.PeerLeft(OpponentId);
        Scenes.Run(4f);
        Assert.Equal(GameManager.GameState.Finished, Manager.State);
        // The coins equal DefaultCoins plus WIN_BONUS exactly, which shows the award was paid once
        // and no score was earned during the countdown.
        Assert.Equal(GameSettings.DefaultCoins + GameManager.WIN_BONUS, GameSettings.Coins);
    }

    [Fact]
    public void AMessageTo255ReachesMultiplayerAndOneToAViewReachesThatViewOnly()
    {
        HostRace();
        NetEntity opponent = Multiplayer.RemotePlayer().Entity;
        float ownZ = Bike.transform.position.z;
        PositionPacket position = new PositionPacket();
        position.Value0 = 1.5f;
        position.Value2 = 321f;
        position.Value3 = 150f;
        // Sent to view 2, the opponent's view on the host, the packet moves only that entity to
        // (Value0, 0, Value2). Multiplayer's opponent time stays 0, and the host's own bike does
        // not move.
        FromOpponent(position, 2);
        Assert.Equal(new Vector3(1.5f, 0f, 321f), opponent.transform.position);
        Assert.Equal(ownZ, Bike.transform.position.z);
        Assert.Equal(0f, Multiplayer.OpponentTime());

        // The same packet type sent to 255 updates the time and score but leaves the opponent
        // entity where it was.
        FromOpponent(Result(12.5f, 7));
        Assert.Equal(12.5f, Multiplayer.OpponentTime());
        Assert.Equal(7, Multiplayer.OpponentScore());
        Assert.Equal(321f, opponent.transform.position.z);
    }

    [Fact]
    public void LeavingTheRoomShowsTheDisconnectedPanel()
    {
        HostRace();
        Platform.RealTimeClient.LeaveRoom();
        Assert.True(Gui.ajq.gameObject.activeSelf);
        Touch(Gui.ajq);
        RunUntil(() => Application.loadedLevelName == "garage", 2f);
    }

    [Fact]
    public void AnUnknownPacketOrAShortOneIsDropped()
    {
        OpenRoom(true);
        byte[] ready = PacketCodec.Encode(Ready("moto3"), 255);
        // The ready packet with its last byte cut off is dropped, and so is the second, unknown
        // packet. Only the complete encoding makes the opponent ready with moto3.
        Platform.RealTimeClient.Deliver(true, OpponentId, ready.Take(ready.Length - 1).ToArray());
        Platform.RealTimeClient.Deliver(true, OpponentId, new byte[] { 6, 255, 0, 0, 0, 0 });
        Assert.False(Multiplayer.IsOpponentReady());
        Platform.RealTimeClient.Deliver(true, OpponentId, ready);
        Assert.Equal("moto3", Multiplayer.OpponentCarId());
    }
}
