/*
 * Runs one race scene. It sets up the player's car for the chosen mode and drives the Ready,
 * Playing, Paused and Finished states. It also spawns and recycles traffic, moves road segments
 * ahead of the camera, scores near misses with a combo, and pays out coins at the end. Start picks
 * a mode-specific init. Single mode starts the countdown at once, while multiplayer first shares
 * the traffic layout and waits for the opponent in WaitForOpponent before CountdownRoutine runs.
 * CountdownRoutine ends in ResetRace and ResumeRace, which stamp StartTime and switch to Playing.
 * Pausing works through Time.timeScale and AudioListener.pause, and other components follow the
 * race through the public Action fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Racing;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Layer indices are compared with gameObject.layer in the collision and trigger handlers.
    /// Within this class only SHADOW_LAYER, CAR_AI_LAYER, INTERACT_LAYER and POINT_LAYER are read.
    /// </summary>
    public const int RIGHT_LAYER = 0x19;
    public const int ROAD_LAYER = 1;
    public const int OBSTACLE_LAYER = 0;
    public const int FRONT_OBJ_LAYER = 8;
    public const int BACK_OBJ_LAYER = 9;
    public const int CAR_AI_LAYER = 10;
    public const int CAR_PLAYER_LAYER = 11;
    public const int SHADOW_LAYER = 12;
    public const int INTERACT_LAYER = 13;
    public const int POINT_LAYER = 15;
    public const int COUNTDOWN_SECONDS = 3;
    /// <summary>
    /// Flat multiplayer coin amounts added on top of score coins. For example, a win with Score 100
    /// pays 1800 + (int)(100 * 2.85) = 1800 + 285 = 2085.
    /// </summary>
    public const int WIN_BONUS = 1800;
    public const int LOSE_BONUS = 500;
    /// <summary>
    /// Converts score to coins with truncation, so a Score of 7 gives 19.95, which becomes 19
    /// coins.
    /// </summary>
    private const float _coinsMultiplier = 2.85f;
    /// <summary>
    /// Seconds after a near miss during which the next near miss raises Combo instead of restarting
    /// it at 1.
    /// </summary>
    public const float COMBO_DURATION = 2.6f;

    public GameObject crashEffectObj;
    /// <summary>
    /// Recycled by UpdateRoadSegments, which moves one of them forward for every 100 units
    /// travelled.
    /// </summary>
    public Transform[] roadSegments;
    public float farClipDistance = 300f;
    /// <summary>
    /// Lane x coordinates indexed by lane number. The init and spawn code reads indexes 1 and 2
    /// directly, so at least three entries are needed.
    /// </summary>
    public List<float> roadPositions;
    public float zDeathOffset;
    public float postCollisionBuffer;
    public bool trafficEnabled = true;
    public GameObject trafficRoot;
    /// <summary>
    /// Replaced by the repository car in InitSingle or InitMultiplayer. Update reads its speed
    /// every frame, so it must be set by then.
    /// </summary>
    public RoarCar myRoarCar;
    /// <summary>
    /// Reassigned to the car's own camera during init. Its active flag is switched off during a
    /// crash, which makes CurrentZ follow the ragdoll.
    /// </summary>
    public GameObject cameraObj;
    public GameObject carRagdollObj;
    public AudioSource elimSound;
    public AudioSource hitSound;
    public AudioSource bumpSound;
    public AudioSource nearMissSound;
    public AudioClip explosionClip;
    public GameObject leftCamera;
    public Action onChangeGameState;
    public Action onGameEnd;
    public Action<bool> onNearMiss;
    public GameObject multiplayerUI;
    public Action onCrashEnded;
    public Action onCrash;

    private int _counter;
    /// <summary>
    /// Set by OnOpponentLeft. ResolveResult then reports a win, and CalculateMultiplayerRewards
    /// gives the opponent no coins.
    /// </summary>
    private bool _opponentLeft;
    /// <summary>
    /// In single mode this holds the pool of children found under trafficRoot. In multiplayer it
    /// holds the shared traffic cars in generation order, so an id given by SetId equals its list
    /// position when every car was added.
    /// </summary>
    private List<CarAI> _trafficCars;
    /// <summary>
    /// Time of the last traffic spawn, which sets the spawn interval check in UpdateTraffic.
    /// </summary>
    private float _spawnTime;
    /// <summary>
    /// Starts below every reachable segment so the first check passes. At CurrentZ 60, segment 0 is
    /// greater than -4 and 60 is greater than 50, so segment index 4 % length moves to z 300.
    /// </summary>
    private int _lastSegment = -4;

    /// <summary>
    /// Mode defaults to Single, so a scene loaded without choosing a mode runs a single race.
    /// </summary>
    static GameManager()
    {
        Mode = RaceMode.Single;
    }

    public static GameManager Instance { get; private set; }

    /// <summary>
    /// Static, so the choice made before loading the scene is still there when Start reads it to
    /// pick an init path.
    /// </summary>
    public static RaceMode Mode { get; set; }

    /// <summary>
    /// PauseRace, StartCountdown, ResumeRace and EndRace call onChangeGameState after changing
    /// this. Awake and Start change it without notifying.
    /// </summary>
    public GameState State { get; private set; }

    /// <summary>
    /// Set only in Start: 30 in single mode, 1000 in the other modes.
    /// </summary>
    public float StartSpeed { get; private set; }

    /// <summary>
    /// Set from outside to release SingleCrash from its wait. SingleCrash clears it after use, so
    /// each continue needs a new request.
    /// </summary>
    public bool ContinueRequested { get; set; }

    /// <summary>
    /// Puts 1 in bits 16 to 23 and the index 1 in the low byte, giving 65536 | 1 = 65537.
    /// IsRoadCode accepts that value, GetRoadIndex returns 1 for it, and GetRoadName returns
    /// "road1".
    /// </summary>
    public static uint GetRoadCode(string road)
    {
        uint code = 65536u;
        uint index = 1u;
        code |= index;
        return code;
    }

    /// <summary>
    /// Masks bits 16 to 23 and shifts them down. The result is true only when that byte equals 1,
    /// so 65537 becomes 65536, then 1, then true, and the low byte is ignored.
    /// </summary>
    public static bool IsRoadCode(uint code)
    {
        uint high = 16711680u & code;
        uint version = high >> 16;
        return version == 1u;
    }

    /// <summary>
    /// Reads only the low 8 bits, so the index range is 0 to 255.
    /// </summary>
    public static uint GetRoadIndex(uint code)
    {
        uint index = 255u & code;
        return index;
    }

    /// <summary>
    /// Only index 1 has a name; every other index gives an empty string.
    /// </summary>
    public static string GetRoadName(uint code)
    {
        uint index = 255u & code;
        if (index == 1u)
        {
            return "road1";
        }
        return string.Empty;
    }

    public GameObject Map { get; private set; }

    /// <summary>
    /// Counts 3, 2, 1, 0, changing once per second of scaled time in CountdownRoutine.
    /// </summary>
    public int Countdown { get; private set; }

    public int SelectedIndex { get; set; }

    public bool IsPlaying()
    {
        return State == GameState.Playing;
    }

    /// <summary>
    /// Only a running race can be paused, and nothing happens while the app itself is paused. State
    /// is set before the callback so listeners already see Paused.
    /// </summary>
    public void PauseRace()
    {
        if (State != GameState.Playing)
        {
            return;
        }
        if (IsAppPaused)
        {
            return;
        }
        State = GameState.Paused;
        PauseGame();
        AudioListener.pause = true;
        if (onChangeGameState != null)
        {
            onChangeGameState();
        }
    }

    /// <summary>
    /// Freezes time and audio without touching State. While IsAppPaused is true, PauseRace and
    /// ResumeRace return early, so the race state stays as it was until OnAppResume.
    /// </summary>
    public void OnAppPause()
    {
        PauseGame();
        AudioListener.pause = true;
        IsAppPaused = true;
    }

    public bool IsAppPaused { get; private set; }

    public void OnAppResume()
    {
        ResumeGame();
        AudioListener.pause = false;
        IsAppPaused = false;
    }

    /// <summary>
    /// Clears coins and score and shows the camera instead of the ragdoll. It unfreezes time
    /// because CountdownRoutine waits with WaitForSeconds, which runs on scaled time and would
    /// never finish at timeScale 0. Single mode calls this from Start, while multiplayer starts
    /// CountdownRoutine from WaitForOpponent.
    /// </summary>
    public void StartCountdown()
    {
        State = GameState.Ready;
        Coins = 0;
        Score = 0;
        carRagdollObj.SetActive(false);
        cameraObj.SetActive(true);
        ResumeGame();
        if (onChangeGameState != null)
        {
            onChangeGameState();
        }
        StartCoroutine(CountdownRoutine());
    }

    /// <summary>
    /// Used both to leave a pause and, at the end of CountdownRoutine, to begin play.
    /// </summary>
    public void ResumeRace()
    {
        if (IsAppPaused)
        {
            return;
        }
        State = GameState.Playing;
        ResumeGame();
        AudioListener.pause = false;
        if (onChangeGameState != null)
        {
            onChangeGameState();
        }
    }

    /// <summary>
    /// The Finished guard makes repeat calls do nothing, for example when an opponent leaves after
    /// the finish line was crossed. onGameEnd fires before stats are saved, and onChangeGameState
    /// fires last.
    /// </summary>
    public void EndRace()
    {
        if (State == GameState.Finished)
        {
            return;
        }
        State = GameState.Finished;
        EndTime = Time.time;
        if (onGameEnd != null)
        {
            onGameEnd();
        }
        if (null != myRoarCar)
        {
            // The distance is truncated to an int before it is added to the saved total.
            GameSettings.TotalDistance = GameSettings.TotalDistance + (int)myRoarCar.Distance();
            // The else-if reports only the highest threshold reached, so a total of 12000 unlocks
            // only the 10k achievement on this call.
            if (GameSettings.TotalDistance >= 50000)
            {
                Achievements.UnlockDistance50k();
            }
            else if (GameSettings.TotalDistance >= 10000)
            {
                Achievements.UnlockDistance10k();
            }
            // Single and demo coins are paid here. Multiplayer coins are paid later by
            // CalculateMultiplayerRewards, once ResolveResult has decided the outcome.
            if (Mode != RaceMode.Multiplayer)
            {
                CalculateCoins();
                GameSettings.Coins = GameSettings.Coins + Coins;
            }
            if (Score > 0)
            {
                Achievements.ReportScore(Score);
            }
            GameSettings.Save();
        }
        if (Mode == RaceMode.Multiplayer)
        {
            StartCoroutine(ResolveResult());
        }
        if (onChangeGameState != null)
        {
            onChangeGameState();
        }
    }

    /// <summary>
    /// Hides the car body and puts the crash effect 5 units below the car. It swaps the camera for
    /// the ragdoll at the camera's pose and pushes the ragdoll along the car's velocity. Time runs
    /// at 0.8 scale while CrashProgress climbs from 0 to 1 over 2 seconds of game time, which is
    /// 2.5 real seconds, and then the earlier scale comes back.
    /// </summary>
    private IEnumerator CrashAnimation()
    {
        myRoarCar.bodyObject.SetActive(false);
        crashEffectObj.transform.position = myRoarCar.transform.position - new Vector3(0f, 5f, 0f);
        crashEffectObj.SetActive(true);
        carRagdollObj.SetActive(true);
        cameraObj.SetActive(false);
        carRagdollObj.transform.position = cameraObj.transform.position;
        carRagdollObj.transform.rotation = cameraObj.transform.rotation;
        Rigidbody body = carRagdollObj.GetComponent<Rigidbody>();
        // With a car velocity of (1, 0, 20), one call adds (1, 0, 20) + (4, 11, 0) = (5, 11, 20),
        // times 10, giving a force of (50, 110, 200).
        body.AddForce((myRoarCar.Velocity() + new Vector3(myRoarCar.Velocity().x * 4f, 11f, 0f)) * 10f);
        body.AddTorque(4f, 0f, 0f);
        body.AddForce((myRoarCar.Velocity() + new Vector3(myRoarCar.Velocity().x * 4f, 11f, 0f)) * 10f);
        body.AddTorque(4f, 0f, 0f);
        // Saved so the time scale in use before the crash is restored when the slow motion ends.
        float timeScale = Time.timeScale;
        Time.timeScale = 0.8f;
        float startTime = Time.time;
        CrashProgress = 0f;
        while (Time.time - startTime < 2f)
        {
            CrashProgress = Mathf.Clamp01((Time.time - startTime) / 2f);
            yield return null;
        }
        CrashProgress = 1f;
        Time.timeScale = timeScale;
    }

    public float CrashProgress { get; private set; }

    /// <summary>
    /// Waits 1 scaled second so the opponent's time can arrive. A positive OpponentTime counts as
    /// the opponent having finished. If both finished, the lower time wins and equal times draw. If
    /// only this player finished it is a win, if only the opponent finished it is a loss, and if
    /// neither finished it is a draw. For example, 62.0 against 63.5 is a win.
    /// </summary>
    private IEnumerator ResolveResult()
    {
        yield return new WaitForSeconds(1f);
        if (_opponentLeft)
        {
            Result = RaceResult.Win;
        }
        else
        {
            Result = RaceResult.Draw;
            if (ReachedFinish && Multiplayer.OpponentTime() > 0f)
            {
                if (ElapsedTime < Multiplayer.OpponentTime())
                {
                    Result = RaceResult.Win;
                }
                else if (ElapsedTime > Multiplayer.OpponentTime())
                {
                    Result = RaceResult.Lose;
                }
            }
            else if (ReachedFinish)
            {
                Result = RaceResult.Win;
            }
            else if (Multiplayer.OpponentTime() > 0f)
            {
                Result = RaceResult.Lose;
            }
        }
        CalculateMultiplayerRewards();
    }

    private void CalculateCoins()
    {
        Coins = (int)(Score * _coinsMultiplier);
    }

    /// <summary>
    /// A win pays WIN_BONUS to this player and LOSE_BONUS to a remaining opponent, and a loss
    /// reverses the two. A draw pays score coins only and leaves Bonus and OpponentBonus unchanged.
    /// The win achievements use else-if, so 7 wins unlocks only the 5-win tier on this call. Only
    /// the local Coins are added to the saved balance.
    /// </summary>
    private void CalculateMultiplayerRewards()
    {
        ScoreCoins = (int)(Score * _coinsMultiplier);
        OpponentScoreCoins = (int)(Multiplayer.OpponentScore() * _coinsMultiplier);
        if (Result == RaceResult.Win)
        {
            GameSettings.Wins = GameSettings.Wins + 1;
            if (GameSettings.Wins >= 25)
            {
                Achievements.UnlockWins25();
            }
            else if (GameSettings.Wins >= 5)
            {
                Achievements.UnlockWins5();
            }
            else if (GameSettings.Wins >= 1)
            {
                Achievements.UnlockFirstWin();
            }
            Bonus = WIN_BONUS;
            Coins = WIN_BONUS + ScoreCoins;
            if (_opponentLeft)
            {
                OpponentCoins = 0;
            }
            else
            {
                OpponentBonus = LOSE_BONUS;
                OpponentCoins = LOSE_BONUS + OpponentScoreCoins;
            }
        }
        else if (Result == RaceResult.Lose)
        {
            OpponentBonus = WIN_BONUS;
            OpponentCoins = WIN_BONUS + OpponentScoreCoins;
            Bonus = LOSE_BONUS;
            Coins = LOSE_BONUS + ScoreCoins;
        }
        else
        {
            OpponentCoins = OpponentScoreCoins;
            Coins = ScoreCoins;
        }
        GameSettings.Coins = GameSettings.Coins + Coins;
        GameSettings.Save();
    }

    /// <summary>
    /// Instance is set here, before any Start runs, so other components can reach the manager from
    /// their own Start.
    /// </summary>
    void Awake()
    {
        Instance = this;
        State = GameState.Ready;
    }

    void Start()
    {
        _trafficCars = new List<CarAI>();
        ResumeGame();
        Application.targetFrameRate = 60;
        AudioListener.volume = GameSettings.SoundVolume;
        carRagdollObj.SetActive(false);
        IsCrashing = false;
        ReachedFinish = false;
        Result = RaceResult.Draw;
        ContinueRequested = false;

        // Demo mode skips the countdown and plays at once. The other modes wait in Ready until
        // CountdownRoutine finishes.
        if (Mode == RaceMode.Demo)
        {
            State = GameState.Playing;
        }
        else
        {
            State = GameState.Ready;
        }

        switch (Mode)
        {
            case RaceMode.Demo:
                InitDemo();
                break;

            case RaceMode.Single:
                InitSingle();
                break;

            case RaceMode.Multiplayer:
                InitMultiplayer();
                break;
        }

        // Reads cameraObj after init has switched it to the selected car's camera, so the far clip
        // applies to the camera actually in use.
        Camera cam = cameraObj.GetComponent<Camera>();
        if (null != cam)
        {
            cam.farClipPlane = farClipDistance;
        }
        // Only single mode uses the pooled traffic under trafficRoot and starts the countdown
        // here. Multiplayer starts it from WaitForOpponent, and Demo never starts it.
        if (Mode == RaceMode.Single)
        {
            StartSpeed = 30f;
            if (trafficEnabled)
            {
                trafficRoot.SetActive(true);
                // Every child that has a CarAI joins the pool switched off. Children without a
                // CarAI stay as they are.
                for (int i = 0; i < trafficRoot.transform.childCount; i++)
                {
                    Transform child = trafficRoot.transform.GetChild(i);
                    CarAI component = child.GetComponent<CarAI>();
                    if (null != component)
                    {
                        _trafficCars.Add(component);
                        component.gameObject.SetActive(false);
                    }
                }
                // Places up to five cars at 70, 90, 110, 130 and 150 units ahead. The gap grows
                // only when a car was actually taken from the pool.
                float distanceAhead = 70f;
                for (int j = 0; j < 5; j++)
                {
                    // The int Random.Range excludes its upper bound, so every index it returns is
                    // a valid lane.
                    float x = roadPositions[UnityEngine.Random.Range(0, roadPositions.Count)];
                    CarAI carAIFromPool = GetCarAIFromPool();
                    if (null != carAIFromPool)
                    {
                        carAIFromPool.transform.position = new Vector3(x, 0f, myRoarCar.transform.position.z + distanceAhead);
                        carAIFromPool.gameObject.SetActive(true);
                        distanceAhead += 20f;
                    }
                }
            }
            StartCountdown();
        }
        else
        {
            StartSpeed = 1000f;
        }
    }

    /// <summary>
    /// In multiplayer, once the opponent reports a finish time while this race is running, the
    /// local race ends too and its score is sent. The combo resets whenever speed drops below 100,
    /// which is the same threshold needed to score a near miss.
    /// </summary>
    void Update()
    {
        if (Mode == RaceMode.Multiplayer)
        {
            if (State == GameState.Playing && Multiplayer.OpponentTime() > 0f)
            {
                EndRace();
                Multiplayer.SendScore(Score);
            }
        }
        else
        {
            UpdateTraffic();
        }
        UpdateRoadSegments();
        if (myRoarCar.currSpeed < 100f)
        {
            Combo = 1;
            ComboStartTime = 0f;
        }
    }

    /// <summary>
    /// Keeps at most 30 cars active. The spawn interval is 70 / speed, clamped to 0.2 to 1.2
    /// seconds: speed 100 gives 0.7, speed 40 gives 1.75 clamped to 1.2, and speed 400 gives 0.175
    /// clamped to 0.2. No cars spawn at speed 25 or below. Cars spawn 200 units ahead and are
    /// switched off once 150 units behind.
    /// </summary>
    private void UpdateTraffic()
    {
        if (State != GameState.Playing)
        {
            return;
        }
        int activeCars = 0;
        foreach (CarAI trafficCar in _trafficCars)
        {
            if (trafficCar.gameObject.activeSelf)
            {
                activeCars++;
            }
        }
        if (activeCars < 30)
        {
            float spawnInterval = 70f / myRoarCar.currSpeed;
            spawnInterval = Mathf.Clamp(spawnInterval, 0.2f, 1.2f);
            if (Time.time - _spawnTime > spawnInterval && myRoarCar.currSpeed > 25f)
            {
                float x = roadPositions[UnityEngine.Random.Range(0, roadPositions.Count)];
                CarAI carAIFromPool = GetCarAIFromPool();
                if (null != carAIFromPool)
                {
                    carAIFromPool.transform.position = new Vector3(x, 0f, myRoarCar.transform.position.z + 200f);
                    carAIFromPool.gameObject.SetActive(true);
                    _spawnTime = Time.time;
                }
            }
        }
        foreach (CarAI trafficCar in _trafficCars)
        {
            if (myRoarCar.transform.position.z - trafficCar.transform.position.z > 150f)
            {
                trafficCar.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Makes three random picks so that varied models appear, then falls back to the first inactive
    /// car in list order. Returns null when the pool is empty or every car is active.
    /// </summary>
    private CarAI GetCarAIFromPool()
    {
        if (_trafficCars.Count > 0)
        {
            for (int i = 0; i < 3; i++)
            {
                int index = UnityEngine.Random.Range(0, _trafficCars.Count);
                if (!_trafficCars[index].gameObject.activeSelf)
                {
                    return _trafficCars[index];
                }
            }
        }
        foreach (CarAI trafficCar in _trafficCars)
        {
            if (!trafficCar.gameObject.activeSelf)
            {
                return trafficCar;
            }
        }
        return null;
    }

    /// <summary>
    /// The host builds traffic in pairs. An even index picks a random lane and moves z forward 30,
    /// so the first pair sits 100 ahead. An odd index takes the next lane, wrapping around, at the
    /// same z. Each slot records model, lane and z in the packet so the guest can rebuild the same
    /// layout.
    /// </summary>
    private void GenerateMultiplayerTraffic()
    {
        BlackMarblePacket trafficData = BlackMarblePacket.Create();
        float z = myRoarCar.transform.position.z + 70f;
        float pairGap = 30f;
        int lane = 0;
        float xPosition = roadPositions[lane];
        for (byte b = 0; b < BlackMarblePacket.Count; b++)
        {
            int model = UnityEngine.Random.Range(0, CarRepoMultiplayerAI.Instance().cars.Count);
            if (b % 2 == 0)
            {
                lane = UnityEngine.Random.Range(0, roadPositions.Count);
                xPosition = roadPositions[lane];
                z += pairGap;
            }
            else
            {
                // With four lanes, a pair that starts in lane 3 puts its partner in lane 0.
                lane = (lane + 1) % roadPositions.Count;
                xPosition = roadPositions[lane];
            }
            GameObject car = CarRepoMultiplayerAI.GetCar(model);
            if (null != car)
            {
                car.transform.position = new Vector3(xPosition, 0.007767067f, z);
                CarAI component = car.GetComponent<CarAI>();
                if (null != component)
                {
                    component.SetId(b);
                    _trafficCars.Add(component);
                }
            }
            TrafficCarData entry = new TrafficCarData();
            entry.model = (byte)model;
            entry.lane = (byte)lane;
            entry.z = z;
            trafficData.Marbles[b] = entry;
        }
        Multiplayer.SendTraffic(trafficData);
    }

    /// <summary>
    /// The guest rebuilds the host's traffic from the received packet. It is called only after
    /// WaitForOpponent has seen a value, and it gives each car the same id as on the host so
    /// DisableTrafficCar names the same car on both sides.
    /// </summary>
    private void LoadMultiplayerTraffic()
    {
        BlackMarblePacket traffic = Multiplayer.ReceivedTraffic().Value;
        for (byte b = 0; b < BlackMarblePacket.Count; b++)
        {
            TrafficCarData entry = traffic.Marbles[b];
            float xPosition = roadPositions[entry.lane];
            GameObject car = CarRepoMultiplayerAI.GetCar(entry.model);
            if (null != car)
            {
                car.transform.position = new Vector3(xPosition, 0.007767067f, entry.z);
                CarAI component = car.GetComponent<CarAI>();
                if (null != component)
                {
                    component.SetId(b);
                    _trafficCars.Add(component);
                }
            }
        }
    }

    /// <summary>
    /// Ids outside the list range are ignored.
    /// </summary>
    public void DisableTrafficCar(int id)
    {
        if (id >= 0 && id < _trafficCars.Count)
        {
            _trafficCars[id].Disable();
        }
    }

    /// <summary>
    /// segment is floor(z / 100). Once the camera passes the middle of a new segment, the piece at
    /// (segment + 4) % length moves to (segment + 3) * 100. With five pieces, at z 160 segment 1
    /// moves piece 0 to z 400. _lastSegment makes each segment fire only once.
    /// </summary>
    private void UpdateRoadSegments()
    {
        int segment = (int)Mathf.Floor(CurrentZ / 100f);
        if (segment > _lastSegment && CurrentZ > segment * 100 + 50)
        {
            float z = (segment + 3) * 100;
            roadSegments[(segment + 4) % roadSegments.Length].position = new Vector3(0f, 0f, z);
            _lastSegment = segment;
        }
    }

    /// <summary>
    /// Follows the camera while it is active, the ragdoll during a crash when the camera is off,
    /// and otherwise the car.
    /// </summary>
    private float CurrentZ
    {
        get
        {
            if (cameraObj.activeSelf)
            {
                return cameraObj.transform.position.z;
            }
            if (carRagdollObj.activeSelf)
            {
                return carRagdollObj.transform.position.z;
            }
            return myRoarCar.transform.position.z;
        }
    }

    /// <summary>
    /// Removes the room handlers that InitMultiplayer added. Delegates built from the same method
    /// and target compare equal, so each -= removes its matching +=.
    /// </summary>
    private void OnDestroy()
    {
        if (Mode == RaceMode.Multiplayer && Multiplayer.Room() != null)
        {
            Multiplayer.Room().LeftRoom -= new RoomEventHandler(OnLeftRoom);
            Multiplayer.Room().RoomConnected -= new ConnectionHandler(OnRoomConnected);
            Multiplayer.Room().PeersConnected -= new MessageHandler(OnPeersConnected);
            Multiplayer.Room().PeersDisconnected -= new MessageHandler(OnPeersDisconnected);
            Multiplayer.Room().PlayerLeft -= new PlayerLeftHandler(OnOpponentLeft);
        }
    }

    /// <summary>
    /// Stops all scaled time, which also stalls coroutines waiting on WaitForSeconds.
    /// </summary>
    public static void PauseGame()
    {
        Time.timeScale = 0f;
    }

    public static void ResumeGame()
    {
        Time.timeScale = 1f;
    }

    /// <summary>
    /// PlayClipAtPoint plays the clip from a temporary audio source placed at pos.
    /// </summary>
    public void Explode(Vector3 pos)
    {
        if (null != explosionClip)
        {
            AudioSource.PlayClipAtPoint(explosionClip, pos);
        }
    }

    private void OnPeersDisconnected(string[] args)
    {
    }

    /// <summary>
    /// The flag is set before EndRace, so the ResolveResult coroutine started by EndRace sees it
    /// and reports a win.
    /// </summary>
    private void OnOpponentLeft(NetPlayer args)
    {
        _opponentLeft = true;
        EndRace();
    }

    private void OnPeersConnected(string[] args)
    {
    }

    private void OnRoomConnected(bool connected)
    {
    }

    private void OnLeftRoom()
    {
    }

    private void InitDemo()
    {
    }

    /// <summary>
    /// Random.Range(1, 3) picks lane 1 or 2. Upgrades are applied before the car is placed at the
    /// first road segment's z.
    /// </summary>
    private void InitSingle()
    {
        multiplayerUI.SetActive(false);
        int lane = UnityEngine.Random.Range(1, 3);
        float x = roadPositions[lane];
        myRoarCar = CarRepository.Instance().GetCar(GameSettings.SelectedVehicle);
        UpgradeManager.Instance().ApplyUpgrades(myRoarCar);
        myRoarCar.transform.position = new Vector3(x, 0f, roadSegments[0].position.z);
        cameraObj = myRoarCar.cameraObject;
        myRoarCar.UpdateView();
        myRoarCar.collisionEntered += OnCarCollision;
        myRoarCar.hardCollision += OnHardCollision;
        myRoarCar.triggerEntered += OnCarTrigger;
    }

    /// <summary>
    /// Sets up nothing unless the room holds exactly two players. The host takes lane 1 and the
    /// guest lane 2, and SpawnOpponent places the opponent in the other lane. The added net
    /// components tie the local car to the local player and register it with the room.
    /// </summary>
    private void InitMultiplayer()
    {
        Multiplayer.OnRaceLoaded();
        multiplayerUI.SetActive(true);
        if (Multiplayer.Room().Players.Count == 2)
        {
            Multiplayer.Room().LeftRoom += new RoomEventHandler(OnLeftRoom);
            Multiplayer.Room().RoomConnected += new ConnectionHandler(OnRoomConnected);
            Multiplayer.Room().PeersConnected += new MessageHandler(OnPeersConnected);
            Multiplayer.Room().PeersDisconnected += new MessageHandler(OnPeersDisconnected);
            Multiplayer.Room().PlayerLeft += new PlayerLeftHandler(OnOpponentLeft);
            myRoarCar = CarRepository.Instance().GetCar(GameSettings.SelectedVehicle);
            UpgradeManager.Instance().ApplyUpgrades(myRoarCar);
            cameraObj = myRoarCar.cameraObject;
            myRoarCar.UpdateView();
            myRoarCar.collisionEntered += OnCarCollision;
            myRoarCar.hardCollision += OnHardCollision;
            myRoarCar.triggerEntered += OnCarTrigger;
            NetEntity netEntity = myRoarCar.gameObject.AddComponent<NetEntity>();
            RtmView rtmView = myRoarCar.gameObject.AddComponent<RtmView>();
            RtmPlayerSync rtmPlayerSync = myRoarCar.gameObject.AddComponent<RtmPlayerSync>();
            netEntity.isMine = true;
            if (Multiplayer.IsHost())
            {
                rtmView.SetLane(1);
                myRoarCar.transform.position = new Vector3(roadPositions[1], 0f, roadSegments[0].position.z);
            }
            else
            {
                rtmView.SetLane(2);
                myRoarCar.transform.position = new Vector3(roadPositions[2], 0f, roadSegments[0].position.z);
            }
            Multiplayer.LocalPlayer().Entity = netEntity;
            rtmView.Bind(Multiplayer.LocalPlayer());
            Multiplayer.Room().RegisterView(netEntity, rtmView);
            Multiplayer.Room().RegisterView(rtmView);
            StartCoroutine(WaitForOpponent());
        }
    }

    /// <summary>
    /// The host generates and sends the traffic, while the guest polls every frame until the
    /// traffic arrives and then loads it. Both then wait for the opponent to be ready before
    /// spawning it and starting the countdown. The extra 0.1 seconds is spent only when that wait
    /// had to loop.
    /// </summary>
    private IEnumerator WaitForOpponent()
    {
        if (Multiplayer.IsHost())
        {
            GenerateMultiplayerTraffic();
            Multiplayer.MarkTrafficReady();
        }
        else
        {
            while (!Multiplayer.ReceivedTraffic().HasValue)
            {
                yield return null;
            }
            LoadMultiplayerTraffic();
            Multiplayer.MarkTrafficReady();
        }
        if (Multiplayer.IsOpponentReady())
        {
            SpawnOpponent();
        }
        else
        {
            while (!Multiplayer.IsOpponentReady())
            {
                yield return null;
            }
            SpawnOpponent();
            yield return new WaitForSeconds(0.1f);
        }
        StartCoroutine(CountdownRoutine());
    }

    /// <summary>
    /// If the local player is at index 0 the opponent goes in lane 2, and if it is at index 1 the
    /// opponent goes in lane 1. If neither holds, the opponent keeps its position but is still
    /// bound and registered.
    /// </summary>
    private void SpawnOpponent()
    {
        NetEntity netEntity = CarRepository.Instance().GetNetCar(Multiplayer.OpponentCarId());
        if (null != netEntity)
        {
            netEntity.isMine = false;
            Multiplayer.RemotePlayer().Entity = netEntity;
            RtmView component = netEntity.gameObject.GetComponent<RtmView>();
            component.Bind(Multiplayer.RemotePlayer());
            if (Multiplayer.Room().Players[0].IsLocal)
            {
                component.SetLane(2);
                float x = roadPositions[2];
                netEntity.transform.position = new Vector3(x, 0f, roadSegments[0].position.z);
            }
            else if (Multiplayer.Room().Players[1].IsLocal)
            {
                component.SetLane(1);
                float x2 = roadPositions[1];
                netEntity.transform.position = new Vector3(x2, 0f, roadSegments[0].position.z);
            }
            Multiplayer.Room().RegisterView(netEntity, component);
            Multiplayer.Room().RegisterView(component);
        }
    }

    /// <summary>
    /// Takes three 1-second steps, counting 3, 2, 1, 0, then calls Multiplayer.OnRaceStarted in
    /// every mode. ResetRace runs before ResumeRace, so StartTime is stamped as play begins.
    /// </summary>
    private IEnumerator CountdownRoutine()
    {
        Countdown = COUNTDOWN_SECONDS;
        int i = 1;
        while (i <= COUNTDOWN_SECONDS)
        {
            yield return new WaitForSeconds(1f);
            Countdown = COUNTDOWN_SECONDS - i;
            i++;
        }
        // A race that ended during its countdown (the opponent left) is not started.
        if (State == GameState.Finished)
        {
            yield break;
        }
        Multiplayer.OnRaceStarted();
        ResetRace();
        ResumeRace();
    }

    /// <summary>
    /// Hits after the race has finished are ignored. A fatal hit starts a crash; any other hit
    /// plays a sound and calls the car's Hit.
    /// </summary>
    public void OnCarHit(bool isFatal)
    {
        if (State != GameState.Finished)
        {
            if (isFatal)
            {
                Crash();
            }
            else
            {
                if (null != hitSound)
                {
                    hitSound.Play();
                }
                myRoarCar.Hit();
            }
        }
    }

    public bool IsCrashing { get; private set; }

    /// <summary>
    /// Only MultiplayerCrash sets IsCrashing, so this guard stops overlapping crashes in
    /// multiplayer.
    /// </summary>
    public void Crash()
    {
        if (IsCrashing)
        {
            return;
        }
        if (State != GameState.Finished)
        {
            if (null != elimSound)
            {
                elimSound.Play();
            }
            if (Mode == RaceMode.Multiplayer)
            {
                StartCoroutine(MultiplayerCrash());
            }
            else
            {
                StartCoroutine(SingleCrash());
            }
        }
    }

    /// <summary>
    /// Fires onCrash, then runs the crash animation and fires onCrashEnded. It then waits until
    /// ContinueRequested is set and respawns the car at the ragdoll's z, so the race resumes where
    /// the wreck landed.
    /// </summary>
    private IEnumerator SingleCrash()
    {
        if (onCrash != null)
        {
            onCrash();
        }
        myRoarCar.Crash(2f);
        yield return StartCoroutine(CrashAnimation());
        if (onCrashEnded != null)
        {
            onCrashEnded();
        }
        while (!ContinueRequested)
        {
            yield return null;
        }
        ContinueRequested = false;
        carRagdollObj.SetActive(false);
        cameraObj.SetActive(true);
        myRoarCar.bodyObject.SetActive(true);
        crashEffectObj.SetActive(false);
        myRoarCar.Respawn(0f, carRagdollObj.transform.position.z);
    }

    /// <summary>
    /// Respawns on its own once the 2-second animation ends, without waiting for a continue
    /// request.
    /// </summary>
    private IEnumerator MultiplayerCrash()
    {
        IsCrashing = true;
        myRoarCar.Crash(2f);
        yield return StartCoroutine(CrashAnimation());
        carRagdollObj.SetActive(false);
        cameraObj.SetActive(true);
        myRoarCar.bodyObject.SetActive(true);
        crashEffectObj.SetActive(false);
        myRoarCar.Respawn(0f, carRagdollObj.transform.position.z);
        IsCrashing = false;
    }

    /// <summary>
    /// Only cars on the AI layer make the bump sound; other layers make no sound.
    /// </summary>
    private void OnCarCollision(Collision collision)
    {
        if (collision.gameObject.layer != SHADOW_LAYER)
        {
            if (collision.gameObject.layer == CAR_AI_LAYER && null != bumpSound)
            {
                bumpSound.Play();
            }
        }
    }

    /// <summary>
    /// Contact with the shadow layer counts as a non-fatal hit until the race finishes.
    /// </summary>
    private void OnHardCollision(Collision collision)
    {
        if (collision.gameObject.layer == SHADOW_LAYER && State != GameState.Finished)
        {
            myRoarCar.Hit();
        }
    }

    /// <summary>
    /// A near miss counts only while playing at speed 100 or more. Combo grows when the last near
    /// miss is still within COMBO_DURATION and otherwise restarts at 1. Points are 5 * min(Combo,
    /// 10), doubled during a boost, so combo 3 with a boost gives 30 and combo 12 without one gives
    /// 50. An object at the same x as the car counts as passing on the left.
    /// </summary>
    private void OnCarTrigger(Collider other)
    {
        if (other.gameObject.layer == INTERACT_LAYER)
        {
            if (State != GameState.Playing || !(myRoarCar.currSpeed >= 100f))
            {
                return;
            }
            if (ComboTime > 0f)
            {
                Combo = Combo + 1;
            }
            else
            {
                Combo = 1;
            }
            ComboStartTime = Time.time;
            int steps = Combo;
            if (steps > 10)
            {
                steps = 10;
            }
            NearMissPoints = 5 * steps;
            if (myRoarCar.BoostTime() > 0f)
            {
                NearMissPoints = NearMissPoints * 2;
            }
            Score = Score + NearMissPoints;
            nearMissSound.Play();
            myRoarCar.ShowNearMiss();
            if (onNearMiss != null)
            {
                bool isLeft = true;
                if (other.gameObject.transform.position.x > myRoarCar.transform.position.x)
                {
                    isLeft = false;
                }
                onNearMiss(isLeft);
            }
        }
        else if (other.gameObject.layer == POINT_LAYER && State == GameState.Playing && Mode == RaceMode.Multiplayer)
        {
            ReachedFinish = true;
            Multiplayer.SendFinish();
            EndRace();
        }
    }

    public float ComboStartTime { get; private set; }

    public int Combo { get; private set; }

    /// <summary>
    /// Gives the seconds left in the combo window: a start at 10.0 read at 11.0 leaves 1.6, which
    /// is about 0.615 as a percent. During the first 2.6 seconds of game time it returns 0, so the
    /// starting ComboStartTime of 0 does not count as an open combo.
    /// </summary>
    public float ComboTime
    {
        get
        {
            if (Time.time > COMBO_DURATION)
            {
                float left = ComboStartTime + COMBO_DURATION - Time.time;
                if (left < 0f)
                {
                    left = 0f;
                }
                return left;
            }
            return 0f;
        }
    }

    public float ComboTimePercent
    {
        get
        {
            return ComboTime / COMBO_DURATION;
        }
    }

    public int OpponentCoins { get; private set; }

    public int OpponentBonus { get; private set; }

    public int OpponentScoreCoins { get; private set; }

    public int Coins { get; private set; }

    public int Bonus { get; private set; }

    public int ScoreCoins { get; private set; }

    public int Score { get; private set; }

    public int NearMissPoints { get; private set; }

    public bool ReachedFinish { get; private set; }

    public RaceResult Result { get; private set; }

    /// <summary>
    /// Gives 0 during Ready and freezes at EndTime - StartTime after the finish. Otherwise it runs
    /// live, and time spent paused is not counted because Time.time stops at timeScale 0.
    /// </summary>
    public float ElapsedTime
    {
        get
        {
            if (Instance.State == GameState.Ready)
            {
                return 0f;
            }
            if (Instance.State == GameState.Finished)
            {
                return EndTime - StartTime;
            }
            return Time.time - StartTime;
        }
    }

    public float StartTime { get; private set; }

    public float EndTime { get; private set; }

    public float TimeLimit { get; private set; }

    /// <summary>
    /// Counts down from TimeLimit by ElapsedTime.
    /// </summary>
    public float RemainingTime
    {
        get
        {
            return TimeLimit - ElapsedTime;
        }
    }

    /// <summary>
    /// Matches exactly and is case-sensitive. Unknown codes give an empty string, and a null v
    /// throws at v.Equals.
    /// </summary>
    public static string GetTrackName(string v)
    {
        if (v.Equals("t1"))
        {
            return "Thrill Track";
        }
        if (v.Equals("t2"))
        {
            return "Tension Drive";
        }
        if (v.Equals("s"))
        {
            return "Long Yard";
        }
        return string.Empty;
    }

    /// <summary>
    /// Runs when the countdown ends, so StartTime marks the moment play begins. Clearing EndTime
    /// drops any value left from an earlier race.
    /// </summary>
    private void ResetRace()
    {
        StartTime = Time.time;
        EndTime = 0f;
        _counter = 0;
        myRoarCar.ResetCar();
    }

    public enum GameState
    {
        Ready = 0,
        Playing = 1,
        Finished = 2,
        Paused = 3,
    }

    public enum RaceMode
    {
        Demo = 0,
        Single = 1,
        Multiplayer = 2,
    }

    public enum Difficulty
    {
        Easy = 0,
        Normal = 1,
        Hard = 2,
    }

    /// <summary>
    /// Draw is 0, so it is the default value and the result before anything is decided.
    /// </summary>
    public enum RaceResult
    {
        Draw = 0,
        Win = 1,
        Lose = 2,
    }
}
