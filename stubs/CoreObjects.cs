// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform): a scene graph of named objects with components, Unity's destroyed-object
// null semantics, deferred Destroy, Instantiate cloning a hierarchy and DontDestroyOnLoad. The frame
// loop that calls the scripts is in CoreLoop.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int nextId;
        internal readonly int instanceId = ++nextId;
        internal bool destroyed;
        private string m_Name;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        public override bool Equals(object other) { return ReferenceEquals(this, other); }

        public override int GetHashCode() { return instanceId; }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        /// <summary>Destroyed at the end of the current frame, as in Unity.</summary>
        public static void Destroy(Object obj)
        {
            if (!ReferenceEquals(obj, null) && !obj.destroyed) Engine.pendingDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // A child object makes its whole root hierarchy persistent here. Unity's
            // DontDestroyOnLoad only acts on root objects and warns for a child.
            if (go != null) go.transform.root.gameObject.persistent = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)Engine.FindObjectOfType(typeof(T));
        }

        /// <summary>
        /// Clones the whole hierarchy of the original. Serialized fields are copied, and references to
        /// objects inside the cloned hierarchy are pointed at their clones. Awake runs on the clones once
        /// the whole hierarchy exists.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // Only a GameObject or a Component can be cloned here; any other Object, such as a
            // ScriptableObject, throws NullReferenceException. Unity's Instantiate copies such
            // objects.
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = Cloner.CloneHierarchy(source, map);
            clone.name = source.name + "(Clone)";
            Vector3 local = source.transform.localPosition;
            clone.transform.SetParent(parent, false);
            clone.transform.localPosition = local;
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component) Cloner.CopyFields(pair.Key, pair.Value, map);
            }
            Engine.AwakeHierarchy(clone);
            return original is GameObject ? (T)(Object)clone : (T)map[original];
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool persistent;
        internal bool isPrefabRoot;
        private bool m_Active = true;

        public Transform transform { get; private set; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.objects.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        public bool activeSelf => m_Active;

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !m_Active) return false;
                Transform parent = transform.parent;
                return parent == null ? !isPrefabRoot : parent.gameObject.activeInHierarchy;
            }
        }

        /// <summary>
        /// Activation here only runs Awake on scripts that have not yet awoken. Neither SetActive
        /// nor the enabled setter calls OnEnable or OnDisable, which Unity calls on each change.
        /// </summary>
        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            List<MonoBehaviour> before = Behaviours().Where(b => b.gameObject.activeInHierarchy).ToList();
            m_Active = value;
            if (!value)
            {
                foreach (MonoBehaviour b in before)
                {
                    if (!b.gameObject.activeInHierarchy) Engine.StopAllCoroutines(b);
                }
            }
            else
            {
                Engine.AwakeHierarchy(this);
            }
        }

        private IEnumerable<MonoBehaviour> Behaviours()
        {
            return GetComponentsInChildren<MonoBehaviour>(true);
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>Adds the component and those its RequireComponent attributes name; Awake runs at once
        /// on an active object, or after the scene is built while a scene is loading.</summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes<RequireComponent>(true))
            {
                if (GetComponent(required.m_Type0) == null) AddComponent(required.m_Type0);
            }
            var component = (Component)Activator.CreateInstance(type, true);
            if (component is Transform t)
            {
                t.TakeOver(transform);
                components.Remove(transform);
                transform = t;
                components.Insert(0, t);
                t.gameObject = this;
                return t;
            }
            Attach(component);
            if (component is MonoBehaviour mb)
            {
                Engine.Register(mb);
                if (activeInHierarchy) Engine.Awake(mb);
            }
            return component;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        }

        public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        /// <summary>Depth first, this object first; without includeInactive only active objects count.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) return;
            result.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children.ToList()) Collect(child.gameObject, includeInactive, result);
        }

        /// <summary>The first active object with this name.</summary>
        public static GameObject Find(string name)
        {
            // The name must match exactly. Unity's GameObject.Find also reads a '/' as a path
            // through the hierarchy.
            return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutine(this, routine); }

        /// <summary>Calls the named method of this script after the given seconds of game time.</summary>
        public void Invoke(string methodName, float time)
        {
            MonoBehaviour self = this;
            Engine.Schedule(time, () =>
            {
                if (self != null) Engine.Call(self, methodName);
            });
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform m_Parent;

        public Vector3 localPosition { get; set; }

        public Vector3 position
        {
            // World position is the sum of the local positions up the chain; Unity also applies
            // each parent's rotation and scale. A parent at (1,0,0) scaled by 2 with a child at
            // local (1,0,0) gives (2,0,0) here and (3,0,0) in Unity.
            get { return m_Parent == null ? localPosition : m_Parent.position + localPosition; }
            set { localPosition = m_Parent == null ? value : value - m_Parent.position; }
        }

        public Transform parent => m_Parent;

        public Transform root => m_Parent == null ? this : m_Parent.root;

        public int childCount => children.Count;

        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            m_Parent?.children.Remove(this);
            m_Parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) position = world;
        }

        internal void TakeOver(Transform old)
        {
            localPosition = old.localPosition;
            m_Parent = old.m_Parent;
            if (m_Parent != null) m_Parent.children[m_Parent.children.IndexOf(old)] = this;
            children.AddRange(old.children);
            foreach (Transform child in children) child.m_Parent = this;
        }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    public class RectTransform : Transform { }

    /// <summary>Copies a hierarchy the way Unity clones serialized data.</summary>
    internal static class Cloner
    {
        internal static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name);
            map[source] = clone;
            if (source.transform.GetType() != typeof(Transform)) clone.AddComponent(source.transform.GetType());
            map[source.transform] = clone.transform;
            clone.transform.localPosition = source.transform.localPosition;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.Attach(copy);
                if (copy is MonoBehaviour mb) Engine.Register(mb);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childClone = CloneHierarchy(child.gameObject, map);
                childClone.transform.SetParent(clone.transform, false);
                childClone.transform.localPosition = child.localPosition;
            }
            if (!source.activeSelf) clone.SetActive(false);
            return clone;
        }

        internal static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f)) continue;
                    f.SetValue(target, Remap(f.GetValue(source), map));
                }
            }
        }

        private static bool IsSerialized(FieldInfo f)
        {
            // UnityEvent fields keep the clone's own initial value here, while Unity copies their
            // serialized listeners.
            if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Events.UnityEvent).IsAssignableFrom(f.FieldType)) return false;
            if (f.IsPublic || f.IsDefined(typeof(SerializeField))) return true;
            // The stand-ins keep some serialized state in auto-properties (a label's text, say).
            return f.DeclaringType.Assembly == typeof(Object).Assembly && f.Name.EndsWith(">k__BackingField");
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]))
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // Anything else is shared by reference with the original, while Unity gives the clone
            // a deep copy of such serialized data. This includes arrays or lists of non-Object
            // items and serializable class instances.
            return value;
        }
    }
}
