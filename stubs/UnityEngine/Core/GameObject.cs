// Stand-in for the Unity engine: GameObject, Component and Behaviour (see README.md).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool activeSelfFlag = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Attach(new Transform());
            foreach (var type in components) AddComponent(type);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string can be set as a tag in this stub, unlike Unity, which throws when the tag is
        /// not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// In this stub this is a new default Scene on every call, unlike Unity, which returns the
        /// scene the object belongs to.
        /// </summary>
        public SceneManagement.Scene scene { get { return new SceneManagement.Scene(); } }
        /// <summary>
        /// Any int is stored in this stub, unlike Unity, which accepts only layers 0 to 31 and logs
        /// an error for others.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy { get { return !destroyed && activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public bool CompareTag(string tag) { return this.tag == tag; }

        public void SetActive(bool value)
        {
            if (value == activeSelfFlag) return;
            bool was = activeInHierarchy;
            if (!value) Notify(false);
            activeSelfFlag = value;
            if (value && !was && activeInHierarchy) Wake();
        }

        // Awake and OnEnable for every component that has become active, parents first.
        internal void Wake()
        {
            if (!activeInHierarchy) return;
            foreach (var c in components.ToArray()) c.Activate();
            foreach (var child in transform.Children.ToArray()) child.gameObject.Wake();
        }

        void Notify(bool enable)
        {
            if (!activeInHierarchy) return;
            foreach (var c in components.ToArray()) c.Deactivate();
            foreach (var child in transform.Children.ToArray()) child.gameObject.Notify(enable);
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            if (c is Transform t)
            {
                var old = transform;
                if (old != null) { components.Remove(old); t.TakeOver(old); old.destroyed = true; }
                transform = t;
                components.Insert(0, t);
            }
            else components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (needed != null && GetComponent(needed) == null && !needed.IsAbstract) AddComponent(needed);
            var c = (Component)Activator.CreateInstance(type, true);
            Copier.Fill(c);
            Attach(c);
            if (activeInHierarchy) c.Activate();
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => c && type.IsInstanceOfType(c)); }
        public Component GetComponent(string type) { return components.FirstOrDefault(c => c && c.GetType().Name == type); }
        public T[] GetComponents<T>() { return components.Where(c => c && c is T).Cast<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return components.Where(c => c && type.IsInstanceOfType(c)).ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return transform.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return transform.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return transform.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return transform.GetComponentsInParent<T>(includeInactive); }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (var c in components.ToArray())
            {
                if (!(c is MonoBehaviour)) continue;
                var m = Lifecycle.Find(c.GetType(), methodName, value == null ? 0 : 1);
                if (m == null) m = value == null ? null : Lifecycle.Find(c.GetType(), methodName, 0);
                if (m == null) continue;
                received = true;
                m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        /// <summary>
        /// The options argument is ignored in this stub: each object is sent the message with
        /// DontRequireReceiver, so nothing is logged when no script receives it, unlike Unity,
        /// which logs an error under RequireReceiver.
        /// </summary>
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var t in new[] { transform }.Concat(transform.GetComponentsInChildren<Transform>(true).Skip(1)))
                t.gameObject.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
                return Live(typeof(Transform)).Cast<Transform>().Where(t => t.parent == null && t.gameObject.activeInHierarchy)
                    .Select(t => name.StartsWith("/") ? (t.name == name.Split('/')[1] ? t.Find(string.Join("/", name.Split('/').Skip(2))) : null) : t.Find(name))
                    .FirstOrDefault(t => t != null && t.gameObject.activeInHierarchy)?.gameObject;
            return Live(typeof(GameObject)).Cast<GameObject>().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        /// <summary>
        /// An undefined tag just gives an empty array in this stub, unlike Unity, which throws for
        /// a tag that is not defined in the project.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Live(typeof(GameObject)).Cast<GameObject>().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            Notify(false);
            foreach (var child in transform.Children.ToArray()) child.gameObject.DestroyNow();
            foreach (var c in components.ToArray()) c.Gone();
            transform.SetParent(null);
            base.DestroyNow();
        }

        internal static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            copy.activeSelfFlag = source.activeSelfFlag;
            map[source] = copy;
            foreach (var c in source.components)
            {
                if (!c) continue;
                Component made = c is Transform && copy.transform.GetType() == c.GetType() ? copy.transform : null;
                if (made == null)
                {
                    made = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.Attach(made);
                }
                map[c] = made;
            }
            foreach (var child in source.transform.Children)
                CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            copy.transform.CopyLocal(source.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        [NonSerialized] GameObject owner;
        public GameObject gameObject { get { return owner; } internal set { owner = value; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner != null ? owner.name : base.name; } set { if (owner != null) owner.name = value; else base.name = value; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }
        public bool CompareTag(string tag) { return owner.CompareTag(tag); }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public Component GetComponent(string type) { return owner.GetComponent(type); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return owner.GetComponents(type); }
        public void GetComponents<T>(List<T> results) { owner.GetComponents(results); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>()); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return owner.GetComponentsInParent<T>(includeInactive); }
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { owner.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { owner.BroadcastMessage(methodName, parameter, options); }

        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool onEnabled;

        // Awake once, then OnEnable, when the component's object is active. It takes its place in the frame's
        // order (and so its Start comes) before what its Awake makes, as a scene's objects come before those
        // they instantiate.
        internal virtual void Activate()
        {
            if (!awoken) { awoken = true; if (IsEnabled) Engine.Register(this); Lifecycle.Call(this, "Awake"); if (destroyed) return; }
            if (!onEnabled && IsEnabled) { onEnabled = true; Engine.Register(this); Lifecycle.Call(this, "OnEnable"); }
        }
        internal void Deactivate()
        {
            if (!onEnabled) return;
            onEnabled = false;
            Lifecycle.Call(this, "OnDisable");
        }
        internal virtual bool IsEnabled { get { return true; } }

        internal void Gone()
        {
            if (destroyed) return;
            Deactivate();
            if (awoken) Lifecycle.Call(this, "OnDestroy");
            owner?.components.Remove(this);
            base.DestroyNow();
        }
        internal override void DestroyNow()
        {
            if (this is Transform) return;
            Gone();
        }
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;   // serialized: a copy keeps it, as in Unity
        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (gameObject == null || !gameObject.activeInHierarchy) return;
                if (value) Activate(); else Deactivate();
            }
        }
        public bool isActiveAndEnabled { get { return enabledFlag && onEnabled && gameObject.activeInHierarchy; } }
        internal override bool IsEnabled { get { return enabledFlag; } }
    }

    // Finds and calls the lifecycle and message methods, private ones included, on the most-derived class.
    static class Lifecycle
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        public static MethodInfo Find(Type type, string name, int args)
        {
            var key = (type, name, args);
            lock (cache)
            {
                if (cache.TryGetValue(key, out var found)) return found;
                for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);
                    if (found != null) break;
                }
                return cache[key] = found;
            }
        }

        public static object Call(Component c, string name)
        {
            if (!(c is MonoBehaviour)) return null;
            var m = Find(c.GetType(), name, 0);
            if (m == null) return null;
            try
            {
                var result = m.Invoke(c, null);
                if (result is System.Collections.IEnumerator routine) ((MonoBehaviour)c).StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }
    }
}
