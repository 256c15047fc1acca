// The example: plays Unity's part (scenes, frames, physics) and a user's (keys, tilt, touches),
// one command a line from standard input. `help` lists the commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using ChartboostSDK;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using Racing;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Reads one command per line, echoes it, and drives the game through EngineHost, Scenes and the
/// game's own static classes. After each command that changes the game, Report prints only what
/// differs from the previous report.
/// </summary>
public static class Program
{
    const string Help = @"commands:
  mode demo|single|online [host|guest]   choose the mode as the menu would (online opens a room of two)
  load road1|garage                      load a scene
  key <KeyCode> down|up                  hold or release a key (UpArrow, LeftArrow, H, Escape, ...)
  tilt <x>                               tilt the device (-1..1)
  touch|press|release <field>            touch a GuiInGame widget by its field name
  call <Type>.<Method>                   call a public method of a scene object (GarageManager.NextCar)
  run <seconds>                          run at 60 frames a second, printing what the game did
  show                                   print the state
  video chartboost|unity                 load a rewarded video
  app pause|resume                       the app goes to the background or comes back
  signin [silent]|signout                sign in to Play Games or out
  cloud save|load                        save the player's data to the cloud or load it back
  opponent ready [bike]|traffic|ride <z>|finish <seconds> <score>|score <n>|leave|rematch
  invite <variant> [auto]                deliver an invitation
  quit";

    static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
    /// <summary>
    /// Null until `mode online` runs; Opponent refuses to act while it is null, and every packet
    /// Deliver sends claims to come from this id.
    /// </summary>
    static string _opponentId;
    /// <summary>
    /// True when the local player chose `guest`, so the scripted opponent is "p_1" and the host; it
    /// picks the opponent's lane and the target byte of its position packets.
    /// </summary>
    static bool _opponentIsHost;
    /// <summary>
    /// The last value printed for each Report key, so a value is printed again only when it
    /// changes.
    /// </summary>
    static readonly Dictionary<string, string> _seen = new Dictionary<string, string>();
    /// <summary>
    /// How many EngineHost.Log entries have already been printed; Report prints from this index to
    /// the end of the log.
    /// </summary>
    static int _logSeen;

