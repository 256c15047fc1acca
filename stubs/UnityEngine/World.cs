// Stand-in for Unity's player loop (object lists, messages, coroutines, destruction, scene switching, cloning), written for running the game's code without Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class World
    {
        private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly List<MonoBehaviour> deferred = new List<MonoBehaviour>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static int buildDepth;

        internal static string pendingScene;
        internal static AsyncOperation pendingOperation;

        internal static bool IsEngineBase(Type t) => t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);

        // Awake and activation

        internal static void TryAwake(MonoBehaviour b)
        {
            if (b.awoken || b.isDestroyed || b.gameObject.isPrefab || !b.gameObject.activeInHierarchy)
            {
                return;
            }
            if (buildDepth > 0)
            {
                if (!deferred.Contains(b))
                {
                    deferred.Add(b);
                }
                return;
            }
            b.awoken = true;
            CallMessage(b, "Awake");
        }

        internal static void BeginBuild() => buildDepth++;

        internal static void EndBuild()
        {
            buildDepth--;
            if (buildDepth > 0)
            {
                return;
            }
            buildDepth = 0;
            while (deferred.Count > 0)
            {
                MonoBehaviour[] batch = deferred.ToArray();
                deferred.Clear();
                foreach (MonoBehaviour b in batch)
                {
                    TryAwake(b);
                }
            }
        }

        /// <summary>
        /// Activation changes here only wake behaviours or stop their coroutines, and no OnEnable
        /// or OnDisable message is sent. Unity sends OnEnable and OnDisable when a behaviour's
        /// object is activated or deactivated.
        /// </summary>
        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            bool isActive = go.activeInHierarchy;
            if (isActive && !wasActive)
            {
                foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>(false))
                {
                    TryAwake(b);
                }
            }
            else if (!isActive && wasActive)
            {
                foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    StopAll(b);
                }
            }
        }

        internal static void MakePrefab(GameObject root)
        {
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.isPrefab = true;
                foreach (Component c in t.gameObject.components)
                {
                    Unregister(c);
                }
            }
        }

        // Messages

        // As in Unity, an exception in a message is logged and the frame goes on.
        private static object Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
                return null;
            }
        }

        private static void LogException(Exception e)
        {
            EngineHost.Log.Add("exception " + e.GetType().Name + ": " + e.Message);
        }

        private static MethodInfo FindMessage(Type type, string name)
        {
            MethodInfo found;
            if (messages.TryGetValue((type, name), out found))
            {
                return found;
            }
            for (Type t = type; t != null && !IsEngineBase(t) && found == null; t = t.BaseType)
            {
                found = t.GetMethod(name, Declared, null, Type.EmptyTypes, null);
            }
            messages[(type, name)] = found;
            return found;
        }

        internal static void CallMessage(MonoBehaviour b, string name)
        {
            MethodInfo m = FindMessage(b.GetType(), name);
            if (m == null)
            {
                return;
            }
            IEnumerator routine = Invoke(m, b, null) as IEnumerator;
            if (routine != null && name == "Start")
            {
                b.StartCoroutine(routine);
            }
        }

        private static bool Accepts(Type type, object value) => value == null ? !type.IsValueType || Nullable.GetUnderlyingType(type) != null : type.IsInstanceOfType(value);

        internal static void SendTo(Component c, string name, object value)
        {
            if (!(c is MonoBehaviour))
            {
                return;
            }
            MethodInfo fallback = null;
            for (Type t = c.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Declared))
                {
                    if (m.Name != name)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && Accepts(ps[0].ParameterType, value))
                    {
                        Invoke(m, c, new object[] { value });
                        return;
                    }
                    if (ps.Length == 0 && fallback == null)
                    {
                        fallback = m;
                    }
                }
            }
            if (fallback != null)
            {
                Invoke(fallback, c, null);
            }
        }

        // Coroutines

        internal static void Advance(Coroutine co)
        {
            while (!co.finished)
            {
                MonoBehaviour owner = co.owner;
                if (owner.isDestroyed || !owner.gameObject.activeInHierarchy)
                {
                    Stop(co);
                    return;
                }
                bool more;
                try
                {
                    more = co.routine.MoveNext();
                }
                catch (Exception e)
                {
                    LogException(e);
                    Stop(co);
                    return;
                }
                if (!more)
                {
                    Complete(co);
                    return;
                }
                object current = co.routine.Current;
                if (current is IEnumerator)
                {
                    current = owner.StartCoroutine((IEnumerator)current);
                }
                co.waitingOn = current;
                co.yieldFrame = Time.frameCount;
                if (current is WaitForSeconds)
                {
                    co.resumeTime = Time.now + ((WaitForSeconds)current).seconds;
                }
                Coroutine inner = current as Coroutine;
                if (inner == null || !inner.finished)
                {
                    return;
                }
            }
        }

        internal static void Stop(Coroutine co)
        {
            co.finished = true;
            co.waitingOn = null;
            coroutines.Remove(co);
        }

        internal static void StopAll(MonoBehaviour b)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner == b)
                {
                    Stop(co);
                }
            }
        }

        private static void Complete(Coroutine co)
        {
            Stop(co);
            foreach (Coroutine waiter in coroutines.ToArray())
            {
                if (ReferenceEquals(waiter.waitingOn, co))
                {
                    Advance(waiter);
                }
            }
        }

        private static bool Ready(Coroutine co)
        {
            object w = co.waitingOn;
            if (w is WaitForEndOfFrame)
            {
                return false;
            }
            if (w is WaitForSeconds)
            {
                return Time.now >= co.resumeTime - 1e-6 && Time.frameCount > co.yieldFrame;
            }
            if (w is Coroutine)
            {
                return ((Coroutine)w).finished;
            }
            if (w is AsyncOperation)
            {
                return ((AsyncOperation)w).isDone;
            }
            return Time.frameCount > co.yieldFrame;
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.finished || (co.waitingOn is WaitForEndOfFrame) != endOfFrame)
                {
                    continue;
                }
                if (co.owner.isDestroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    Stop(co);
                }
                else if (endOfFrame || Ready(co))
                {
                    Advance(co);
                }
            }
        }

        // Destruction

        internal static void QueueDestroy(Object obj)
        {
            if (!destroyQueue.Contains(obj))
            {
                destroyQueue.Add(obj);
            }
        }

        private static void ApplyDestroys()
        {
            for (int round = 0; destroyQueue.Count > 0 && round < 100; round++)
            {
                Object[] batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object obj in batch)
                {
                    if (obj is GameObject)
                    {
                        DestroyGameObject((GameObject)obj);
                    }
                    else if (obj is Component)
                    {
                        DestroyComponent((Component)obj);
                    }
                    else
                    {
                        obj.isDestroyed = true;
                    }
                }
            }
        }

        private static void Forget(Component c)
        {
            c.isDestroyed = true;
            Unregister(c);
        }

        private static void Unregister(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null)
            {
                behaviours.Remove(b);
                deferred.Remove(b);
                StopAll(b);
            }
        }

        internal static void DestroyGameObject(GameObject go)
        {
            if (go.isDestroyed)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && b.awoken && !b.isDestroyed)
                {
                    CallMessage(b, "OnDestroy");
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyGameObject(child.gameObject);
            }
            foreach (Component c in go.components)
            {
                Forget(c);
            }
            go.isDestroyed = true;
            go.transform.DetachRaw();
            objects.Remove(go);
        }

        private static void DestroyComponent(Component c)
        {
            if (c.isDestroyed || c is Transform)
            {
                return;
            }
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null && b.awoken)
            {
                CallMessage(b, "OnDestroy");
            }
            Forget(c);
            c.gameObject.components.Remove(c);
        }

        // Scenes

        internal static void RegisterScene(string name, Action build) => scenes[name] = build;

        internal static Action CheckScene(string name)
        {
            Action build;
            if (name == null || !scenes.TryGetValue(name, out build))
            {
                throw new ArgumentException("Scene '" + name + "' is not registered with EngineHost.RegisterScene.");
            }
            return build;
        }

        /// <summary>
        /// Every root object that is not a prefab is destroyed, unlike Unity, which keeps objects
        /// marked with DontDestroyOnLoad across a load.
        /// </summary>
        internal static void SwitchScene(string name)
        {
            Action build = CheckScene(name);
            pendingScene = null;
            pendingOperation = null;
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.isPrefab && !go.isDestroyed && go.transform.parent == null)
                {
                    DestroyGameObject(go);
                }
            }
            Application.loadedLevelName = name;
            BeginBuild();
            try
            {
                build();
            }
            finally
            {
                EndBuild();
            }
        }

        private static void ApplyPendingScene(bool startOfFrame)
        {
            if (pendingScene == null)
            {
                return;
            }
            AsyncOperation op = pendingOperation;
            if (op == null)
            {
                SwitchScene(pendingScene);
            }
            else if (startOfFrame && op.steps >= 3)
            {
                SwitchScene(pendingScene);
                op.progress = 1f;
                op.isDone = true;
            }
            else if (startOfFrame)
            {
                op.steps++;
                op.progress = op.steps >= 3 ? 0.9f : 0.3f * op.steps;
            }
        }

        // Frame

        private static bool CanRun(MonoBehaviour b) => b.awoken && b.enabled && !b.isDestroyed && !b.gameObject.isPrefab && b.gameObject.activeInHierarchy;

        /// <summary>
        /// A frame here sends only Start and Update to behaviours before resuming coroutines.
        /// Unlike Unity, it never sends FixedUpdate or LateUpdate.
        /// </summary>
        internal static void Step()
        {
            try
            {
                ApplyPendingScene(true);
                Time.Advance();
                MonoBehaviour[] snapshot = behaviours.ToArray();
                foreach (MonoBehaviour b in snapshot)
                {
                    if (!b.started && CanRun(b))
                    {
                        b.started = true;
                        CallMessage(b, "Start");
                    }
                }
                foreach (MonoBehaviour b in snapshot)
                {
                    if (b.started && CanRun(b))
                    {
                        CallMessage(b, "Update");
                    }
                }
                ResumeCoroutines(false);
                ResumeCoroutines(true);
                ApplyDestroys();
                ApplyPendingScene(false);
            }
            finally
            {
                Input.ClearEdges();
            }
        }

        internal static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                try
                {
                    if (go.transform.parent == null)
                    {
                        DestroyGameObject(go);
                    }
                }
                catch (Exception)
                {
                    // Reset must finish even when an OnDestroy fails.
                }
            }
            foreach (GameObject go in objects)
            {
                go.isDestroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            deferred.Clear();
            buildDepth = 0;
            pendingScene = null;
            pendingOperation = null;
        }
    }

    internal static class Cloner
    {
        private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            if (map == null)
            {
                map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            }
            List<GameObject> created = new List<GameObject>();
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CopyNode(source, null, map, created, pairs);
            root.name = source.name + "(Clone)";
            root.transform.localPosition = source.transform.position;
            root.transform.localRotation = source.transform.rotation;
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            foreach (GameObject go in created)
            {
                foreach (MonoBehaviour b in Behaviours(go))
                {
                    World.behaviours.Add(b);
                }
            }
            foreach (GameObject go in created)
            {
                foreach (MonoBehaviour b in Behaviours(go))
                {
                    World.TryAwake(b);
                }
            }
            return root;
        }

        private static MonoBehaviour[] Behaviours(GameObject go)
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour)
                {
                    list.Add((MonoBehaviour)c);
                }
            }
            return list.ToArray();
        }

        private static GameObject CopyNode(GameObject src, GameObject parentCopy, Dictionary<Object, Object> map, List<GameObject> created, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject copy = new GameObject(src.name);
            copy.layer = src.layer;
            copy.SetActiveRaw(src.activeSelf);
            Transform st = src.transform;
            Transform ct = copy.transform;
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.localScale = st.localScale;
            if (parentCopy != null)
            {
                ct.AttachRaw(parentCopy.transform);
            }
            map[src] = copy;
            map[st] = ct;
            created.Add(copy);
            foreach (Component c in src.components)
            {
                if (c is Transform || c.isDestroyed)
                {
                    continue;
                }
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(cc);
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (Transform child in st.children)
            {
                CopyNode(child.gameObject, copy, map, created, pairs);
            }
            return copy;
        }

        private static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour)
            {
                ((Behaviour)dst).enabled = ((Behaviour)src).enabled;
            }
            for (Type t = src.GetType(); t != null && !World.IsEngineBase(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    // A public field of a type Unity cannot serialize, such as a Dictionary, is
                    // copied here by reference. Unity's Instantiate leaves such a field as the
                    // clone's own initialiser set it.
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                    {
                        f.SetValue(dst, Remap(f.GetValue(src), map));
                    }
                }
            }
        }

        /// <summary>
        /// Only Unity objects and arrays or lists of them are remapped. Any other reference value,
        /// such as a serializable class instance or a list of numbers, ends up shared between
        /// source and clone, whereas Unity's Instantiate gives the clone its own copy.
        /// </summary>
        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object obj = value as Object;
            if ((object)obj != null)
            {
                Object copy;
                return map.TryGetValue(obj, out copy) ? copy : obj;
            }
            Array array = value as Array;
            if (array != null && array.Rank == 1 && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
            {
                Array result = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    result.SetValue(Remap(array.GetValue(i), map), i);
                }
                return result;
            }
            Type type = value == null ? null : value.GetType();
            if (type != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)
                && typeof(Object).IsAssignableFrom(type.GetGenericArguments()[0]))
            {
                IList result = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    result.Add(Remap(item, map));
                }
                return result;
            }
            return value;
        }
    }
}
