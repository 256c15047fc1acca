// The game's two scenes, built in code as their scene files would hold them, and the part of
// Unity's physics that the game needs: contacts between the bike, the traffic and the finish.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Racing;
using UnityEngine;

/// <summary>
/// Builds scenes from code and provides the per-frame contact checks that Program's `run` command
/// relies on.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Lane centres 3 units apart: a traffic car in the next lane is 3 units away sideways, inside
    /// the near-miss band in Contacts and outside its collision band.
    /// </summary>
    public static readonly float[] Lanes = { -4.5f, -1.5f, 1.5f, 4.5f };
    /// <summary>
    /// The z of the finish line in road1; Contacts fires the finish trigger once the bike reaches
    /// it.
    /// </summary>
    public const float FinishZ = 1500f;
    /// <summary>
    /// Where the first road segment and the demo bike start.
    /// </summary>
    public const float StartZ = -100f;

    // GuiInGame's panels and the widgets that sit inside them; every other widget sits on the root.
    static readonly Dictionary<string, string> Panels = new Dictionary<string, string>
    {
        { "agj", "ago agp" }, { "agk", "agy agz aha ahb" }, { "agv", "agw agx" },
        { "agl", "ahk ahl ahm ahn aho" }, { "ahu", "ahv ahw ahx ahy" }, { "ahz", "aia aib aic aid aie" },
        { "aig", "aih aii" }, { "ahe", "ahf ahg ahh" }, { "ajf", "ajg ajh aji ajj" },
        { "ajk", "ajl ajm ajn 긲 ajo" },
        { "aij", "aik ail aim ain aio aip aiq air ais ait aiu aiv aiw aix aiy aiz aja ajb ajc ajd aje" },
    };
    // Shown by the game when needed; hidden in the scene file.
    static readonly string Hidden = "agj agl ahd aig aij ajk ahu ajp ajq ait ais ajb ajf";

    /// <summary>
    /// Scene names map to builder methods, so `load road1` runs BuildRoad each time the scene
    /// loads.
    /// </summary>
    public static void Register()
    {
        EngineHost.RegisterScene("road1", BuildRoad);
        EngineHost.RegisterScene("garage", BuildGarage);
    }

    /// <summary>
    /// The child starts at its parent's origin, so a trigger made this way shares its car's world
    /// position.
    /// </summary>
    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.transform.localPosition = Vector3.zero;
        return child;
    }

    /// <summary>
    /// Every bike has the same child objects; the near-miss effect starts off, and the body
    /// object's active state marks whether the bike is crashed.
    /// </summary>
    static GameObject Bike(string name, float maxSpeed)
    {
        GameObject bike = new GameObject(name);
        bike.layer = GameManager.CAR_PLAYER_LAYER;
        RoarCar car = bike.AddComponent<RoarCar>();
        car.maxSpeed = maxSpeed;
        car.bodyObject = Child(bike, "body");
        car.cameraObject = Child(bike, "camera");
        car.cameraObject.AddComponent<Camera>();
        car.nearMissEffect = Child(bike, "nearMissEffect");
        car.nearMissEffect.SetActive(false);
        car.nameLabel = Child(bike, "rider").AddComponent<UILabel>();
        car.hornSound = Child(bike, "horn").AddComponent<AudioSource>();
        return bike;
    }

    /// <summary>
    /// The car itself carries CarAI and no Collider, while the child trigger carries the Collider
    /// on INTERACT_LAYER; Contacts treats the two objects differently.
    /// </summary>
    static GameObject TrafficCar(string name, float speed)
    {
        GameObject car = new GameObject(name);
        car.layer = GameManager.CAR_AI_LAYER;
        car.AddComponent<CarAI>().speed = speed;
        GameObject trigger = Child(car, "nearMissTrigger");
        trigger.layer = GameManager.INTERACT_LAYER;
        trigger.AddComponent<Collider>();
        return car;
    }

    static GameObject Prefab(GameObject obj)
    {
        EngineHost.MakePrefab(obj);
        return obj;
    }

    /// <summary>
    /// Registers four bike prefabs named moto1 to moto4, with top speeds 180, 190, 200 and 210.
    /// Both scenes call this, so each builds its own repository.
    /// </summary>
    static void Repository()
    {
        CarRepository repository = new GameObject("CarRepository").AddComponent<CarRepository>();
        for (int i = 1; i <= 4; i++)
        {
            CarEntry entry = new CarEntry();
            entry.귤 = "moto" + i;
            entry.prefab = Prefab(Bike("moto" + i, 170f + 10f * i));
            repository.ace.Add(entry);
        }
    }

    static AudioSource Sound(GameObject parent, string name)
    {
        return Child(parent, name).AddComponent<AudioSource>();
    }

    static void BuildRoad()
    {
        GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
        // Four road segments placed at z -100, 0, 100 and 200.
        manager.roadSegments = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            GameObject segment = new GameObject("road" + i);
            segment.layer = GameManager.ROAD_LAYER;
            segment.transform.position = new Vector3(0f, 0f, StartZ + 100f * i);
            manager.roadSegments[i] = segment.transform;
        }
        manager.roadPositions = new List<float>(Lanes);
        manager.trafficRoot = new GameObject("traffic");
        for (int i = 0; i < 12; i++)
        {
            // Twelve traffic cars whose speeds cycle through 50, 60, 70 and 80, all parented to
            // trafficRoot so one SetActive switches them together.
            TrafficCar("car" + i, 50f + 10f * (i % 4)).transform.parent = manager.trafficRoot.transform;
        }
        // Off until a solo race turns it on.
        manager.trafficRoot.SetActive(false);
        // The scene's own bike rides in the menu (Demo) mode.
        GameObject demoBike = Bike("demoBike", 200f);
        demoBike.transform.position = new Vector3(Lanes[2], 0f, StartZ);
        manager.myRoarCar = demoBike.GetComponent<RoarCar>();
        // The camera follows the demo bike until a race replaces myRoarCar.
        manager.cameraObj = manager.myRoarCar.cameraObject;
        manager.carRagdollObj = new GameObject("ragdoll");
        manager.carRagdollObj.AddComponent<Rigidbody>();
        manager.crashEffectObj = new GameObject("crashEffect");
        manager.crashEffectObj.SetActive(false);
        GameObject sounds = new GameObject("sounds");
        manager.elimSound = Sound(sounds, "elim");
        manager.hitSound = Sound(sounds, "hit");
        manager.bumpSound = Sound(sounds, "bump");
        manager.nearMissSound = Sound(sounds, "nearMiss");
        manager.explosionClip = new AudioClip();
        manager.explosionClip.name = "explosion";
        // The finish object sits at FinishZ, and its child line on POINT_LAYER is what Contacts
        // treats as the finish.
        manager.multiplayerUI = new GameObject("finish");
        manager.multiplayerUI.transform.position = new Vector3(0f, 0f, FinishZ);
        GameObject line = Child(manager.multiplayerUI, "finishLine");
        line.layer = GameManager.POINT_LAYER;
        line.AddComponent<Collider>();

        Repository();
        CarRepoMultiplayerAI trafficRepository = new GameObject("CarRepoMultiplayerAI").AddComponent<CarRepoMultiplayerAI>();
        for (int i = 0; i < 3; i++)
        {
            // Three traffic prefabs with speeds 60, 70 and 80 for online races.
            trafficRepository.cars.Add(Prefab(TrafficCar("trafficModel" + i, 60f + 10f * i)));
        }

        // Three one-triangle trees at x 8 and z 0, 50 and 100, each with its own mesh, placed
        // under the MeshCombiner's object.
        GameObject scenery = new GameObject("scenery");
        scenery.AddComponent<MeshCombiner>();
        for (int i = 0; i < 3; i++)
        {
            Mesh mesh = new Mesh();
            mesh.vertices = new Vector3[] { Vector3.zero, new Vector3(1f, 0f, 0f), new Vector3(0f, 2f, 0f) };
            mesh.triangles = new int[] { 0, 1, 2 };
            GameObject tree = Child(scenery, "tree" + i);
            tree.transform.localPosition = new Vector3(8f, 0f, 50f * i);
            tree.AddComponent<MeshFilter>().sharedMesh = mesh;
            tree.AddComponent<MeshRenderer>();
        }

        BuildGui();
    }

    /// <summary>
    /// Two passes are needed: every widget must exist before any can be parented under its panel.
    /// </summary>
    static void BuildGui()
    {
        GameObject root = new GameObject("GUI");
        GuiInGame gui = root.AddComponent<GuiInGame>();
        Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
        FieldInfo[] fields = typeof(GuiInGame).GetFields(BindingFlags.Public | BindingFlags.Instance);
        foreach (FieldInfo field in fields)
        {
            // Each public field of GuiInGame gets an object named after the field, holding either
            // the object itself or a new component of the field's type.
            GameObject widget = new GameObject(field.Name);
            objects[field.Name] = widget;
            if (field.FieldType == typeof(GameObject))
            {
                field.SetValue(gui, widget);
            }
            else
            {
                field.SetValue(gui, widget.AddComponent(field.FieldType));
            }
            // Every widget gets a GuiEventForwarder, which is on the object that receives the
            // OnPress message sent by Program.Touch.
            widget.AddComponent<GuiEventForwarder>();
        }
        foreach (FieldInfo field in fields)
        {
            GameObject widget = objects[field.Name];
            // Each widget starts on the root; if it is listed under a panel, it is moved there,
            // and a name listed under several panels ends under the last one matched.
            widget.transform.parent = root.transform;
            foreach (KeyValuePair<string, string> panel in Panels)
            {
                if (panel.Value.Split(' ').Contains(field.Name))
                {
                    widget.transform.parent = objects[panel.Key].transform;
                }
            }
            // Deactivating a panel hides its children too, because activeInHierarchy follows the
            // parent chain.
            if (Hidden.Split(' ').Contains(field.Name))
            {
                widget.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The garage holds only the repository and a GarageManager with an empty car holder.
    /// </summary>
    static void BuildGarage()
    {
        Repository();
        GameObject holder = new GameObject("carHolder");
        new GameObject("GarageManager").AddComponent<GarageManager>().carHolder = holder.transform;
    }

    // Physics' part: contacts that began this frame, each reported once until the two part.
    static readonly HashSet<GameObject> Touching = new HashSet<GameObject>();

    /// <summary>
    /// Contacts run after the engine step, so they see the positions from this frame's movement.
    /// </summary>
    public static void Frame()
    {
        EngineHost.Step();
        Contacts();
    }

    /// <summary>
    /// Runs seconds times 60 frames, rounded, the same count as Program's `run`.
    /// </summary>
    public static void Run(float seconds)
    {
        for (int i = 0; i < Mathf.RoundToInt(seconds * 60f); i++)
        {
            Frame();
        }
    }

    /// <summary>
    /// Only the player's bike is checked against other objects; traffic never touches traffic.
    /// Objects on none of the three kinds are skipped and never enter Touching.
    /// </summary>
    static void Contacts()
    {
        GameManager manager = GameManager.Instance;
        // Nothing is checked while the bike's body is inactive, so a crashed bike cannot hit
        // traffic or cross the finish.
        if (null == manager || null == manager.myRoarCar || !manager.myRoarCar.bodyObject.activeInHierarchy)
        {
            return;
        }
        RoarCar bike = manager.myRoarCar;
        Vector3 at = bike.transform.position;
        // The loop runs over a copy because message handlers may create or destroy scene objects
        // during it.
        foreach (GameObject obj in new List<GameObject>(EngineHost.SceneObjects))
        {
            // `!obj` also skips objects that have been destroyed since the copy was taken.
            if (!obj || !obj.activeInHierarchy)
            {
                continue;
            }
            CarAI car = obj.GetComponent<CarAI>();
            Collider trigger = obj.GetComponent<Collider>();
            float dz = obj.transform.position.z - at.z;
            float dx = Mathf.Abs(obj.transform.position.x - at.x);
            bool near;
            if (null != car)
            {
                // A hit needs the car within 2 units along the road and 1.2 units sideways, that
                // is, in the same lane.
                near = Mathf.Abs(dz) < 2f && dx < 1.2f;
                if (near && !Touching.Contains(obj))
                {
                    // The impact is the closing speed converted to units: a bike at 200 behind a
                    // car at 60 gives 140 * SPEED_TO_UNITS along z. The car receives the opposite
                    // vector.
                    Vector3 impact = new Vector3(0f, 0f, (bike.currSpeed - car.speed) * RoarCar.SPEED_TO_UNITS);
                    bike.gameObject.SendMessage("OnCollisionEnter", new Collision(obj, impact));
                    obj.SendMessage("OnCollisionEnter", new Collision(bike.gameObject, -impact));
                }
            }
            else if (null != trigger && obj.layer == GameManager.INTERACT_LAYER)
            {
                // A near miss needs 1.2 to 3.5 units sideways, so a car one lane over (3 units)
                // counts and one in the same lane does not.
                near = Mathf.Abs(dz) < 1.5f && dx >= 1.2f && dx < 3.5f;
                if (near && !Touching.Contains(obj))
                {
                    bike.gameObject.SendMessage("OnTriggerEnter", trigger);
                }
            }
            else if (null != trigger && obj.layer == GameManager.POINT_LAYER)
            {
                // The finish fires from the frame the bike reaches or passes FinishZ, and stays
                // touching from then on, so it fires once.
                near = dz <= 0f;
                if (near && !Touching.Contains(obj))
                {
                    bike.gameObject.SendMessage("OnTriggerEnter", trigger);
                }
            }
            else
            {
                continue;
            }
            // Objects leave Touching once apart, so the same car can be hit or passed again later.
            if (near)
            {
                Touching.Add(obj);
            }
            else
            {
                Touching.Remove(obj);
            }
        }
    }
}
