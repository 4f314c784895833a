// Stand-in for Unity (UnityEngine): objects, game objects, components and transforms, with Unity's fake null
// for destroyed objects and Instantiate's deep copy. Not Unity's code; no rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";
        public virtual string name { get => objectName; set => objectName = value; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => IsNull(this) ? "null" : name;

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Scene.Copy(original, null, (position, rotation));
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Scene.Copy(original, parent, null);

        public static void Destroy(Object o) { if (o) Scene.destroyQueue.Add(o); }
        /// <summary>
        /// The allowDestroyingAssets flag is ignored here, so a registered prefab or asset is
        /// destroyed like any other object. Unity refuses to destroy an asset with DestroyImmediate
        /// unless that flag is true, and logs an error instead.
        /// </summary>
        public static void DestroyImmediate(Object o, bool allowDestroyingAssets = false) { if (o) Scene.DestroyNow(o); }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Scene.Objects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool activeSelf_ = true, isAsset;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            Transform t = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            t.gameObject = this;
            components.Add(t);
            Scene.all.Add(this);
            foreach (Type c in types) if (c != typeof(RectTransform) && c != typeof(Transform)) AddComponent(c);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => activeSelf_;
        public bool activeInHierarchy => !destroyed && activeSelf_ && (transform.parent == null ? !isAsset : transform.parent.gameObject.activeInHierarchy);
        internal bool InScene => !destroyed && !transform.root.gameObject.isAsset;
        public bool active { get => activeInHierarchy; set => SetActive(value); }
        public void SetActive(bool value)
        {
            if (activeSelf_ == value) return;
            activeSelf_ = value;
            // Scripts are never sent OnEnable or OnDisable, either from this or from the enabled
            // setter. Unity calls both on a MonoBehaviour as it becomes active and enabled, or
            // stops being so.
            Scene.Sync(this);
            if (value) Scene.AwakeNewlyActive(this);
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour m) { Serializer.FillDefaults(m); Scene.Awake(m); }
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            transform.SelfAndDescendants(includeInactive).SelectMany(t => t.gameObject.GetComponents<T>()).ToArray();

        public static GameObject Find(string path)
        {
            bool rooted = path.StartsWith("/");
            string[] parts = path.TrimStart('/').Split('/');
            foreach (GameObject g in Scene.Objects())
            {
                if (!g.activeInHierarchy || g.name != parts[parts.Length - 1]) continue;
                Transform t = g.transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--) { t = t.parent; ok = t != null && t.name == parts[i]; }
                if (ok && (!rooted || t.parent == null)) return g;
            }
            return null;
        }
        /// <summary>
        /// A tag that was never defined gives an empty array in this stub, unlike Unity, which
        /// throws a UnityException for it.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Scene.Objects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get => go; internal set => go = value; }
        public Transform transform => go.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public override string name { get => go.name; set => go.name = value; }
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool enabled_ = true;
        public bool enabled { get => enabled_; set { enabled_ = value; Sync(); } }
        public bool isActiveAndEnabled => enabled && go.activeInHierarchy;
        /// Unity's OnEnable/OnDisable for a built-in component: called when it may have become active and enabled, or stopped being so.
        internal virtual void Sync() { }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parent_;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parent_; set => SetParent(value); }
        public Transform root => parent_ == null ? this : parent_.root;
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];
        public void DetachChildren() { foreach (Transform child in children.ToList()) child.SetParent(null); }
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
        internal IEnumerable<Transform> SelfAndDescendants(bool includeInactive = true) => new[] { this }.Concat(
            children.Where(c => includeInactive || c.go.activeSelf).SelectMany(c => c.SelfAndDescendants(includeInactive)));

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            parent_?.children.Remove(this);
            parent_ = p;
            p?.children.Add(this);
            // With worldPositionStays false, this return also skips waking scripts that the new
            // parent makes active. Unity runs Awake on a newly active object however it was
            // reparented.
            if (!worldPositionStays) return;
            position = pos;
            rotation = rot;
            Vector3 ps = p == null ? Vector3.one : p.lossyScale;
            localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            if (p != null && go.activeInHierarchy) Scene.AwakeNewlyActive(go);
        }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parent_ == null ? local : parent_.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 w)
        {
            Vector3 p = (parent_ == null ? w : parent_.InverseTransformPoint(w)) - localPosition;
            p = Quaternion.Inverse(localRotation) * p;
            return new Vector3(Div(p.x, localScale.x), Div(p.y, localScale.y), Div(p.z, localScale.z));
        }

        public Vector3 position
        {
            get => parent_ == null ? localPosition : parent_.TransformPoint(localPosition);
            set => localPosition = parent_ == null ? value : parent_.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parent_ == null ? localRotation : parent_.rotation * localRotation;
            set => localRotation = parent_ == null ? value : Quaternion.Inverse(parent_.rotation) * value;
        }
        public Vector3 lossyScale => parent_ == null ? localScale : Vector3.Scale(parent_.lossyScale, localScale);
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * new Vector3(0, 0, 1);
        public Vector3 right => rotation * new Vector3(1, 0, 0);
        public Vector3 up => rotation * new Vector3(0, 1, 0);

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => !c.destroyed && c.name == part);
                if (t == null) return null;
            }
            return t;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // This stub starts the coroutine even on an inactive game object. Unity refuses, and
            // logs an error saying the coroutine couldn't be started because the game object is
            // inactive.
            var c = new Coroutine(routine);
            coroutines.Add(c);
            Scene.Step(this, c);
            return c;
        }
        public static void print(object message) => Debug.Log(message);
    }

    public sealed class Coroutine
    {
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waiting;
        internal bool done;
        internal int frame = -1;
        internal Coroutine(IEnumerator e) => stack.Push(e);
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }
    public sealed class WaitUntil : YieldInstruction
    {
        internal Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
    }
}
