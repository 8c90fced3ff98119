// Stand-in for the Unity player loop: messages, frames, invokes, coroutines, scene loading, destruction,
// contacts and the pointer. Engine's public members are the host's side (example/Program.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal const BindingFlags k_Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
        }

        class Contact
        {
            public GameObject a, b;
            public bool entered;
        }

        internal static readonly List<Component> s_Components = new List<Component>();
        internal static readonly List<Object> s_ToDestroy = new List<Object>();
        internal static readonly List<Invocation> s_Invokes = new List<Invocation>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<AsyncOperation> s_Loads = new List<AsyncOperation>();
        static readonly List<Contact> s_Contacts = new List<Contact>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static bool s_Building;
        static Collider s_Pressed;

        /// <summary>The build settings: scene builders by index.</summary>
        public static readonly List<Action> Scenes = new List<Action>();
        public static int Scene { get; private set; }
        public static bool HasQuit { get { return Application.s_Quit; } }

        public static void Reset(int width, int height, float safeBottom, float safeTop, string prefsPath)
        {
            s_Components.Clear();
            s_ToDestroy.Clear();
            s_Invokes.Clear();
            s_Coroutines.Clear();
            s_Loads.Clear();
            s_Contacts.Clear();
            s_Pressed = null;
            Time.frameCount = 0;
            Input.s_Down = Input.s_Up = Input.s_Held = false;
            Input.s_Position = Vector3.zero;
            Screen.width = width;
            Screen.height = height;
            Screen.safeArea = new Rect(0, safeBottom, width, height - safeBottom - safeTop);
            Application.s_Quit = false;
            PlayerPrefs.Open(prefsPath);
            RemoteSettings.Reset();
            AndroidJavaObject.s_Answers.Clear();
            AndroidJavaObject.Calls.Clear();
            Random.InitState(Environment.TickCount);
        }

        /// <summary>Keeps a built object out of the scene, as a prefab asset.</summary>
        public static void MakePrefab(GameObject prefab)
        {
            foreach (var go in Hierarchy(prefab, true))
            {
                go.m_Prefab = true;
                s_Components.RemoveAll(c => c.gameObject == go);
            }
        }

        public static void Press(float x, float y)
        {
            Input.s_Position = new Vector3(x, y, 0);
            Input.s_Down = Input.s_Held = true;
        }

        public static void Drag(float x, float y) { Input.s_Position = new Vector3(x, y, 0); }

        public static void Release()
        {
            Input.s_Up = true;
            Input.s_Held = false;
        }

        /// <summary>A contact between a and b; a's earlier contacts end.</summary>
        public static void Touch(GameObject a, GameObject b)
        {
            // The contacts a ends here send no OnCollisionExit, unlike Unity, which sends it when
            // contact stops.
            s_Contacts.RemoveAll(c => c.a == a || c.b == a);
            s_Contacts.Add(new Contact { a = a, b = b });
        }

        public static void Answer(string method, string value) { AndroidJavaObject.s_Answers[method] = value; }

        public static void Remote(string key, int value) { RemoteSettings.Fetched(key, value); }

        internal static void Load(int index)
        {
            foreach (var root in s_Components.OfType<Transform>().Where(t => t.m_Parent == null && !t.gameObject.m_Kept).ToArray())
            {
                DestroyNow(root.gameObject);
            }
            s_Contacts.Clear();
            Scene = index;
            s_Building = true;
            Scenes[index]();
            s_Building = false;
            foreach (var behaviour in s_Components.OfType<MonoBehaviour>().ToArray())
            {
                if (!behaviour.m_Awoken && behaviour.gameObject.activeInHierarchy)
                {
                    Wake(behaviour);
                }
            }
        }

        public static void Frame()
        {
            Time.frameCount++;
            foreach (var load in s_Loads)
            {
                // Progress rises by 0.1 each frame regardless of the scene and stops at 0.9, so a
                // load becomes ready for activation after nine frames. Unity's progress instead
                // follows the real loading.
                load.progress = Mathf.Min(0.9f, load.progress + 0.1f);
            }
            foreach (var behaviour in Live<MonoBehaviour>().Where(b => b.m_Awoken && !b.m_Started && b.enabled))
            {
                behaviour.m_Started = true;
                Call(behaviour, "Start");
            }
            foreach (var contact in s_Contacts.ToArray())
            {
                if (contact.a == null || contact.b == null)
                {
                    s_Contacts.Remove(contact);
                    continue;
                }
                // A contact never separates by itself. It sends OnCollisionStay every frame until
                // Touch replaces it or one of its objects is destroyed, and no OnCollisionExit is
                // sent when it goes.
                var message = contact.entered ? "OnCollisionStay" : "OnCollisionEnter";
                contact.entered = true;
                Collide(contact.a, contact.b, message);
                Collide(contact.b, contact.a, message);
            }
            if (Input.s_Down)
            {
                s_Pressed = ColliderAt(Input.s_Position);
            }
            if (Input.s_Up && s_Pressed != null)
            {
                var receiver = s_Pressed.GetComponentInParent<Rigidbody>()?.gameObject ?? s_Pressed.gameObject;
                receiver.SendMessage("OnMouseUp");
                if (ColliderAt(Input.s_Position) == s_Pressed)
                {
                    receiver.SendMessage("OnMouseUpAsButton");
                }
                s_Pressed = null;
            }
            foreach (var invocation in s_Invokes.Where(i => i.due <= Time.time + 1e-4f).ToArray())
            {
                s_Invokes.Remove(invocation);
                if (invocation.owner != null)
                {
                    Call(invocation.owner, invocation.method);
                }
            }
            // Only Start and Update are called each frame; FixedUpdate and LateUpdate are never
            // called, unlike in Unity.
            foreach (var behaviour in Live<MonoBehaviour>().Where(b => b.m_Started && b.enabled))
            {
                Call(behaviour, "Update");
            }
            foreach (var coroutine in s_Coroutines.ToArray())
            {
                if (coroutine.m_Owner == null || !coroutine.m_Owner.gameObject.activeInHierarchy)
                {
                    s_Coroutines.Remove(coroutine);
                }
                else if (coroutine.m_Frame != Time.frameCount && Ready(coroutine.m_Wait))
                {
                    Step(coroutine);
                }
            }
            var activation = s_Loads.FirstOrDefault(l => l.allowSceneActivation && l.progress >= 0.9f);
            if (activation != null)
            {
                s_Loads.Clear();
                activation.progress = 1;
                activation.isDone = true;
                Load(activation.m_Scene);
            }
            Flush();
            Input.s_Down = Input.s_Up = false;
        }

        static void Collide(GameObject go, GameObject other, string message)
        {
            if (go.GetComponent<Rigidbody>() != null)
            {
                go.SendMessage(message, new Collision(other));
            }
        }

        static bool Ready(object wait)
        {
            if (wait is WaitForSeconds seconds) return Time.time >= seconds.m_Until - 1e-4f;
            if (wait is AsyncOperation operation) return operation.isDone;
            if (wait is Coroutine coroutine) return !s_Coroutines.Contains(coroutine);
            return true;
        }

        internal static void Step(Coroutine coroutine)
        {
            coroutine.m_Frame = Time.frameCount;
            bool more = false;
            try
            {
                more = coroutine.m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                LogException(e);
            }
            if (more)
            {
                coroutine.m_Wait = coroutine.m_Routine.Current;
            }
            else
            {
                s_Coroutines.Remove(coroutine);
            }
        }

        internal static IEnumerable<T> Live<T>()
        {
            return s_Components.ToArray().Where(c => !c.m_Destroyed && c.gameObject.activeInHierarchy).OfType<T>();
        }

        /// <summary>The nearest enabled collider under a screen point.</summary>
        static Collider ColliderAt(Vector3 screen)
        {
            var camera = Camera.main;
            if (camera == null) return null;
            var point = camera.ScreenToWorldPoint(screen);
            // Picking tests whether the point falls inside a collider's bounds in x and y instead
            // of casting a physics ray, and the collider whose bounds centre has the lowest z
            // wins.
            return Live<Collider>().Where(c => c.enabled && c.bounds.ContainsXY(point))
                .OrderBy(c => c.bounds.center.z).FirstOrDefault();
        }

        /// <summary>Sends a message as Unity does: an exception is printed and the frame goes on.</summary>
        internal static void Call(MonoBehaviour behaviour, string name, object argument = null)
        {
            var type = behaviour.GetType();
            if (!s_Methods.TryGetValue((type, name), out var method))
            {
                for (var t = type; method == null && t != null; t = t.BaseType)
                {
                    method = t.GetMethods(k_Fields | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == name);
                }
                s_Methods[(type, name)] = method;
            }
            if (method == null || behaviour.m_Destroyed) return;
            try
            {
                method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
        }

        static void LogException(Exception e)
        {
            // Only the first line of the stack trace is printed, whereas Unity logs the whole
            // trace.
            Debug.Log(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace?.Split('\n')[0]);
        }

        internal static IEnumerable<GameObject> Hierarchy(GameObject go, bool includeInactive)
        {
            yield return go;
            foreach (var child in go.transform.m_Children.ToArray())
            {
                if (includeInactive || child.gameObject.m_ActiveSelf)
                {
                    foreach (var g in Hierarchy(child.gameObject, includeInactive))
                    {
                        yield return g;
                    }
                }
            }
        }

        internal static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, source.transform is RectTransform) { layer = source.layer };
            clone.m_ActiveSelf = source.m_ActiveSelf;
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localScale = source.transform.localScale;
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (var component in source.m_Components.Where(c => !(c is Transform) && !c.m_Destroyed))
            {
                var copy = (Component)component.Copy();
                if (copy is MonoBehaviour behaviour)
                {
                    behaviour.m_Awoken = behaviour.m_Started = false;
                }
                clone.Attach(copy);
                map[component] = copy;
            }
            foreach (var child in source.transform.m_Children)
            {
                var childClone = Clone(child.gameObject, map);
                childClone.transform.m_Parent = clone.transform;
                clone.transform.m_Children.Add(childClone.transform);
            }
            return clone;
        }

        internal static void Spawn(GameObject root)
        {
            foreach (var go in Hierarchy(root, true))
            {
                s_Components.AddRange(go.m_Components);
            }
            if (!s_Building && root.activeInHierarchy)
            {
                Activate(root, true);
            }
        }

        internal static void Added(Component component)
        {
            if (component.gameObject.m_Prefab) return;
            s_Components.Add(component);
            if (!s_Building && component is MonoBehaviour behaviour && component.gameObject.activeInHierarchy)
            {
                Wake(behaviour);
            }
        }

        static void Wake(MonoBehaviour behaviour)
        {
            behaviour.m_Awoken = true;
            Call(behaviour, "Awake");
            if (behaviour.enabled && behaviour.gameObject.activeInHierarchy)
            {
                Call(behaviour, "OnEnable");
            }
        }

        internal static void Activate(GameObject go, bool active)
        {
            if (s_Building || go.m_Prefab) return;
            foreach (var g in Hierarchy(go, false).ToArray())
            {
                foreach (var behaviour in g.m_Components.OfType<MonoBehaviour>().ToArray())
                {
                    if (active && !behaviour.m_Awoken)
                    {
                        Wake(behaviour);
                    }
                    else if (behaviour.m_Awoken && behaviour.enabled)
                    {
                        Call(behaviour, active ? "OnEnable" : "OnDisable");
                    }
                }
            }
        }

        static void Flush()
        {
            while (s_ToDestroy.Count > 0)
            {
                var batch = s_ToDestroy.ToArray();
                s_ToDestroy.Clear();
                foreach (var obj in batch)
                {
                    DestroyNow(obj);
                }
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is Component component && !(component is Transform))
            {
                if (component is MonoBehaviour behaviour && behaviour.m_Awoken && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    Call(behaviour, "OnDisable");
                }
                // No OnDestroy message is sent for a destroyed behaviour here, unlike Unity.
                component.m_Destroyed = true;
                component.gameObject.m_Components.Remove(component);
                s_Components.Remove(component);
                return;
            }
            var root = obj as GameObject ?? ((Component)obj).gameObject;
            if (root.activeInHierarchy)
            {
                Activate(root, false);
            }
            foreach (var go in Hierarchy(root, true).ToArray())
            {
                // Objects destroyed with the whole hierarchy also receive no OnDestroy, unlike
                // Unity; their behaviours only get OnDisable, from Activate.
                go.m_Destroyed = true;
                foreach (var c in go.m_Components)
                {
                    c.m_Destroyed = true;
                    s_Components.Remove(c);
                }
            }
            root.transform.m_Parent?.m_Children.Remove(root.transform);
        }
    }
}
