// Stand-in for Unity (UnityEngine): the player loop Unity runs (scene load, Awake/Start/Update, coroutines,
// trigger enters, end-of-frame destroys) and the host part a program uses to drive it: load a scene, step
// frames, press and tap, register placeholder prefabs. Not Unity's code; no rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        public static readonly List<string> Log = new List<string>();
        public static bool Echo;
        public static bool Playing { get; internal set; }
        internal static bool loading;
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();

        public static void Reset()
        {
            foreach (GameObject g in Scene.all.ToList()) { g.destroyed = true; g.components.ForEach(c => c.destroyed = true); }
            Scene.all.Clear(); Scene.destroyQueue.Clear(); Scene.overlaps.Clear();
            scenes.Clear(); resources.Clear(); Log.Clear();
            Playing = false; SceneManager.active = ""; SceneManager.pending = null;
            Time.time = 0; Time.deltaTime = 0; Time.frameCount = 0;
            Input.Clear();
            Screen.width = 1920; Screen.height = 1080;
            Application.platform = RuntimePlatform.LinuxPlayer;
        }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        public static void RegisterAsset(string path, Object asset) => resources[path] = asset;
        public static GameObject RegisterPrefab(string path, GameObject root)
        {
            root.isAsset = true;
            resources[path] = root;
            return root;
        }

        public static void LoadScene(string name) => Scene.Load(name);

        public static void Step(float dt = 1f / 30f) => Scene.Frame(dt);
        public static void Run(float seconds, float dt = 1f / 30f)
        {
            for (float t = 0; t < seconds - 1e-4f; t += dt) Step(dt);
        }

        public static void Press(Vector2 position) { Input.mouse = position; Input.held = true; }
        public static void Move(Vector2 position) => Input.mouse = position;
        public static void Release() => Input.held = false;
        public static void Tap(Vector2 position) { Press(position); Step(); Release(); Step(); }
        public static void SetTouches(params Touch[] touches) => Input.touchList = touches;
        public static void SetAcceleration(Vector3 value) => Input.accel = value;
        public static void SetGyro(Vector3 rotationRateUnbiased) => Input.gyro.rate = rotationRateUnbiased;

        public static void Pause(bool paused) => Scene.Broadcast("OnApplicationPause", paused);
        /// <summary>
        /// Only OnApplicationQuit is sent here, and every object stays alive afterwards. When Unity
        /// quits, it goes on to call OnDisable and OnDestroy on the scene's scripts.
        /// </summary>
        public static void Quit() => Scene.Broadcast("OnApplicationQuit");
    }

    internal static class Scene
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static HashSet<(Collider, Collider)> overlaps = new HashSet<(Collider, Collider)>();

        internal static IEnumerable<GameObject> Objects() => all.Where(g => g.InScene).ToList();
        static List<MonoBehaviour> Behaviours() => Objects().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        static readonly Dictionary<(Type, string, int), MethodInfo> messages = new Dictionary<(Type, string, int), MethodInfo>();

        /// The script's own message method (Awake, Update, ...), looked up once a type and kept.
        static MethodInfo Message(Type type, string method, int arguments)
        {
            if (messages.TryGetValue((type, method, arguments), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == arguments);
            return messages[(type, method, arguments)] = found;
        }

        internal static void Invoke(MonoBehaviour m, string method, params object[] args)
        {
            MethodInfo mi = Message(m.GetType(), method, args.Length);
            if (mi == null) return;
            try { mi.Invoke(m, args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + "\n" + e.InnerException.StackTrace); }
        }

        internal static void Broadcast(string method, params object[] args)
        {
            foreach (MonoBehaviour m in Behaviours()) if (m.awoken && m.go.activeInHierarchy) Invoke(m, method, args);
        }

        internal static void Awake(MonoBehaviour m)
        {
            if (Host.loading || !Host.Playing || m.awoken || !m.go.InScene || !m.go.activeInHierarchy) return;
            m.awoken = true;
            Invoke(m, "Awake");
        }

        internal static void Sync(GameObject g)
        {
            foreach (Behaviour b in g.GetComponentsInChildren<Behaviour>(true)) b.Sync();
        }

        internal static void AwakeNewlyActive(GameObject g)
        {
            foreach (MonoBehaviour m in g.GetComponentsInChildren<MonoBehaviour>()) Awake(m);
        }

        internal static void Load(string name)
        {
            if (!Host.scenes.TryGetValue(name, out Action build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded"); return; }
            foreach (GameObject g in Objects().Where(g => g.transform.parent == null)) DestroyNow(g);
            overlaps.Clear();
            SceneManager.active = name;
            Host.Playing = true;
            Host.loading = true;
            try { build(); } finally { Host.loading = false; }
            foreach (MonoBehaviour m in Behaviours()) Awake(m);
            foreach (GameObject g in Objects().Where(g => g.transform.parent == null)) Sync(g);
        }

        internal static void Frame(float dt)
        {
            Time.deltaTime = dt;
            Time.time += dt;
            Time.frameCount++;
            Input.BeginFrame();
            List<MonoBehaviour> fresh;
            while ((fresh = Behaviours().Where(m => m.awoken && !m.started && m.isActiveAndEnabled).ToList()).Count > 0)
                foreach (MonoBehaviour m in fresh)
                    if (!m.destroyed && !m.started && m.isActiveAndEnabled) { m.started = true; Invoke(m, "Start"); }
            foreach (MonoBehaviour m in Behaviours())
                if (m.started && !m.destroyed && m.isActiveAndEnabled) Invoke(m, "Update");
            foreach (GameObject g in Objects())
                if (g.activeInHierarchy) foreach (var t in g.components.OfType<ITicking>().ToList()) t.Tick(dt);
            foreach (MonoBehaviour m in Behaviours())
            {
                if (!m.go.activeInHierarchy) { m.coroutines.Clear(); continue; }
                foreach (Coroutine c in m.coroutines.ToList()) if (!m.destroyed && Ready(c)) Step(m, c);
            }
            // In this stub, trigger checks run after Update and coroutines. Unity's physics step,
            // with its OnTriggerEnter calls, comes before Update in a frame. Unity also sends
            // OnTriggerStay and OnTriggerExit, which are never sent here.
            Triggers();
            foreach (Object o in destroyQueue.ToList()) DestroyNow(o);
            destroyQueue.Clear();
            SceneManager.Activate();
        }

        static bool Ready(Coroutine c)
        {
            if (c.frame == Time.frameCount) return false;
            switch (c.waiting)
            {
                case float at: return Time.time >= at - 1e-5f;
                case WaitUntil w: return w.predicate();
                case Coroutine inner: return inner.done;
                default: return true;
            }
        }

        internal static void Step(MonoBehaviour owner, Coroutine c)
        {
            c.frame = Time.frameCount;
            while (c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); c.stack.Clear(); break; }
                if (!more) { c.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.waiting = y is WaitForSeconds w ? Time.time + w.seconds : y;
                return;
            }
            c.done = true;
            owner.coroutines.Remove(c);
        }

        static void Triggers()
        {
            var colliders = Objects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // Overlap is tested on axis-aligned bounds alone and needs no Rigidbody. Unity
                    // reports a trigger contact only when at least one of the two objects has a
                    // Rigidbody.
                    if (a.go == b.go || !(a.isTrigger || b.isTrigger) || !a.bounds.Intersects(b.bounds)) continue;
                    now.Add((a, b));
                    if (overlaps.Contains((a, b))) continue;
                    foreach (MonoBehaviour m in a.go.GetComponents<MonoBehaviour>()) if (m.awoken) Invoke(m, "OnTriggerEnter", b);
                    foreach (MonoBehaviour m in b.go.GetComponents<MonoBehaviour>()) if (m.awoken) Invoke(m, "OnTriggerEnter", a);
                }
            overlaps = now;
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (Transform t in g.transform.SelfAndDescendants().Reverse().ToList())
                {
                    foreach (Component c in t.go.components.ToList())
                    {
                        // No OnDisable comes before OnDestroy here. Unity disables each active,
                        // enabled script before destroying it.
                        if (c is MonoBehaviour m && m.awoken) Invoke(m, "OnDestroy");
                        c.destroyed = true;
                    }
                    t.go.destroyed = true;
                    all.Remove(t.go);
                }
                g.transform.parent_?.children.Remove(g.transform);
            }
            else if (o is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour m && m.awoken) Invoke(m, "OnDestroy");
                c.destroyed = true;
                c.go.components.Remove(c);
            }
            else o.destroyed = true;
        }

        internal static Object Copy(Object original, Transform parent, (Vector3 pos, Quaternion rot)? place)
        {
            GameObject source = original is Component comp ? comp.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform)) Serializer.CopyFields(from, (Component)pair.Value, map);
            if (parent != null) clone.transform.SetParent(parent, false);
            if (place.HasValue) { clone.transform.position = place.Value.pos; clone.transform.rotation = place.Value.rot; }
            AwakeNewlyActive(clone);
            Sync(clone);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            Transform st = source.transform;
            var g = st is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            g.tag = source.tag; g.layer = source.layer; g.activeSelf_ = source.activeSelf_;
            g.transform.localPosition = st.localPosition; g.transform.localRotation = st.localRotation; g.transform.localScale = st.localScale;
            if (st is RectTransform sr) ((RectTransform)g.transform).sizeDelta = sr.sizeDelta;
            map[source] = g; map[st] = g.transform;
            foreach (Component c in source.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType());
                copy.gameObject = g;
                g.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in st.children) CloneTree(child.go, map).transform.SetParent(g.transform, false);
            return g;
        }
    }

    internal interface ITicking { void Tick(float dt); }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed values that change only when a program assigns them; Unity reports the
        /// real window or display size.
        /// </summary>
        public static int width = 1920, height = 1080;
    }

    public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate = -1;
        public static bool IsPlaying(Object o) => Host.Playing;
    }

    public static class Debug
    {
        public static void Log(object message) => Write(message?.ToString() ?? "Null");
        public static void LogError(object message) => Write(message?.ToString() ?? "Null");
        static void Write(string line)
        {
            Host.Log.Add(line);
            if (Host.Echo) Console.WriteLine(line);
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    public sealed class Gyroscope
    {
        internal Vector3 rate;
        public bool enabled;
        public Vector3 rotationRateUnbiased => rate;
    }

    public static class Input
    {
        internal static Vector3 mouse;
        internal static bool held, wasHeld;
        static Vector3 lastMouse, moved;
        internal static Touch[] touchList = new Touch[0];
        internal static Vector3 accel;
        public static readonly Gyroscope gyro = new Gyroscope();
        static bool down, up;

        internal static void Clear()
        {
            mouse = lastMouse = moved = Vector3.zero; held = wasHeld = down = up = false;
            touchList = new Touch[0]; accel = Vector3.zero;
            gyro.rate = Vector3.zero; gyro.enabled = false;
        }

        internal static void BeginFrame()
        {
            down = held && !wasHeld;
            up = !held && wasHeld;
            wasHeld = held;
            moved = mouse - lastMouse;
            lastMouse = mouse;
        }

        public static Vector3 mousePosition => mouse;
        /// <summary>
        /// Only button 0 is modelled, so buttons 1 and 2 always read false here. Unity reports the
        /// right and middle mouse buttons for them.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        /// <summary>
        /// Only the simulated mouse button counts here; Unity's anyKey also covers keyboard keys.
        /// </summary>
        public static bool anyKey => held;
        public static bool anyKeyDown => down;
        /// "Mouse X" and "Mouse Y": the mouse's movement in this frame, in pixels times Unity's default sensitivity 0.1.
        public static float GetAxis(string axisName) => axisName == "Mouse X" ? moved.x * 0.1f : axisName == "Mouse Y" ? moved.y * 0.1f : 0;
        public static int touchCount => touchList.Length;
        public static Touch[] touches => touchList;
        public static Touch GetTouch(int index) => touchList[index];
        public static Vector3 acceleration => accel;
    }
}
