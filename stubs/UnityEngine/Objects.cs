// Stand-in for the Unity engine's objects: game objects, components, messages and coroutines,
// only the members the game and its start call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object o) => o is Object other ? this == other : o is null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        /// <summary>
        /// Destruction takes effect at once here, unlike Unity, which delays it until after the
        /// current frame's updates; destroying a single component also sends it no OnDestroy,
        /// though Unity does.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
            {
                go.SetActive(false);
                go.transform.SetParent(null);
                Scene.roots.Remove(go.transform);
                foreach (var mb in go.GetComponentsInChildren<MonoBehaviour>(true)) if (mb.awoken) mb.Send("OnDestroy");
                foreach (var t in go.transform.Tree()) { t.gameObject.destroyed = true; t.gameObject.components.ForEach(c => c.destroyed = true); }
            }
            else if (obj is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
        }

        public static T FindObjectOfType<T>() where T : Object =>
            Scene.ActiveObjects().SelectMany(go => go.components).OfType<T>().FirstOrDefault();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool _active = true;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Scene.roots.Add(transform);
        }

        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (_active == value) return;
            bool was = activeInHierarchy;
            _active = value;
            Scene.Changed(transform, was);
        }

        public T AddComponent<T>() where T : Component
        {
            var c = (T)Activator.CreateInstance(typeof(T));
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb && activeInHierarchy) mb.Wake();
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            transform.Tree().Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.components).OfType<T>().ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Transform : Component
    {
        private Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent => _parent;
        public int childCount => children.Count;

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        /// <summary>
        /// The local rotation is kept, so the world rotation changes with the new parent, unlike
        /// Unity's SetParent, which by default keeps the world rotation.
        /// </summary>
        public void SetParent(Transform parent)
        {
            bool was = gameObject.activeInHierarchy;
            Siblings().Remove(this);
            _parent = parent;
            Siblings().Add(this);
            Scene.Changed(this, was);
        }

        public void SetSiblingIndex(int index)
        {
            var siblings = Siblings();
            siblings.Remove(this);
            siblings.Insert(Math.Clamp(index, 0, siblings.Count), this);
        }

        private List<Transform> Siblings() => _parent == null ? Scene.roots : _parent.children;

        // This transform and all below it, depth first in sibling order.
        internal IEnumerable<Transform> Tree() => new[] { this }.Concat(children.ToList().SelectMany(c => c.Tree()));
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here: changing it sends no OnEnable or OnDisable, unlike Unity, whose
        /// enabled property does.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal bool awoken, started, onEnableSent;

        internal void Wake()
        {
            if (!awoken)
            {
                awoken = true;
                Send("Awake");
            }
            if (gameObject.activeInHierarchy && enabled && !onEnableSent)
            {
                onEnableSent = true;
                Send("OnEnable");
            }
        }

        // Calls the message by name on the class or its bases, private ones included.
        internal void Send(string message)
        {
            var type = GetType();
            if (!messages.TryGetValue((type, message), out var method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                messages[(type, message)] = method;
            }
            if (method == null) return;
            try { method.Invoke(this, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        /// <summary>
        /// Starts even on an inactive object here, unlike Unity, which refuses and logs an error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            coroutine.Step();
            if (!coroutine.done) Scene.coroutines.Add(coroutine);
            return coroutine;
        }

        public void StopAllCoroutines() => Scene.coroutines.ForEach(c => { if (c.owner == this) c.done = true; });
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal int steppedAt = -1;
        private float _resumeAt;
        private Coroutine _waitFor;

        internal bool Waiting => _waitFor != null ? !_waitFor.done : Time.time < _resumeAt || steppedAt == Scene.frame;

        internal void Step()
        {
            steppedAt = Scene.frame;
            try
            {
                if (!routine.MoveNext()) { done = true; return; }
            }
            catch (Exception e) { done = true; Debug.LogException(e); return; }
            _waitFor = routine.Current as Coroutine;
            _resumeAt = routine.Current is WaitForSeconds w ? Time.time + w.seconds : float.NegativeInfinity;
        }
    }

    // The scene: root objects, running coroutines, and what activation sends.
    internal static class Scene
    {
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static int frame;

        internal static IEnumerable<GameObject> ActiveObjects() =>
            roots.ToList().SelectMany(r => r.Tree()).Select(t => t.gameObject).Where(go => go.activeInHierarchy);

        // Sends Awake and OnEnable to what has just become active; stops the coroutines of what
        // has just become inactive.
        internal static void Changed(Transform transform, bool wasActive)
        {
            var go = transform.gameObject;
            if (!wasActive && go.activeInHierarchy) Activate(go);
            else if (wasActive && !go.activeInHierarchy)
                foreach (var mb in go.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    // No OnDisable is sent here, unlike Unity, which sends it to each enabled
                    // behaviour that stops being active.
                    mb.onEnableSent = false;
                    mb.StopAllCoroutines();
                }
        }

        private static void Activate(GameObject go)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                if (go.activeInHierarchy) mb.Wake();
            foreach (var child in go.transform.children.ToList())
                if (go.activeInHierarchy && child.gameObject.activeSelf) Activate(child.gameObject);
        }
    }
}
