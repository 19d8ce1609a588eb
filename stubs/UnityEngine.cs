// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement) and TextMeshPro (TMPro): only the
// members that the scripts call. Unity does not run here; stubs/Player.cs plays the engine's frames with these types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        internal bool destroyed;

        // Unity's destroyed objects test false, as Horseman's `board[x, y]` relies on.
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
                foreach (MonoBehaviour mb in MonoBehaviour.Live.ToArray())
                    if (mb.gameObject == go)
                        Destroy(mb);
            if (obj is MonoBehaviour behaviour && MonoBehaviour.Live.Remove(behaviour))
                behaviour.SendMessage("OnDestroy");
            obj.destroyed = true;
        }
    }

    public class Transform
    {
        public Vector3 position;
        public Vector3 localScale = Vector3.one;
    }

    public class GameObject : Object
    {
        public string name;
        public Transform transform = new Transform();

        public GameObject(string name = "GameObject") { this.name = name; }

        /// <summary>As in Unity, the component is live at once and its Awake runs before this returns.</summary>
        public T AddComponent<T>() where T : MonoBehaviour, new() => (T)AddComponent(typeof(T), null);

        /// <summary>The player's scene loading fills the serialized fields between creation and Awake.</summary>
        internal MonoBehaviour AddComponent(Type type, Action<MonoBehaviour> deserialize)
        {
            var behaviour = (MonoBehaviour)Activator.CreateInstance(type);
            behaviour.gameObject = this;
            deserialize?.Invoke(behaviour);
            MonoBehaviour.Live.Add(behaviour);
            behaviour.SendMessage("Awake");
            return behaviour;
        }
    }

    public class MonoBehaviour : Object
    {
        /// <summary>Every live component, in the order they were added: the player calls their Start and Update.</summary>
        internal static readonly List<MonoBehaviour> Live = new List<MonoBehaviour>();
        internal bool started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        /// <summary>Calls the script's own message method (Awake, Start, Update, OnDestroy), public or private.</summary>
        public void SendMessage(string methodName)
        {
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(this, null);
        }
    }

    public struct Vector2Int
    {
        public int x;
        public int y;

        public Vector2Int(int x, int y) { this.x = x; this.y = y; }

        public int this[int index] => index == 0 ? x : index == 1 ? y : throw new IndexOutOfRangeException($"Invalid Vector2Int index {index}");
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 zero => new Vector3(0, 0, 0);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static bool operator ==(Vector3 a, Vector3 b) => Distance(a, b) < 1e-5f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public static float Distance(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return MathF.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            float distance = Distance(current, target);
            if (distance <= maxDistanceDelta || distance == 0)
                return target;
            return current + (target - current) * (maxDistanceDelta / distance);
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Application
    {
        internal static bool quitting;

        /// <summary>The game's own folder under the user's local application data.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "WarGame");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void Quit() { quitting = true; }
    }

    /// <summary>Kept for the life of the process.</summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

        public static void SetInt(string key, int value) { prefs[key] = value; }
        public static int GetInt(string key) => prefs.TryGetValue(key, out object value) && value is int i ? i : 0;
        public static void SetString(string key, string value) { prefs[key] = value; }
        public static string GetString(string key) => prefs.TryGetValue(key, out object value) && value is string s ? s : "";
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene asked for; the player loads it after the current frame, as Unity does.</summary>
        internal static string pending;

        public static void LoadScene(string sceneName) { pending = sceneName; }
    }
}

namespace TMPro
{
    /// <summary>Stand-in for TextMeshPro's input field: the typed text alone.</summary>
    public class TMP_InputField
    {
        public string text = "";
    }
}
