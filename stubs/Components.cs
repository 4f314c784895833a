// Stand-in for Unity (UnityEngine): the built-in components, assets and services the game scripts call
// (colliders and ray casts, camera, renderers, animator, audio, timeline, UI, NavMesh agent, Resources,
// PlayerPrefs, scenes) plus the cakeslice Outline Effect asset. Not Unity's code; no rendering.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteAlways : Attribute { }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public Bounds bounds => WorldBounds(transform, center, size);
        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);

        internal static Bounds WorldBounds(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
            for (int i = 0; i < 8; i++)
            {
                Vector3 p = t.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3(i % 2 * 2 - 1, i / 2 % 2 * 2 - 1, i / 4 * 2 - 1)));
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public class BoxCollider : Collider { }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
    }

    public static class Physics
    {
        /// <summary>
        /// Each collider is tested by its world axis-aligned bounding box, not its real shape. So a
        /// rotated box is hit across its whole enclosing box, unlike Unity, which hits the oriented
        /// box.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = default;
            float best = maxDistance;
            foreach (GameObject g in Scene.Objects())
            {
                if (!g.activeInHierarchy || (layerMask & (1 << g.layer)) == 0) continue;
                foreach (Collider c in g.GetComponents<Collider>())
                {
                    if (!c.enabled || !Enter(ray, c.bounds, out float t) || t > best) continue;
                    best = t;
                    hit = new RaycastHit { point = ray.origin + ray.direction * t, collider = c };
                }
            }
            return hit.collider != null;
        }

        static bool Enter(Ray r, Bounds b, out float t)
        {
            float near = 0, far = float.MaxValue;
            t = 0;
            for (int i = 0; i < 3; i++)
            {
                float o = i == 0 ? r.origin.x : i == 1 ? r.origin.y : r.origin.z;
                float d = i == 0 ? r.direction.x : i == 1 ? r.direction.y : r.direction.z;
                float lo = i == 0 ? b.min.x : i == 1 ? b.min.y : b.min.z, hi = i == 0 ? b.max.x : i == 1 ? b.max.y : b.max.z;
                if (Math.Abs(d) < 1e-8f) { if (o < lo || o > hi) return false; continue; }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            t = near;
            return near <= far && near > 0;
        }
    }

    /// <summary>An orthographic camera: a screen point becomes a ray along the camera's forward.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");
        public Ray ScreenPointToRay(Vector3 p)
        {
            float x = (p.x / Screen.width - 0.5f) * 2 * orthographicSize * Screen.width / Screen.height;
            float y = (p.y / Screen.height - 0.5f) * 2 * orthographicSize;
            return new Ray(transform.position + transform.right * x + transform.up * y, transform.forward);
        }

        /// Whether the bounds overlap the view box: the screen's rectangle along forward, from Unity's default near (0.3) to far (1000) plane.
        internal bool Sees(Bounds b)
        {
            float halfWidth = orthographicSize * Screen.width / Screen.height;
            Vector3[] axes = { transform.right, transform.up, transform.forward };
            float[] from = { -halfWidth, -orthographicSize, 0.3f }, to = { halfWidth, orthographicSize, 1000 };
            for (int a = 0; a < 3; a++)
            {
                Vector3 axis = axes[a], e = b.extents;
                float d = Vector3.Dot(b.center - transform.position, axis);
                float reach = Math.Abs(e.x * axis.x) + Math.Abs(e.y * axis.y) + Math.Abs(e.z * axis.z);
                if (d + reach < from[a] || d - reach > to[a]) return false;
            }
            return true;
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        internal Dictionary<string, float> floats = new Dictionary<string, float>();
        public Material(string name) => this.name = name;
        public Material(Material source) { name = source.name; color = source.color; floats = new Dictionary<string, float>(source.floats); }
        public void SetFloat(string property, float value) => floats[property] = value;
        public float GetFloat(string property) => floats.TryGetValue(property, out float v) ? v : 0;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        /// Seen by an enabled camera: computed from the scene, as Unity's renderer reports it after culling.
        public bool isVisible => enabled && go.activeInHierarchy && Object.FindObjectsOfType<Camera>().Any(c => c.enabled && c.Sees(bounds));
        public Vector3 size = Vector3.one;
        public Material sharedMaterial = new Material("Default-Material");
        bool ownMaterial;
        public Material material
        {
            get { if (!ownMaterial) { sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" }; ownMaterial = true; } return sharedMaterial; }
            set { sharedMaterial = value; ownMaterial = true; }
        }
        public Bounds bounds => Collider.WorldBounds(transform, Vector3.zero, size);
    }

    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer { public Color color = Color.white; }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Any parameter name is stored and read back, and triggers stay in the set once added. In
        /// Unity the Animator only uses parameters its controller declares, and it resets a trigger
        /// when a transition consumes it.
        /// </summary>
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public readonly HashSet<string> triggers = new HashSet<string>();
        public void SetInteger(string name, int value) => ints[name] = value;
        public int GetInteger(string name) => ints.TryGetValue(name, out int v) ? v : 0;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetTrigger(string name) => triggers.Add(name);
    }

    public class AudioClip : Object { public float length = 1; }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool playOnAwake = true;
        float startedAt = float.NegativeInfinity;
        bool live;
        public bool isPlaying => isActiveAndEnabled && clip != null && Time.time - startedAt < clip.length;
        public void Play() { if (isActiveAndEnabled) startedAt = Time.time; }

        /// Plays (with Play On Awake) each time it becomes active and enabled; stops when it no longer is.
        internal override void Sync()
        {
            bool now = isActiveAndEnabled;
            if (now && !live && playOnAwake) Play();
            if (!now) startedAt = float.NegativeInfinity;
            live = now;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) => this.text = text;
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            if (Host.resources.TryGetValue(path, out Object o)) return o;
            string file = Path.Combine("Assets", "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } : null;
        }
        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    public static class PlayerPrefs
    {
        /// <summary>The file the prefs are kept in; a host may point it elsewhere.</summary>
        public static string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "OpperationBathyscaph", "PlayerPrefs.txt");
        static Dictionary<string, string> Read() => File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).Where(l => l.Contains('\t')).ToDictionary(l => l.Split('\t')[0], l => Uri.UnescapeDataString(l.Split('\t')[1]))
            : new Dictionary<string, string>();
        static void Write(Dictionary<string, string> prefs)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllLines(FilePath, prefs.Select(p => p.Key + "\t" + Uri.EscapeDataString(p.Value)));
        }
        public static void SetString(string key, string value) { var p = Read(); p[key] = value; Write(p); }
        public static string GetString(string key, string defaultValue = "") => Read().TryGetValue(key, out string v) ? v : defaultValue;
        public static void DeleteAll() => Write(new Dictionary<string, string>());
        /// <summary>
        /// Does nothing, because each SetString and DeleteAll here already writes the file. In
        /// Unity, Save is what writes pending changes to disk.
        /// </summary>
        public static void Save() { }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)] public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour, ITicking
    {
        public double time;
        public bool playing;
        public void Play() => playing = true;
        public void Pause() => playing = false;
        void ITicking.Tick(float dt) { if (playing && enabled) time += dt; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static string active = "";
        internal static AsyncOperation pending;
        public static UnityEngine.SceneManagement.Scene GetActiveScene() => new UnityEngine.SceneManagement.Scene { name = active };
        public static void LoadScene(string sceneName) => pending = new AsyncOperation { scene = sceneName, allowSceneActivation = true };
        public static AsyncOperation LoadSceneAsync(string sceneName) => pending = new AsyncOperation { scene = sceneName };
        internal static void Activate()
        {
            if (pending == null || !pending.allowSceneActivation) return;
            AsyncOperation op = pending;
            pending = null;
            UnityEngine.Scene.Load(op.scene);
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation
    {
        internal string scene;
        public bool allowSceneActivation;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (UnityAction a in listeners.ToList()) a(); }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Material material = new Material("Default UI Material");
    }
    public class InputField : Behaviour { public string text = ""; }
    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEngine.Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        /// <summary>
        /// The rect is always centred on the pivot, as in Unity with its default pivot of (0.5,
        /// 0.5). A different pivot is not taken into account here.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }
}

namespace UnityEngine.AI
{
    public class OffMeshLink : Component
    {
        public float costOverride = -1;
        public bool activated = true;
    }

    public struct OffMeshLinkData
    {
        public OffMeshLink offMeshLink { get; internal set; }
    }

    /// <summary>Walks straight to its destination over a flat NavMesh at its own height.</summary>
    public class NavMeshAgent : Behaviour, ITicking
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public bool isStopped;
        public bool hasPath { get; private set; }
        /// <summary>
        /// pathPending and isOnOffMeshLink are always false here. In Unity, a path can take frames
        /// to compute and an agent can stand on an off-mesh link.
        /// </summary>
        public bool pathPending => false;
        public bool isOnNavMesh => isActiveAndEnabled;
        public bool isOnOffMeshLink => false;
        public OffMeshLinkData currentOffMeshLinkData => default;
        Vector3 target;

        public Vector3 destination
        {
            get => hasPath ? new Vector3(target.x, transform.position.y, target.z) : transform.position;
            set { target = value; hasPath = true; }
        }
        public float remainingDistance => hasPath ? Vector3.Distance(transform.position, destination) : 0;
        public Vector3 desiredVelocity => hasPath && !isStopped && remainingDistance > stoppingDistance
            ? (destination - transform.position).normalized * speed : Vector3.zero;

        public bool Warp(Vector3 position) { transform.position = position; hasPath = false; return true; }

        void ITicking.Tick(float dt)
        {
            if (!enabled || !hasPath || isStopped || remainingDistance <= stoppingDistance) return;
            transform.position = Vector3.MoveTowards(transform.position, destination, speed * dt);
        }
    }
}

namespace cakeslice
{
    /// <summary>Stand-in for the Outline Effect asset's Outline component: the colour index Story sets.</summary>
    public class Outline : UnityEngine.MonoBehaviour
    {
        public int color;
    }
}
