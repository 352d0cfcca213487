// A plain stand-in for Unity (not Unity): the scene manager and the player's frame loop, and Host, this
// stand-in's own API for the example and the tests: register scenes, run frames, press keys, click buttons.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        // Loads at the end of the frame.
        public static void LoadScene(int sceneBuildIndex) => Host.pendingScene = sceneBuildIndex;

        public static void LoadScene(string sceneName)
        {
            int index = Host.scenes.FindIndex(s => s.name == sceneName);
            if (index < 0)
                Debug.Log($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
            else
                LoadScene(index);
        }

        public static Scene GetActiveScene() => Host.active;
    }
}

namespace UnityEngine
{
    using SceneManagement;

    public static class Host
    {
        internal static readonly List<(string name, Action build)> scenes = new();
        internal static readonly List<GameObject> objects = new();
        static readonly List<(MonoBehaviour owner, IEnumerator routine, float wake, int frame)> routines = new();
        internal static Scene active;
        internal static int? pendingScene;
        internal static bool building;

        // Set by Application.Quit: Run stops.
        public static bool quit;
        // What Debug.LogException logged: exceptions in messages and callbacks, which Unity logs and goes on.
        public static readonly List<Exception> errors = new();

        public static void AddScene(string name, Action build) => scenes.Add((name, build));

        // Frames of 1/60 s: Start, input, FixedUpdate and physics, Update, coroutines, LateUpdate, then a scene load.
        public static void Run(int frames = 1)
        {
            for (int i = 0; i < frames && !quit; i++)
            {
                Time.frameCount++;
                Time.deltaTime = Time.timeScale / 60;
                Time.time += Time.deltaTime;
                foreach (var b in Live().Where(b => !b.started))
                {
                    b.started = true;
                    b.Send("Start");
                }
                InputAction.UpdateAll();
                if (Time.timeScale > 0)
                {
                    Send("FixedUpdate");
                    Physics.Step();
                }
                Send("Update");
                foreach (var r in routines.ToList())
                    if (!r.owner || !r.owner.gameObject.activeInHierarchy)
                        routines.Remove(r);
                    else if (r.frame < Time.frameCount && Time.time >= r.wake)
                    {
                        routines.Remove(r);
                        Advance(r.owner, r.routine);
                    }
                Send("LateUpdate");
                if (pendingScene is int scene)
                {
                    pendingScene = null;
                    Load(scene);
                }
            }
        }

        static List<Behaviour> Live() => objects.SelectMany(g => g.components).OfType<Behaviour>().Where(b => b.isActiveAndEnabled).ToList();

        static void Send(string message)
        {
            foreach (var b in Live())
                if (b.started && b.isActiveAndEnabled)
                    b.Send(message);
        }

        // The old scene is disabled and destroyed, the new one is built, then woken.
        static void Load(int index)
        {
            foreach (var g in objects.ToList())
                Object.Destroy(g);
            objects.Clear();
            routines.Clear();
            active = new Scene { name = scenes[index].name, buildIndex = index };
            building = true;
            scenes[index].build();
            building = false;
            foreach (var b in objects.ToList().SelectMany(g => g.components.OfType<Behaviour>().ToList()))
                b.Refresh();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Advance(owner, routine);
            return new Coroutine();
        }

        static void Advance(MonoBehaviour owner, IEnumerator routine)
        {
            try
            {
                if (routine.MoveNext())
                    routines.Add((owner, routine, Time.time + (routine.Current is WaitForSeconds w ? w.seconds : 0), Time.frameCount));
            }
            catch (Exception e) { Debug.LogException(e); }
        }

        // Controls by Input System path, such as "<Keyboard>/space" or "<Mouse>/rightButton".
        public static void Press(string control)
        {
            InputAction.pressed.Add(control);
            InputAction.justPressed.Add(control);
        }

        public static void Release(string control) => InputAction.pressed.Remove(control);

        // "<Mouse>/delta" for the next frame.
        public static void MoveMouse(Vector2 delta) => InputAction.mouseDelta += delta;

        // Clicks the active, interactable button of that name; false when there is none.
        public static bool Click(string button)
        {
            var b = Object.FindObjectsOfType<Button>().FirstOrDefault(x => x.name == button && x.interactable);
            if (b == null)
                return false;
            EventSystems.EventSystem.current.currentSelectedGameObject = b.gameObject;
            try { b.onClick.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }

        // Sets a [SerializeField] field by name, as a scene file would.
        public static T Set<T>(this T target, string field, object value)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
                if (t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f)
                {
                    f.SetValue(target, value);
                    return target;
                }
            throw new MissingFieldException(target.GetType().Name, field);
        }
    }
}
