// Stand-in for the Unity editor/player host: lets a console program or a test drive frames, scenes, input and storage without Unity.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static List<string> Log { get; } = new List<string>();

        public static bool QuitRequested { get; set; }

        public static string DataPath
        {
            set
            {
                string path = string.IsNullOrEmpty(value) ? "" : Path.GetFullPath(value);
                if (path != "")
                {
                    Directory.CreateDirectory(path);
                }
                // Unity fixes Application.persistentDataPath per platform and gives it no setter;
                // this stub assigns it, after creating the directory.
                Application.persistentDataPath = path;
                PlayerPrefs.Unload();
            }
        }

        public static List<GameObject> SceneObjects
        {
            get
            {
                List<GameObject> list = new List<GameObject>();
                foreach (GameObject go in World.objects)
                {
                    if (!go.isPrefab && !go.isDestroyed)
                    {
                        list.Add(go);
                    }
                }
                return list;
            }
        }

        public static void RegisterScene(string name, Action build)
        {
            if (name == null || build == null)
            {
                throw new ArgumentNullException(name == null ? "name" : "build");
            }
            World.RegisterScene(name, build);
        }

        public static void LoadScene(string name) => World.SwitchScene(name);

        public static void Step() => World.Step();

        public static void SetKey(KeyCode key, bool held) => Input.SetKey(key, held);

        /// <summary>
        /// Input.acceleration is read-only in Unity; this stub assigns it directly.
        /// </summary>
        public static void SetAcceleration(Vector3 value) => Input.acceleration = value;

        public static void MakePrefab(GameObject root) => World.MakePrefab(root);

        public static void Reset()
        {
            World.Reset();
            Time.Reset();
            Input.Reset();
            AudioListener.Reset();
            Application.loadedLevelName = "";
            QuitRequested = false;
            Log.Clear();
        }
    }
}
