// A plain stand-in for Unity's engine core (not Unity): objects, components and their messages, time,
// application, resources, screen and placeholder art and sound, with only the members that the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;
        public virtual string name { get => objectName; set => objectName = value; }

        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (a is null || a.destroyed) && (b is null || b.destroyed);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;

        /// <summary>
        /// The object is marked destroyed at once in this stub, whereas Unity destroys it after the
        /// current frame's Update loop.
        /// </summary>
        public static void Destroy(Object obj) => obj.Destroyed();
        internal virtual void Destroyed() => destroyed = true;

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object
            => Host.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();
        bool active = true;
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; }

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Host.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            foreach (var b in Tree().SelectMany(g => g.components.OfType<Behaviour>()).ToList())
                b.Refresh();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            (c as Behaviour)?.Refresh();
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => Tree().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).FirstOrDefault();
        public bool CompareTag(string tag) => this.tag == tag;
        /// <summary>
        /// The name is matched whole in this stub, while Unity also treats a name containing '/' as
        /// a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Host.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        internal IEnumerable<GameObject> Tree() => transform.children.SelectMany(t => t.gameObject.Tree()).Prepend(this);

        internal override void Destroyed()
        {
            destroyed = true;
            foreach (var c in components.ToList())
                c.Destroyed();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);

        internal override void Destroyed()
        {
            destroyed = true;
            gameObject.components.Remove(this);
            (this as Behaviour)?.Refresh();
        }
    }

    public class Behaviour : Component
    {
        static readonly Dictionary<(Type, string), MethodInfo> messages = new();
        bool isEnabled = true, awoken, live;
        internal bool started;

        public bool enabled { get => isEnabled; set { isEnabled = value; Refresh(); } }
        public bool isActiveAndEnabled => isEnabled && gameObject.activeInHierarchy;

        // Calls Awake once the object is active, then OnEnable or OnDisable when that state changes.
        internal void Refresh()
        {
            if (Host.building)
                return;
            if (!awoken && gameObject.activeInHierarchy && !destroyed)
            {
                awoken = true;
                Send("Awake");
            }
            bool on = isActiveAndEnabled && !destroyed;
            if (on == live)
                return;
            live = on;
            Send(on ? "OnEnable" : "OnDisable");
        }

        // Messages are found by name, private ones included, as Unity does; an exception is logged.
        internal void Send(string message, params object[] args)
        {
            var key = (GetType(), message);
            if (!messages.TryGetValue(key, out var method))
                messages[key] = method = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
            try { method?.Invoke(this, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);
        public static void print(object message) => Debug.Log(message);
    }

    public sealed class Coroutine { }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            // Parent scale is ignored in this stub, unlike Unity, whose world position also
            // applies each parent's scale.
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;

        public void LookAt(Transform target)
        {
            var d = target.position - position;
            rotation = Quaternion.Euler(-MathF.Atan2(d.y, MathF.Sqrt(d.x * d.x + d.z * d.z)) * 180 / MathF.PI, MathF.Atan2(d.x, d.z) * 180 / MathF.PI, 0);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);

        public static void LogException(Exception exception)
        {
            Host.errors.Add(exception);
            Console.Error.WriteLine(exception);
        }
    }

    public static class Random
    {
        static readonly System.Random random = new();
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        // PERSISTENT_DATA_PATH, else Unity's own place on Linux.
        public static string persistentDataPath => Directory.CreateDirectory(Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") is { Length: > 0 } path
            ? path : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config/unity3d/DefaultCompany/Parkour")).FullName;

        public static void Quit() => Host.quit = true;
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) => this.text = text;
    }

    public static class Resources
    {
        // Reads the file of that name from the Resources folder beside the build.
        public static T Load<T>(string path) where T : Object
            => Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), path + ".*").Select(f => new TextAsset(File.ReadAllText(f)) as T).FirstOrDefault();
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState;
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public struct Resolution
    {
        public int width, height;
    }

    // A display with a few modes; SetResolution records the choice.
    public static class Screen
    {
        public static Resolution[] resolutions { get; } = { new() { width = 1280, height = 720 }, new() { width = 1600, height = 900 }, new() { width = 1920, height = 1080 } };
        public static Resolution currentResolution => resolutions[^1];
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static FullScreenMode fullScreenMode { get; private set; }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = fullscreenMode;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount;
    }

    public class Sprite : Object { }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Only the flag changes in this stub; no sound plays, and unlike Unity it is set even when
        /// there is no clip.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
    }

    public class AudioLowPassFilter : Behaviour { }

    public class Canvas : Behaviour { }

    public class RectTransform : Component
    {
        public Vector2 sizeDelta, anchoredPosition;
    }
}
