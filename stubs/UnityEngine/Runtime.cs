// Stand-in for the rest of UnityEngine the scripts use: time, input, screen, camera, PlayerPrefs,
// remote settings, physics without a simulation, rendering and sound that hold state and print,
// and the native Android side (prints and records each call, answers what the host set).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public enum RuntimeInitializeLoadType { BeforeSceneLoad }

    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class Application
    {
        internal static bool s_Quit;
        public static int targetFrameRate;
        public static void Quit() { s_Quit = true; }
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at one sixtieth of a second in this stub, whereas Unity measures the last frame's
        /// real duration. Time.time is therefore frameCount / 60, so frame 120 gives 2 seconds.
        /// </summary>
        public static float deltaTime { get { return 1f / 60; } }
        public static int frameCount { get; internal set; }
        public static float time { get { return frameCount * deltaTime; } }
    }

    public static class Screen
    {
        public static int width { get; internal set; }
        public static int height { get; internal set; }
        public static Rect safeArea { get; internal set; }
    }

    public struct Touch
    {
        public Vector2 position;
    }

    /// <summary>One pointer, pressed, dragged and released by the host.</summary>
    public static class Input
    {
        internal static bool s_Down, s_Held, s_Up;
        internal static Vector3 s_Position;
        public static Vector3 mousePosition { get { return s_Position; } }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_Down; }
        public static bool GetMouseButton(int button) { return button == 0 && s_Held; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_Up; }
        /// <summary>
        /// Any index gives the one pointer here, while Unity only has touches below
        /// Input.touchCount.
        /// </summary>
        public static Touch GetTouch(int index) { return new Touch { position = s_Position }; }
    }

    /// <summary>An orthographic camera looking down +z.</summary>
    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5;
        /// <summary>
        /// Returns the first active Camera without checking for the MainCamera tag, which Unity
        /// requires.
        /// </summary>
        public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        float unit { get { return 2 * orthographicSize / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3((p.x - c.x) / unit + Screen.width / 2f, (p.y - c.y) / unit + Screen.height / 2f, p.z - c.z);
        }
    }

    /// <summary>In memory; with a file set by the host, loaded from it and saved on each change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values = new Dictionary<string, object>();
        static string s_Path;

        internal static void Open(string path)
        {
            s_Path = path;
            s_Values = path != null && File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path))
                : new Dictionary<string, object>();
        }

        static void Set(string key, object value)
        {
            s_Values[key] = value;
            Save();
        }

        static void Save()
        {
            if (s_Path != null)
            {
                File.WriteAllText(s_Path, JsonConvert.SerializeObject(s_Values));
            }
        }

        public static bool HasKey(string key) { return s_Values.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue = 0) { return s_Values.TryGetValue(key, out var v) && !(v is string) ? Convert.ToInt32(v) : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static string GetString(string key, string defaultValue = "") { return s_Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static void SetString(string key, string value) { Set(key, value); }

        public static void DeleteAll()
        {
            s_Values.Clear();
            Save();
        }
    }

    /// <summary>Values the host delivers as fetched from the server.</summary>
    public static class RemoteSettings
    {
        static readonly Dictionary<string, int> s_Values = new Dictionary<string, int>();
        public static event Action<bool, bool, int> Completed;
        public static event Action Updated;

        public static int GetInt(string key, int defaultValue = 0) { return s_Values.TryGetValue(key, out var v) ? v : defaultValue; }

        internal static void Fetched(string key, int value)
        {
            s_Values[key] = value;
            // Raises only Completed, with fixed arguments. Nothing in this stub raises Updated,
            // which Unity raises when new settings are fetched.
            Completed?.Invoke(true, true, 200);
        }

        internal static void Reset()
        {
            s_Values.Clear();
            Completed = null;
            Updated = null;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal object m_Wait;
        internal int m_Frame;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Until;
        public WaitForSeconds(float seconds) { m_Until = Time.time + seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal readonly int m_Scene;
        internal AsyncOperation(int scene) { m_Scene = scene; }
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionZ = 8, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public float sleepThreshold = 0.005f;
        public RigidbodyConstraints constraints;
    }

    public class PhysicMaterial : Object { }

    public class Collider : Component
    {
        public bool enabled = true;
        public PhysicMaterial material;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public override Bounds bounds { get { return new Bounds(transform.position, Vector3.one * (2 * radius)); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public override Bounds bounds { get { return new Bounds(transform.position, size); } }
    }

    public class Collision
    {
        public GameObject gameObject { get; }
        internal Collision(GameObject other) { gameObject = other; }
    }

    public static class LayerMask
    {
        /// <summary>Unity's built-in layers, then the project's own ("Border", layer 8).</summary>
        static readonly string[] s_Layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Border" };
        public static int NameToLayer(string name) { return Array.IndexOf(s_Layers, name); }
    }

    public static class Physics
    {
        /// <summary>Enabled colliders on the mask whose bounds meet the sphere.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            // Tests each collider's axis-aligned bounds rather than its shape. So a sphere near
            // the corner of a SphereCollider's bounding box can match here where Unity's test
            // would not.
            return Engine.Live<Collider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0
                && c.bounds.SqrDistance(position) <= radius * radius).ToArray();
        }
    }

    /// <summary>A blank placeholder with a name and a pixel rect.</summary>
    public class Sprite : Object
    {
        public Rect rect { get; set; }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class Animation : Behaviour
    {
        public string playing;
        /// <summary>
        /// Always returns true after recording the name, whereas Unity returns false when the
        /// animation cannot be played.
        /// </summary>
        public bool Play(string animation = "Default")
        {
            playing = animation;
            return true;
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public float pitch = 1;
        public void PlayOneShot(AudioClip clip) { Debug.Log("[audio] " + clip.name); }
    }

    public class Light : Behaviour
    {
        public float intensity = 1;
    }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    public class AndroidJavaObject
    {
        internal static readonly Dictionary<string, string> s_Answers = new Dictionary<string, string>();
        /// <summary>Every static call made, as printed.</summary>
        public static readonly List<string> Calls = new List<string>();
        readonly string m_ClassName;

        public AndroidJavaObject(string className) { m_ClassName = className; }

        public void CallStatic(string methodName, params object[] args)
        {
            var call = m_ClassName + "." + methodName + "(" + string.Join(", ", args.Select(a => a ?? "null")) + ")";
            Calls.Add(call);
            Debug.Log("[android] " + call);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            CallStatic(methodName, args);
            return GetStatic<T>(methodName);
        }

        public T GetStatic<T>(string fieldName)
        {
            return s_Answers.TryGetValue(fieldName, out var answer) ? (T)Convert.ChangeType(answer, typeof(T)) : default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