    public static int Main(string[] args)
    {
        // With no argument, the game's files go under the system temp folder, so runs without
        // arguments share one data folder.
        EngineHost.DataPath = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "racing-example");
        Scenes.Register();
        // A fixed seed makes the same command script give the same traffic and outcomes on every
        // run.
        UnityEngine.Random.InitState(1);
        // As the game's launch does: the platform is there before any invitation comes.
        NetworkPlatform platform = Multiplayer.Room();
        // The cloud save outcome arrives through these events, so `cloud save` and `cloud load`
        // print their result only when the platform raises one.
        platform.GameSaved += () => Console.WriteLine("  cloud: saved");
        platform.GameLoaded += () => Console.WriteLine("  cloud: loaded");
        platform.SavedGameFailed += () => Console.WriteLine("  cloud: failed");
        string line;
        // The loop ends at the end of input or as soon as the engine records a quit request, such
        // as after `quit`.
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped without being echoed, so scripts
            // can carry notes.
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line);
            // Only ArgumentException and FormatException are reported and skipped; any other
            // exception leaves Main and ends the run.
            try
            {
                // Empty entries are dropped, so repeated spaces are harmless, and words[0] always
                // exists because the trimmed line is not empty.
                Execute(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            }
            catch (ArgumentException e)
            {
                Console.WriteLine("error: " + e.Message);
            }
            catch (FormatException e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
        return 0;
    }

    /// <summary>
    /// Every command reads its required words through here, so a short command becomes an
    /// ArgumentException that Main reports instead of an index error.
    /// </summary>
    static string Arg(string[] words, int index)
    {
        if (index >= words.Length)
        {
            throw new ArgumentException("'" + words[0] + "' needs more words; see help");
        }
        return words[index];
    }

    /// <summary>
    /// Invariant culture means "0.5" parses the same on every machine, whatever the local decimal
    /// separator.
    /// </summary>
    static float Number(string word)
    {
        return float.Parse(word, Invariant);
    }

    static void Execute(string[] words)
    {
        switch (words[0])
        {
            case "help": Console.WriteLine(Help); break;
            // Without a third word the local player hosts the online room.
            case "mode": Mode(Arg(words, 1), words.Length > 2 ? words[2] : "host"); break;
            case "load": EngineHost.LoadScene(Arg(words, 1)); break;
            case "key":
                // Enum.Parse takes the exact KeyCode name and throws ArgumentException for an
                // unknown one; any second word other than "down" releases the key.
                EngineHost.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), Arg(words, 1)), Arg(words, 2) == "down");
                break;
            // Only the sideways axis is set, from -1 to 1 as the help text says; y and z stay 0.
            case "tilt": EngineHost.SetAcceleration(new Vector3(Number(Arg(words, 1)), 0f, 0f)); break;
            case "touch":
                Touch(Arg(words, 1), true);
                // words[1] is safe here because Arg has just checked it exists; the press and the
                // release both happen before any frame runs.
                Touch(words[1], false);
                Report();
                break;
            case "press": Touch(Arg(words, 1), true); Report(); break;
            case "release": Touch(Arg(words, 1), false); Report(); break;
            case "call": Call(Arg(words, 1)); Report(); break;
            case "run":
                // The frame count is seconds times 60, rounded: `run 0.5` gives 30 frames and `run
                // 1.01` gives 61. The loop stops early once a quit is requested.
                for (int i = 0; i < Mathf.RoundToInt(Number(Arg(words, 1)) * 60f) && !EngineHost.QuitRequested; i++)
                {
                    Scenes.Frame();
                    // A report after every frame stamps each change with the time of the frame
                    // where it happened.
                    Report();
                }
                break;
            case "show": Show(); break;
            case "video":
                if (Arg(words, 1) == "chartboost")
                {
                    Chartboost.LoadRewardedVideo(CBLocation.GameOver);
                }
                else if (words[1] == "unity")
                {
                    Advertisement.Load("rewardedVideoZone");
                }
                else
                {
                    throw new ArgumentException("unknown video network '" + words[1] + "'");
                }
                break;
            case "app":
                // Arg guarantees words[1] exists before the second comparison reads it, so only
                // "pause" and "resume" get past this check.
                if (Arg(words, 1) != "pause" && words[1] != "resume")
                {
                    throw new ArgumentException("unknown app action '" + words[1] + "'");
                }
                // As Unity does when the app loses or regains focus.
                foreach (GameObject obj in EngineHost.SceneObjects)
                {
                    // The flag is true for pause and false for resume, sent to every scene object
                    // as Unity would.
                    obj.SendMessage("OnApplicationPause", words[1] == "pause");
                }
                Report();
                break;
            case "signin":
            case "signout":
                // `signout` ignores any further words, and `signin` with no second word asks for
                // an interactive sign-in.
                if (words[0] == "signout")
                {
                    Multiplayer.Room().SignOut();
                }
                else if (words.Length == 1)
                {
                    Multiplayer.Room().SignIn();
                }
                else if (words[1] == "silent")
                {
                    Multiplayer.Room().SignInSilently();
                }
                else
                {
                    throw new ArgumentException("unknown sign-in '" + words[1] + "'");
                }
                // The sign-in state is printed after each attempt so a script can see whether it
                // took effect.
                Console.WriteLine("  signed in: " + (Multiplayer.Room().IsSignedIn() ? "yes" : "no"));
                break;
            case "cloud":
                // The result is printed later by the GameSaved, GameLoaded or SavedGameFailed
                // handlers set up in Main.
                if (Arg(words, 1) == "save")
                {
                    Multiplayer.Room().SaveGame();
                }
                else if (words[1] == "load")
                {
                    Multiplayer.Room().LoadGame();
                }
                else
                {
                    throw new ArgumentException("unknown cloud action '" + words[1] + "'");
                }
                break;
            case "opponent": Opponent(words); Report(); break;
            case "invite":
                // The variant is parsed as unsigned and then cast, so values above int.MaxValue
                // wrap: 4294967295 becomes -1. A third word "auto" sets the delivery's flag to
                // true.
                PlayGamesPlatform.Instance.RealTimeClient.DeliverInvitation(
                    new Invitation("invitation1", (int)uint.Parse(Arg(words, 1))), words.Length > 2 && words[2] == "auto");
                // Prints the variant Multiplayer kept, whether the inbox opened and the id of the
                // last accepted invitation, or "none".
                Console.WriteLine("  variant kept: " + Multiplayer.Variant() + ", inbox opened: " + PlayGamesPlatform.Instance.RealTimeClient.InboxOpened
                    + ", accepted: " + (PlayGamesPlatform.Instance.RealTimeClient.LastAcceptedInvitationId ?? "none"));
                Report();
                break;
            case "quit": Application.Quit(); break;
            default: throw new ArgumentException("unknown command '" + words[0] + "'; see help");
        }
    }

    /// <summary>
    /// Sets GameManager.Mode before a scene loads, so `mode` has to come before `load road1`.
    /// Online mode also builds a two-player room.
    /// </summary>
    static void Mode(string mode, string side)
    {
        switch (mode)
        {
            case "demo": GameManager.Mode = GameManager.RaceMode.Demo; break;
            case "single": GameManager.Mode = GameManager.RaceMode.Single; break;
            case "online":
                GameManager.Mode = GameManager.RaceMode.Multiplayer;
                // Only the exact word "guest" makes the opponent the host; any other word leaves
                // the local player as host.
                _opponentIsHost = side == "guest";
                string self = _opponentIsHost ? "p_2" : "p_1";
                _opponentId = _opponentIsHost ? "p_1" : "p_2";
                // The quick game is created for road1's code before the room's participants are
                // set.
                Multiplayer.Room().CreateQuickGame(GameManager.GetRoadCode("road1"));
                PlayGamesPlatform.Instance.RealTimeClient.SetRoom(new Participant(self, "You"), new Participant(_opponentId, "Rival"));
                PlayGamesPlatform.Instance.RealTimeClient.ConnectRoom(true);
                // Prints the room size and host name, so the side chosen can be checked at once.
                Console.WriteLine("  room of " + Multiplayer.Room().Players.Count + ", host: " + Multiplayer.Room().HostPlayer.DisplayName);
                break;
            default: throw new ArgumentException("unknown mode '" + mode + "'");
        }
    }

    /// <summary>
    /// Throws when the loaded scene has no GuiInGame, so `touch` in the garage becomes a reported
    /// error.
    /// </summary>
    static GuiInGame Gui()
    {
        GuiInGame gui = UnityEngine.Object.FindObjectOfType<GuiInGame>();
        if (null == gui)
        {
            throw new ArgumentException("no GuiInGame in this scene");
        }
        return gui;
    }

    static void Touch(string name, bool pressed)
    {
        // GetField with only a name finds public fields only, so private members of GuiInGame
        // cannot be touched.
        FieldInfo field = typeof(GuiInGame).GetField(name);
        if (null == field)
        {
            throw new ArgumentException("GuiInGame has no widget '" + name + "'");
        }
        object widget = field.GetValue(Gui());
        // A field holds either a GameObject or a Component; for a Component, the message goes to
        // the GameObject it sits on.
        GameObject obj = widget as GameObject ?? ((Component)widget).gameObject;
        // The press is still sent to a hidden widget; the note only marks that the widget is
        // inactive.
        if (pressed && !obj.activeInHierarchy)
        {
            Console.WriteLine("  (" + name + " is hidden: the touch reaches nothing)");
        }
        obj.SendMessage("OnPress", pressed);
    }

    static void Call(string target)
    {
        // Exactly one dot is required, so `A.B.C` is rejected rather than read as a namespace.
        string[] parts = target.Split('.');
        if (parts.Length != 2)
        {
            throw new ArgumentException("call takes Type.Method");
        }
        // The type name is looked up in the assembly that holds GameManager, and the first scene
        // object carrying that component receives the call.
        Type type = typeof(GameManager).Assembly.GetType(parts[0]);
        Component component = type == null ? null : EngineHost.SceneObjects.Select(o => o.GetComponent(type)).FirstOrDefault(c => c != null);
        if (null == component)
        {
            throw new ArgumentException("no " + parts[0] + " in this scene");
        }
        // Only public methods with no parameters match, so an overload that takes arguments is
        // never chosen.
        MethodInfo method = type.GetMethod(parts[1], Type.EmptyTypes);
        if (null == method)
        {
            throw new ArgumentException(parts[0] + " has no public method " + parts[1] + "()");
        }
        method.Invoke(component, null);
    }

    /// <summary>
    /// Encodes the packet with its target byte and hands it to the real-time client as a message
    /// from _opponentId.
    /// </summary>
    static void Deliver(IPacket packet, byte target)
    {
        PlayGamesPlatform.Instance.RealTimeClient.Deliver(true, _opponentId, PacketCodec.Encode(packet, target));
    }

    static void Opponent(string[] words)
    {
        if (null == _opponentId)
        {
            throw new ArgumentException("no room: 'mode online' first");
        }
        switch (Arg(words, 1))
        {
            case "ready":
                LobbyJoinPacket ready = new LobbyJoinPacket();
                // The opponent's bike name defaults to "moto2" when no third word is given.
                ready.Text = words.Length > 2 ? words[2] : "moto2";
                Deliver(ready, 255);
                break;
            case "traffic":
                BlackMarblePacket traffic = BlackMarblePacket.Create();
                // Cars come in pairs at the same z: lanes follow (i*7)%4 = 0,3,2,1,0,… and z is
                // 100+30*(i/2), so cars 0 and 1 sit at z 100 in lanes 0 and 3, and cars 2 and 3 at
                // z 130 in lanes 2 and 1.
                for (int i = 0; i < BlackMarblePacket.Count; i++)
                {
                    traffic.Marbles[i].model = (byte)(i % 3);
                    traffic.Marbles[i].lane = (byte)((i * 7) % 4);
                    traffic.Marbles[i].z = 100f + 30f * (i / 2);
                }
                Deliver(traffic, 255);
                break;
            case "ride":
                PositionPacket position = new PositionPacket();
                // The opponent rides in its own lane: as host it uses Lanes[1] (-1.5), as guest
                // Lanes[2] (1.5). Value2 is the z given, so `opponent ride 250` places it at z
                // 250.
                position.Value0 = Scenes.Lanes[_opponentIsHost ? 1 : 2];
                position.Value2 = Number(Arg(words, 2));
                position.Value3 = 180f;
                // Position packets carry the side's number as the target byte, 1 for the host and
                // 2 for the guest.
                Deliver(position, (byte)(_opponentIsHost ? 1 : 2));
                break;
            case "finish":
            case "score":
                PositionPacket result = new PositionPacket();
                // `finish 62.5 900` sends Value0 62.5 and State 900; `score 900` sends Value0 0
                // and State 900.
                result.Value0 = words[1] == "finish" ? Number(Arg(words, 2)) : 0f;
                result.State = int.Parse(Arg(words, words[1] == "finish" ? 3 : 2), Invariant);
                Deliver(result, 255);
                break;
            // No packet is sent; the client is told the opponent's peer has left the room.
            case "leave": PlayGamesPlatform.Instance.RealTimeClient.PeerLeft(_opponentId); break;
            case "rematch":
                RoomJoinPacket rematch = new RoomJoinPacket();
                rematch.Room = (int)RoomJoinPacket.RoomKind.Room1;
                Deliver(rematch, 255);
                break;
            default: throw new ArgumentException("unknown opponent action '" + words[1] + "'");
        }
    }

    // Prints what changed since the last report: scene, race state, countdown, score, crash, panels,
    // coins, what the engine and the stand-ins recorded.
    static void Report()
    {
        // A fresh snapshot of every tracked value is built on each call and compared key by key
        // with _seen below.
        Dictionary<string, string> now = new Dictionary<string, string>();
        now["scene"] = Application.loadedLevelName;
        now["coins owned"] = GameSettings.Coins.ToString();
        now["banner"] = AdmobHandler.BannerVisible ? "shown" : "hidden";
        now["interstitials"] = AdmobHandler.InterstitialsShown.ToString();
        now["shares"] = AndroidJavaObject.StartedActivities.Count.ToString();
        GameManager manager = GameManager.Instance;
        if (manager)
        {
            now["state"] = manager.State.ToString();
            // The countdown is only meaningful while the race is in the Ready state; at any other
            // time it shows "-", so it prints once when Ready ends.
            now["countdown"] = manager.State == GameManager.GameState.Ready ? manager.Countdown.ToString() : "-";
            now["score"] = manager.Score + (manager.NearMissPoints > 0 ? " (last near miss +" + manager.NearMissPoints + ", combo " + manager.Combo + ")" : "");
            // The bike counts as crashed while its body object is inactive, which is also what
            // stops contact checks in Scenes.Contacts.
            now["bike"] = manager.myRoarCar && !manager.myRoarCar.bodyObject.activeSelf ? "crashed" : "riding";
            now["race coins"] = manager.Coins.ToString();
            if (GameManager.Mode == GameManager.RaceMode.Multiplayer)
            {
                // The result is tracked only in online races and shows "-" until the race reaches
                // Finished.
                now["result"] = manager.State == GameManager.GameState.Finished ? manager.Result.ToString() : "-";
            }
        }
        GarageManager garage = GarageManager.Instance;
        if (garage && garage.CurrentCar)
        {
            now["garage bike"] = garage.CurrentCar.name;
        }
        GuiInGame gui = UnityEngine.Object.FindObjectOfType<GuiInGame>();
        if (gui)
        {
            // Only GameObject fields count as panels; Component widgets are left out of the
            // report.
            foreach (FieldInfo field in typeof(GuiInGame).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (field.FieldType == typeof(GameObject))
                {
                    GameObject panel = (GameObject)field.GetValue(gui);
                    now["panel " + field.Name] = panel.activeInHierarchy ? "shown" : "hidden";
                }
            }
        }
        foreach (KeyValuePair<string, string> entry in now)
        {
            string before;
            // A panel first seen hidden is recorded silently, so the scene's many hidden panels
            // are not listed on load. Any other first value is printed, because `before` stays
            // null.
            if (!_seen.TryGetValue(entry.Key, out before) && entry.Key.StartsWith("panel") && entry.Value == "hidden")
            {
                _seen[entry.Key] = entry.Value;
            }
            else if (before != entry.Value)
            {
                Console.WriteLine("  [" + Time.time.ToString("0.00", Invariant) + "s] " + entry.Key + ": " + entry.Value);
                _seen[entry.Key] = entry.Value;
            }
        }
        // Engine log entries are printed in order from where the previous report stopped.
        for (; _logSeen < EngineHost.Log.Count; _logSeen++)
        {
            Console.WriteLine("  [" + Time.time.ToString("0.00", Invariant) + "s] engine: " + EngineHost.Log[_logSeen]);
        }
        // If the log has become shorter than what was printed, the index is pulled back so the
        // entries that come next are still printed.
        if (_logSeen > EngineHost.Log.Count)
        {
            _logSeen = EngineHost.Log.Count;
        }
    }

    /// <summary>
    /// Unlike Report, prints the full current state every time, whether or not anything changed.
    /// </summary>
    static void Show()
    {
        GameManager manager = GameManager.Instance;
        if (manager)
        {
            Console.WriteLine("  race: " + GameManager.Mode + ", " + manager.State + ", score " + manager.Score + ", race coins " + manager.Coins
                + ", combo " + manager.Combo + ", time " + manager.ElapsedTime.ToString("0.0", Invariant) + "s");
            RoarCar bike = manager.myRoarCar;
            Console.WriteLine("  bike: " + bike.name + " speed " + (int)bike.currSpeed + " at " + bike.transform.position
                + ", boost " + bike.BoostTime().ToString("0.0", Invariant) + "s");
        }
        Console.WriteLine("  player: coins " + GameSettings.Coins + ", bike " + GameSettings.SelectedVehicle + ", sound "
            + GameSettings.SoundVolume + ", tilt " + GameSettings.PrimaryOption + ", first launch " + GameSettings.IsFirstLaunch + ", distance " + GameSettings.TotalDistance + ", wins " + GameSettings.Wins);
        GuiInGame gui = UnityEngine.Object.FindObjectOfType<GuiInGame>();
        if (gui)
        {
            foreach (UILabel label in gui.GetComponentsInChildren<UILabel>())
            {
                if (!string.IsNullOrEmpty(label.text))
                {
                    Console.WriteLine("  label " + label.name + ": " + label.text);
                }
            }
        }
        MeshCombiner scenery = UnityEngine.Object.FindObjectOfType<MeshCombiner>();
        // The scenery line appears only once the MeshCombiner's filter holds a mesh; the triangle
        // count is the index count divided by 3.
        if (scenery && null != scenery.GetComponent<MeshFilter>().mesh)
        {
            Mesh mesh = scenery.GetComponent<MeshFilter>().mesh;
            Console.WriteLine("  scenery: " + mesh.vertexCount + " vertices, " + mesh.triangles.Length / 3 + " triangles, first " + mesh.vertices[0]);
        }
        // Lists the achievement ids that have progress, the scores stored per leaderboard and the
        // number of real-time messages sent.
        PlayGamesPlatform platform = PlayGamesPlatform.Instance;
        if (null != platform)
        {
            Console.WriteLine("  play games: achievements " + string.Join(" ", platform.AchievementProgress.Keys)
                + "; scores " + string.Join(" ", platform.Scores.Select(s => s.Key + "=" + string.Join(",", s.Value)))
                + "; sent " + platform.RealTimeClient.Sent.Count + " messages");
        }
        Console.WriteLine("  ads: banner " + (AdmobHandler.BannerVisible ? "shown" : "hidden") + ", interstitials " + AdmobHandler.InterstitialsShown);
        foreach (AndroidJavaObject intent in AndroidJavaObject.StartedActivities)
        {
            Console.WriteLine("  shared: " + intent.Action + " " + intent.Type + " " + string.Join(", ", intent.Extras.Select(e => e.Key + "=" + e.Value)));
        }
    }
}
