// Stand-in for the Unity engine: UnityEngine.Object, the base of everything the engine keeps (see README.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Every constructed object goes into one locked static list that the Find methods and
    /// Resources search. Destroy only queues the object for the engine's end-of-frame list.
    /// Instantiate clones by copying fields through reflection instead of Unity's native
    /// serializer.
    /// </summary>
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        internal static readonly List<Object> all = new List<Object>();
        static int nextId;
        readonly int id = System.Threading.Interlocked.Increment(ref nextId);
        internal bool destroyed;
        string objectName = "";

        public Object() { lock (all) all.Add(this); }

        public virtual string name { get { return objectName; } set { objectName = value ?? ""; } }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() { return id; }
        public override int GetHashCode() { return id; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        // Destruction waits for the end of the frame, as in Unity.
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            if (t > 0f) Engine.Later(t, () => Destroy(obj));
            else Engine.pendingDestroy.Add(obj);
        }
        public static void DestroyImmediate(Object obj) { if (obj) obj.DestroyNow(); }
        /// <summary>
        /// The body is empty, so the target gets no special treatment, unlike Unity, which keeps it
        /// alive when a new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        internal virtual void DestroyNow()
        {
            destroyed = true;
            lock (all) all.Remove(this);
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = Live(type).Where(o => o is GameObject g ? g.activeInHierarchy
                : o is Component c ? c.gameObject.activeInHierarchy
                : true).ToArray();
            // The array is of the type asked for, as Unity's is (callers cast it with `as T[]`).
            var typed = (Object[])Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Length);
            Array.Copy(found, typed, found.Length);
            return typed;
        }

        internal static List<Object> Live(Type type)
        {
            lock (all) return all.Where(o => !o.destroyed && type.IsInstanceOfType(o)).ToList();
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Clone(original, parent, worldPositionStays);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Instantiate(original, position, rotation, null);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var copy = Clone(original, parent, false);
            var t = copy is GameObject g ? g.transform : ((Component)copy).transform;
            t.SetPositionAndRotation(position, rotation);
            return (T)copy;
        }
        public static Object Instantiate(Object original) { return Clone(original, null, false); }

        static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = ScriptableObject.CreateInstance(so.GetType(), created => Copier.CopyFields(so, created, null));
                copy.name = so.name + "(Clone)";
                return copy;
            }
            if (original is Material material) return new Material(material) { name = material.name + "(Clone)" };
            // Any Object that is not a ScriptableObject, Material, GameObject or Component fails
            // this cast with an InvalidCastException, unlike Unity, which can also instantiate
            // other assets such as textures.
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>();
            var root = GameObject.CloneTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component from) Copier.CopyFields(from, (Component)pair.Value, map);
            root.transform.SetParent(parent, worldPositionStays);
            root.Wake();
            return original is GameObject ? root : (Object)map[original];
        }
    }

    // Copies what Unity serializes: public and [SerializeField] fields (all fields of the stand-in's own
    // types but [NonSerialized] ones); references into the cloned hierarchy point at the clones.
    static class Copier
    {
        public static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var type = from.GetType(); type != null && type != typeof(Object) && type != typeof(object); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f)) f.SetValue(to, Copy(f.GetValue(from), map));
        }

        // Fields start as Unity leaves them: null arrays and lists empty, strings "", [Serializable] classes created.
        public static void Fill(object target, int depth = 0)
        {
            if (depth > 7) return;
            for (var type = target.GetType(); type != null && type.Assembly != typeof(Object).Assembly && type != typeof(object); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Serialized(f)) continue;
                    var t = f.FieldType;
                    var value = f.GetValue(target);
                    if (value == null)
                    {
                        if (t == typeof(string)) value = "";
                        else if (t.IsArray && t.GetArrayRank() == 1) value = Array.CreateInstance(t.GetElementType(), 0);
                        else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(t);
                        else if (t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t)
                            && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                            Fill(value = Activator.CreateInstance(t, true), depth + 1);
                        else continue;
                    }
                    else if (t.IsValueType && !t.IsPrimitive && !t.IsEnum && t.Assembly != typeof(Object).Assembly && t.IsDefined(typeof(SerializableAttribute), false))
                        Fill(value, depth + 1);
                    else continue;
                    f.SetValue(target, value);
                }
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) return false;
            // Unity serializes no dictionaries: a clone keeps the one its constructor made.
            if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(Dictionary<,>)) return false;
            if (f.DeclaringType.Assembly == typeof(Object).Assembly) return true;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        static object Copy(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (value is Object o) return map != null && map.TryGetValue(o, out var mapped) ? mapped : o;
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is Delegate) return value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) copy.Add(Copy(item, map));
                return copy;
            }
            // Here a clone shares the original's instance of a class without [Serializable], and
            // likewise of a delegate (returned above). Unity does not serialize such fields, so
            // its clone keeps whatever its own constructor set.
            if (!type.IsValueType && !type.IsDefined(typeof(SerializableAttribute), false)) return value;
            var made = type.IsValueType ? value : Activator.CreateInstance(type, true);
            if (!type.IsValueType || type.Assembly != typeof(Object).Assembly) CopyFields(value, made, map);
            return made;
        }
    }
}
