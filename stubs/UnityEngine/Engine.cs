// Stand-in for Unity's engine services (Time, Input, Application, PlayerPrefs, audio, physics bits, meshes), written for running the game's code without Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameLength = 1f / 60f;
        internal static double now;
        private static float scale = 1f;

        public static float time => (float)now;
        /// <summary>
        /// Each frame counts as a fixed 1/60 second scaled by timeScale, unlike Unity, where
        /// deltaTime is the measured time of the last frame.
        /// </summary>
        public static float deltaTime => FrameLength * scale;

        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0f ? 0f : value; }
        }

        public static int frameCount { get; internal set; }

        internal static void Advance()
        {
            now += (double)FrameLength * scale;
            frameCount++;
        }

        internal static void Reset()
        {
            now = 0.0;
            scale = 1f;
            frameCount = 0;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        H = 104,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        F1 = 282
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> released = new HashSet<KeyCode>();

        public static Vector3 acceleration { get; internal set; }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
        public static bool GetKeyUp(KeyCode key) => released.Contains(key);

        internal static void SetKey(KeyCode key, bool down)
        {
            if (down && held.Add(key))
            {
                pressed.Add(key);
            }
            else if (!down && held.Remove(key))
            {
                released.Add(key);
            }
        }

        internal static void ClearEdges()
        {
            pressed.Clear();
            released.Clear();
        }

        internal static void Reset()
        {
            held.Clear();
            ClearEdges();
            acceleration = Vector3.zero;
        }
    }

    public static class Application
    {
        // A 1x1 PNG, enough to stand for a screenshot.
        private const string BlankPng = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==";

        public static string loadedLevelName { get; internal set; } = "";

        public static string persistentDataPath { get; internal set; } = "";

        public static int targetFrameRate { get; set; } = -1;

        public static void LoadLevel(string name)
        {
            World.CheckScene(name);
            World.pendingScene = name;
            World.pendingOperation = null;
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            World.CheckScene(name);
            AsyncOperation op = new AsyncOperation();
            World.pendingScene = name;
            World.pendingOperation = op;
            return op;
        }

        /// <summary>
        /// Only sets a flag, unlike Unity, where Quit closes the player.
        /// </summary>
        public static void Quit() => EngineHost.QuitRequested = true;

        /// <summary>
        /// Writes the same blank image every time instead of the rendered screen that Unity
        /// captures.
        /// </summary>
        public static void CaptureScreenshot(string filename)
        {
            if (!string.IsNullOrEmpty(persistentDataPath))
            {
                File.WriteAllBytes(Path.Combine(persistentDataPath, filename), Convert.FromBase64String(BlankPng));
            }
            EngineHost.Log.Add("screenshot " + filename);
        }
    }

    public static class PlayerPrefs
    {
        private const string FileName = "playerprefs.txt";
        private static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        private static bool loaded;

        internal static void Unload()
        {
            values.Clear();
            loaded = false;
        }

        private static void EnsureLoaded()
        {
            if (loaded)
            {
                return;
            }
            loaded = true;
            values.Clear();
            string path = FilePath();
            if (path == null || !File.Exists(path))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                int tab = line.IndexOf('\t');
                if (tab >= 0)
                {
                    values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                }
            }
        }

        private static string FilePath()
        {
            string dir = Application.persistentDataPath;
            return string.IsNullOrEmpty(dir) ? null : Path.Combine(dir, FileName);
        }

        public static string GetString(string key) => GetString(key, "");

        public static string GetString(string key, string defaultValue)
        {
            EnsureLoaded();
            string value;
            return values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            EnsureLoaded();
            values[key] = value ?? "";
        }

        /// <summary>
        /// Writes a tab-separated text file, unlike Unity, which uses platform storage such as the
        /// Windows registry; with no data path nothing is written.
        /// </summary>
        public static void Save()
        {
            EnsureLoaded();
            string path = FilePath();
            if (path == null)
            {
                return;
            }
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in values)
            {
                sb.Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value)).Append('\n');
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, sb.ToString(), new UTF8Encoding(false));
        }

        private static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        private static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    i++;
                    c = s[i] == 't' ? '\t' : s[i] == 'n' ? '\n' : s[i] == 'r' ? '\r' : s[i];
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
    }

    public static class AudioListener
    {
        public static bool pause;
        public static float volume = 1f;

        internal static void Reset()
        {
            pause = false;
            volume = 1f;
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Only logs the object's name; no sound is played, unlike Unity.
        /// </summary>
        public void Play() => EngineHost.Log.Add("play " + gameObject.name);

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => EngineHost.Log.Add("clip " + (clip == null ? "null" : clip.name) + " at " + position);
    }

    public class Camera : Behaviour
    {
        public float farClipPlane = 1000f;
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// AddForce and AddTorque have empty bodies here, so no force or torque reaches the body,
        /// unlike Unity.
        /// </summary>
        public void AddForce(Vector3 f)
        {
        }

        public void AddTorque(float x, float y, float z)
        {
        }
    }

    public class Collider : Component
    {
    }

    public class Collision
    {
        public Collision(GameObject other, Vector3 relativeVelocity)
        {
            gameObject = other;
            this.relativeVelocity = relativeVelocity;
        }

        public GameObject gameObject { get; private set; }

        public Vector3 relativeVelocity { get; private set; }
    }

    public sealed class Mesh : Object
    {
        /// <summary>
        /// Plain fields hand out the stored arrays, so editing an element changes this mesh, unlike
        /// Unity, whose vertices and triangles getters return copies.
        /// </summary>
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];

        public int vertexCount => vertices == null ? 0 : vertices.Length;

        public void CombineMeshes(CombineInstance[] combine)
        {
            List<Vector3> verts = new List<Vector3>();
            List<int> tris = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                if (ci.mesh == null)
                {
                    continue;
                }
                int offset = verts.Count;
                foreach (Vector3 v in ci.mesh.vertices ?? new Vector3[0])
                {
                    verts.Add(ci.transform.MultiplyPoint3x4(v));
                }
                foreach (int t in ci.mesh.triangles ?? new int[0])
                {
                    tris.Add(t + offset);
                }
            }
            vertices = verts.ToArray();
            triangles = tris.ToArray();
        }

        internal override Object CloneAsset()
        {
            Mesh copy = (Mesh)base.CloneAsset();
            copy.vertices = vertices == null ? null : (Vector3[])vertices.Clone();
            copy.triangles = triangles == null ? null : (int[])triangles.Clone();
            return copy;
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public class MeshFilter : Component
    {
        [SerializeField]
        private Mesh meshData;

        /// <summary>
        /// Returns the same object as sharedMesh, unlike Unity, where reading mesh first gives the
        /// filter its own copy of the shared mesh.
        /// </summary>
        public Mesh mesh
        {
            get { return meshData; }
            set { meshData = value; }
        }

        public Mesh sharedMesh
        {
            get { return meshData; }
            set { meshData = value; }
        }
    }

    public class MeshRenderer : Component
    {
    }
}
