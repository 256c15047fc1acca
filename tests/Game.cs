using System;
using System.IO;
using ChartboostSDK;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.BasicApi.SavedGame;
using Racing;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Every test starts from a fresh engine, player store and stand-ins; the scenes are the example's.
public abstract class Game : IDisposable
{
    protected Game()
    {
        EngineHost.Reset();
        EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "racing-tests", Guid.NewGuid().ToString("N"));
        UnityEngine.Random.InitState(7);
        Scenes.Register();
        GameManager.Mode = GameManager.RaceMode.Single;
        GameSettings.ResetToDefaults();
        GameSettings.PrimaryOption = false;
        GameSettings.Save();
        Multiplayer.Room();
        Multiplayer.OnRaceStarted();
        Chartboost.Reset();
        Advertisement.Reset();
        AdmobHandler.Reset();
        AndroidJavaObject.StartedActivities.Clear();
        SavedGameClient.ResetCloud();
        Platform.RealTimeClient.Sent.Clear();
        Platform.AchievementProgress.Clear();
        Platform.Scores.Clear();
    }

    public void Dispose()
    {
        Assert.DoesNotContain(EngineHost.Log, line => line.StartsWith("exception"));
        EngineHost.Reset();
    }

    static string Describe()
    {
        return GameManager.Instance ? GameManager.Instance.State + ", bike at " + Bike.transform.position + " speed " + Bike.currSpeed
            + (Bike.bodyObject.activeSelf ? "" : ", crashed") : "no race";
    }

    protected static PlayGamesPlatform Platform
    {
        get { return PlayGamesPlatform.Instance; }
    }

    protected static GameManager Manager
    {
        get { return GameManager.Instance; }
    }

    protected static RoarCar Bike
    {
        get { return GameManager.Instance.myRoarCar; }
    }

    protected static GuiInGame Gui
    {
        get { return UnityEngine.Object.FindObjectOfType<GuiInGame>(); }
    }

    protected static void Race(GameManager.RaceMode mode)
    {
        GameManager.Mode = mode;
        EngineHost.LoadScene("road1");
    }

    // A touch as NGUI delivers it: press, then release.
    protected static void Touch(Component widget)
    {
        Touch(widget.gameObject);
    }

    protected static void Touch(GameObject widget)
    {
        widget.SendMessage("OnPress", true);
        widget.SendMessage("OnPress", false);
    }

    protected static void RunUntil(Func<bool> condition, float seconds = 30f)
    {
        for (int i = 0; i < seconds * 60f && !condition(); i++)
        {
            Scenes.Frame();
        }
        Assert.True(condition(), "the game did not get there in " + seconds + " s: " + Describe());
    }

    // Holds the throttle key until the bike rides at the speed given.
    protected static void Throttle(float speed)
    {
        EngineHost.SetKey(KeyCode.UpArrow, true);
        RunUntil(() => Bike.currSpeed >= speed);
        EngineHost.SetKey(KeyCode.UpArrow, false);
    }

    // Opens an online room of two; the opponent is played through the Play Games stand-in.
    protected static void OpenRoom(bool localIsHost)
    {
        Multiplayer.Room().CreateQuickGame(GameManager.GetRoadCode("road1"));
        // The host has the lowest id in ordinal order, as on every device: "p_B" before "p_a".
        Platform.RealTimeClient.SetRoom(new Participant(localIsHost ? "p_B" : "p_a", "Me"),
            new Participant(localIsHost ? "p_a" : "p_B", "Rival"));
        Platform.RealTimeClient.ConnectRoom(true);
    }

    protected static string OpponentId
    {
        get { return Multiplayer.RemotePlayer().Id; }
    }

    protected static void FromOpponent(IPacket packet, byte target = 255)
    {
        Platform.RealTimeClient.Deliver(true, OpponentId, PacketCodec.Encode(packet, target));
    }
}

// A solo race that has counted down, with the traffic taken off the road so each test places its own.
public abstract class SoloRace : Game
{
    protected SoloRace()
    {
        Race(GameManager.RaceMode.Single);
        RunUntil(() => Manager.State == GameManager.GameState.Playing);
        foreach (CarAI car in Manager.trafficRoot.GetComponentsInChildren<CarAI>())
        {
            car.gameObject.SetActive(false);
        }
    }

    // Puts a traffic car at this offset from the bike.
    protected static CarAI PlaceCar(float dx, float dz, float speed)
    {
        CarAI car = Manager.trafficRoot.GetComponentsInChildren<CarAI>(true)[0];
        car.speed = speed;
        car.transform.position = Bike.transform.position + new Vector3(dx, 0f, dz);
        car.gameObject.SetActive(true);
        return car;
    }

    protected static void NearMiss()
    {
        EngineHost.SetKey(KeyCode.UpArrow, true);
        RunUntil(() => Bike.currSpeed >= 110f);
        PlaceCar(3f, 6f, 60f);
        Scenes.Run(1f);
        EngineHost.SetKey(KeyCode.UpArrow, false);
    }

    protected static void CrashPastStart()
    {
        EngineHost.SetKey(KeyCode.UpArrow, true);
        RunUntil(() => Bike.currSpeed >= 150f && Bike.transform.position.z > 10f);
        EngineHost.SetKey(KeyCode.UpArrow, false);
        PlaceCar(0f, 4f, 50f);
        RunUntil(() => !Bike.bodyObject.activeSelf, 1f);
        // The crash plays for two seconds of slowed time, then offers a video or ends the race.
        RunUntil(() => Gui.aig.activeSelf || Manager.State == GameManager.GameState.Finished, 5f);
    }
}
