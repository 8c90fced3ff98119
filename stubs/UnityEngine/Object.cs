// Stand-in for the Unity engine (UnityEngine): objects, game objects, components and transforms.
// Engine.cs runs their messages and frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        int m_Id = ++s_NextId;
        string m_Name;
        internal bool m_Destroyed;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        public int GetInstanceID() { return m_Id; }

        internal Object Copy()
        {
            var copy = (Object)MemberwiseClone();
            copy.m_Id = ++s_NextId;
            return copy;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.m_Destroyed, bNull = b is null || b.m_Destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object other) { return other is Object o && this == o; }
        public override int GetHashCode() { return m_Id; }

        public static void Destroy(Object obj) { Engine.s_ToDestroy.Add(obj); }

        /// <summary>
        /// This stub marks the root of the target's hierarchy as kept, at whatever depth the target
        /// sits. Unity applies DontDestroyOnLoad only to root game objects and just warns for the
        /// others.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.root.gameObject.m_Kept = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null); }

        /// <summary>Clones the whole hierarchy; fields that point into it point into the clone.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = Engine.Clone(source, map);
            clone.name = source.name + "(Clone)";
            if (parent != null)
            {
                clone.transform.m_Parent = parent;
                parent.m_Children.Add(clone.transform);
            }
            else
            {
                clone.transform.localPosition = source.transform.position;
            }
            foreach (var copy in map.Values.OfType<Component>())
            {
                for (var type = copy.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(Engine.k_Fields | System.Reflection.BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(copy) is Object value && map.TryGetValue(value, out var mapped))
                        {
                            field.SetValue(copy, mapped);
                        }
                    }
                }
            }
            Engine.Spawn(clone);
            return (T)map[original];
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.s_Components.OfType<T>()
                .Where(c => !(c as Component).m_Destroyed && (c as Component).gameObject.activeInHierarchy).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_Kept;
        internal bool m_Prefab;
        public int layer;

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }

        public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)))
        {
            Engine.Spawn(this);
            foreach (var type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool isRect)
        {
            this.name = name;
            transform = isRect ? new RectTransform() : new Transform();
            Attach(transform);
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            m_Components.Add(component);
        }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get { return m_ActiveSelf && (transform.m_Parent == null || transform.m_Parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            if (was != activeInHierarchy)
            {
                Engine.Activate(this, value);
            }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            Attach(component);
            Engine.Added(component);
            return component;
        }

        public T GetComponent<T>() { return m_Components.Where(c => !c.m_Destroyed).OfType<T>().FirstOrDefault(); }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return Engine.Hierarchy(this, includeInactive).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.m_Parent)
            {
                if (t.gameObject.TryGetComponent(out T component))
                {
                    return component;
                }
            }
            return default(T);
        }

        /// <summary>Finds an active object by name, or by a path that ends its hierarchy path.</summary>
        public static GameObject Find(string name)
        {
            return Engine.s_Components.OfType<Transform>().Select(t => t.gameObject)
                .FirstOrDefault(g => !g.m_Destroyed && g.activeInHierarchy && (g.path == name || g.path.EndsWith("/" + name)));
        }

        public string path { get { return transform.m_Parent == null ? name : transform.m_Parent.gameObject.path + "/" + name; } }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (var behaviour in m_Components.OfType<MonoBehaviour>().ToArray())
            {
                Engine.Call(behaviour, methodName, value);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// The setter only stores the flag. In Unity, a change also calls OnEnable or OnDisable on
        /// a MonoBehaviour.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;

        public void Invoke(string methodName, float time)
        {
            Engine.s_Invokes.Add(new Engine.Invocation { owner = this, method = methodName, due = Time.time + time });
        }

        public void CancelInvoke() { Engine.s_Invokes.RemoveAll(i => i.owner == this); }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { m_Owner = this, m_Routine = routine };
            Engine.s_Coroutines.Add(coroutine);
            Engine.Step(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) { Engine.s_Coroutines.Remove(routine); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class Transform : Component
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return m_Parent; } }
        public Transform root { get { return m_Parent == null ? this : m_Parent.root; } }
        public int childCount { get { return m_Children.Count; } }
        public Transform GetChild(int index) { return m_Children[index]; }

        public Vector3 position
        {
            // Only the parent's position is added, so parent rotation and localScale are ignored.
            // In Unity, a parent's scale and rotation also change its children's world positions.
            get { return m_Parent == null ? localPosition : m_Parent.position + localPosition; }
            set { localPosition = m_Parent == null ? value : value - m_Parent.position; }
        }

        public void SetParent(Transform parent)
        {
            var world = position;
            m_Parent?.m_Children.Remove(this);
            m_Parent = parent;
            parent?.m_Children.Add(this);
            position = world;
        }
    }

    /// <summary>A UI rectangle; its position is its centre in screen pixels.</summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 offsetMin;
        public Vector2 offsetMax;

        /// <summary>
        /// Built from sizeDelta alone around a centred pivot, so it matches Unity only when the
        /// anchors meet at one point. offsetMin and offsetMax are plain fields here, and setting
        /// them changes neither sizeDelta nor this rect, unlike Unity.
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }

        public Vector2 anchoredPosition
        {
            // Returns localPosition, whereas Unity measures anchoredPosition from the anchor
            // reference point.
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }
}
