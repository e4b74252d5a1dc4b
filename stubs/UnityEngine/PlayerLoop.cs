// A stand-in for the Unity engine: the player loop, coroutines, scenes, time, PlayerPrefs and the screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    /// <summary>
    /// What Unity's player does: builds scenes through the host's builders and runs frames of 1/60 s.
    /// </summary>
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> objects = new();
        internal static readonly List<Behaviour> behaviours = new();
        internal static readonly List<Coroutine> coroutines = new();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new();
        static bool loading;
        static double fixedTime;
        internal static int frameCount;
        internal static string activeScene = "", pendingScene;

        /// <summary>The host's builder of each scene, by the scene's name.</summary>
        public static readonly Dictionary<string, Action> Scenes = new();

        public static bool Quit { get; internal set; }

        public static IEnumerable<GameObject> Objects => objects.ToArray();

        /// <summary>Destroys everything, the kept objects too, for a new start.</summary>
        public static void Reset()
        {
            foreach (var o in objects)
                foreach (var c in o.components.Prepend<Object>(o)) c.destroyed = true;
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            InputActionAsset.loaded.Clear();
            pendingScene = null;
            Quit = false;
            fixedTime = 0;
            Screen.SetResolution(1280, 720, false);
        }

        /// <summary>Destroys every object that DontDestroyOnLoad did not keep and builds the scene.</summary>
        public static void LoadScene(string name)
        {
            foreach (var o in objects.Where(o => o.transform.parent == null && !o.keep).ToList()) Destroy(o);
            activeScene = name;
            loading = true;
            Scenes[name]();
            loading = false;
            // Awake and OnEnable come once the whole scene is built, so serialized fields are set first.
            foreach (var b in behaviours.ToList()) if (!b.awoken && b.gameObject.activeInHierarchy) Wake(b);
        }

        public static void Frame()
        {
            frameCount++;
            foreach (var b in behaviours.ToList())
                if (b.live && !b.started) { b.started = true; Call(b, "Start"); }
            for (fixedTime += Time.deltaTime; fixedTime >= Time.fixedDeltaTime; fixedTime -= Time.fixedDeltaTime) Each("FixedUpdate");
            // No LateUpdate pass follows, unlike Unity's frame.
            Each("Update");
            coroutines.RemoveAll(c => !c.owner.gameObject.activeInHierarchy);
            foreach (var c in coroutines.ToList()) if (coroutines.Contains(c)) c.Step(Time.deltaTime);
            if (pendingScene != null)
            {
                var name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
        }

        static void Each(string method)
        {
            foreach (var b in behaviours.ToList()) if (b.live && b.started) Call(b, method);
        }

        internal static void Added(Component c)
        {
            if (c is not Behaviour b) return;
            behaviours.Add(b);
            if (!loading && b.gameObject.activeInHierarchy) Wake(b);
        }

        static void Wake(Behaviour b)
        {
            b.awoken = true;
            Call(b, "Awake");
            if (b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
        }

        static IEnumerable<GameObject> Subtree(GameObject root) =>
            root.transform.children.SelectMany(t => Subtree(t.gameObject)).Prepend(root).ToList();

        static IEnumerable<Behaviour> BehavioursIn(GameObject root) => Subtree(root).SelectMany(o => o.components).OfType<Behaviour>().ToList();

        internal static List<Behaviour> Live(GameObject root) => BehavioursIn(root).Where(b => b.live).ToList();

        /// <summary>After SetActive: OnDisable for what stopped being live, Awake or OnEnable for what started.</summary>
        internal static void Changed(GameObject root, List<Behaviour> wasLive)
        {
            foreach (var b in BehavioursIn(root))
            {
                if (wasLive.Contains(b)) { if (!b.live) Call(b, "OnDisable"); }
                else if (loading || !b.gameObject.activeInHierarchy) continue;
                else if (!b.awoken) Wake(b);
                else if (b.enabled) Call(b, "OnEnable");
            }
        }

        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var wasLoading = loading;
            loading = true;
            var clone = Copy(original, parent);
            clone.name = original.name + "(Clone)";
            loading = wasLoading;
            foreach (var b in BehavioursIn(clone)) if (!loading && b.gameObject.activeInHierarchy) Wake(b);
            return clone;
        }

        // The clone shares no state with its original.
        static GameObject Copy(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name) { activeSelf = original.activeSelf };
            copy.transform.SetParent(parent);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.localRotation = original.transform.localRotation;
            foreach (var c in original.components.Skip(1))
            {
                var component = c.Clone();
                component.gameObject = copy;
                if (component is Behaviour b) b.awoken = b.started = false;
                copy.components.Add(component);
                Added(component);
            }
            foreach (var child in original.transform.children) Copy(child.gameObject, copy.transform);
            return copy;
        }

        internal static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                foreach (var b in Live(go)) Call(b, "OnDisable");
                foreach (var o in Subtree(go))
                {
                    foreach (var c in o.components.Prepend<Object>(o)) c.destroyed = true;
                    objects.Remove(o);
                }
                go.transform.SetParent(null);
                behaviours.RemoveAll(b => b.destroyed);
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b && b.live) Call(b, "OnDisable");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                behaviours.Remove(c as Behaviour);
            }
        }

        /// <summary>Calls a lifecycle method by name, private ones too; only the most derived one.</summary>
        internal static void Call(Behaviour b, string name)
        {
            var key = (b.GetType(), name);
            if (!methods.TryGetValue(key, out var method))
            {
                for (var t = b.GetType(); method == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                methods[key] = method;
            }
            try { method?.Invoke(b, null); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new();
        object wait;
        float waited;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Step(float deltaTime)
        {
            waited += deltaTime;
            if (wait is WaitForSeconds w && waited < w.seconds - 1e-5f) return;
            if (wait is WaitUntil u && !u.predicate()) return;
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                if (!top.MoveNext()) { stack.Pop(); continue; }
                // Only WaitForSeconds, WaitUntil and nested IEnumerators are waited on. Any other
                // yielded value, including a Coroutine from StartCoroutine, resumes on the next
                // frame, where Unity would wait for that coroutine to finish.
                wait = top.Current;
                waited = 0;
                if (wait is IEnumerator nested) stack.Push(nested);
                else return;
            }
            PlayerLoop.coroutines.Remove(this);
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitUntil
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
    }

    public static class Time
    {
        /// <summary>
        /// Always a fixed 1/60, even inside FixedUpdate, where Unity's deltaTime reports
        /// fixedDeltaTime.
        /// </summary>
        public static float deltaTime => 1f / 60;
        public static float fixedDeltaTime => 0.02f;
    }

    public static class Application
    {
        /// <summary>
        /// Only sets a flag for the host; unlike Unity's player, nothing shuts down.
        /// </summary>
        public static void Quit() => PlayerLoop.Quit = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    /// <summary>Kept between runs in PlayerPrefs.txt in the working folder, a key and its value a line.</summary>
    public static class PlayerPrefs
    {
        const string path = "PlayerPrefs.txt";
        static readonly Dictionary<string, string> values = File.Exists(path)
            ? File.ReadAllLines(path).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1])
            : new();

        public static float GetFloat(string key, float defaultValue = 0) =>
            values.TryGetValue(key, out var v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;

        public static int GetInt(string key, int defaultValue = 0) =>
            values.TryGetValue(key, out var v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;

        public static void SetFloat(string key, float value) => Set(key, value.ToString(CultureInfo.InvariantCulture));

        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));

        public static void DeleteAll() => Set(null, null);

        static void Set(string key, string value)
        {
            if (key == null) values.Clear();
            else values[key] = value;
            // Rewrites the whole file on every set, where Unity keeps changes in memory until
            // PlayerPrefs.Save or quit.
            File.WriteAllLines(path, values.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed list of two modes, where Unity reports the monitor's supported resolutions.
        /// </summary>
        public static Resolution[] resolutions { get; } =
        {
            new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1920, height = 1080 }
        };

        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;

        /// <summary>
        /// The fullscreen argument is ignored and the size applies at once; in Unity the switch
        /// happens when the current frame is finished.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = PlayerLoop.activeScene };

        /// <summary>Takes effect at the end of the frame, as in Unity.</summary>
        public static void LoadScene(string sceneName) => PlayerLoop.pendingScene = sceneName;
    }
}
