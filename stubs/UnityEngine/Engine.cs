// Stands in for the Unity engine, which can't run here: the player loop, coroutines, time, scene
// loads, key input and the services the scripts call. Engine is the host side that the example
// and the tests drive; it simulates no physics and draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static string activeScene = "", pendingScene;
        internal static int building;
        internal static double clock, fixedClock;
        static long tick;

        /// <summary>Set by Application.Quit; the host ends when it sees it.</summary>
        public static bool quit;
        /// <summary>Exceptions thrown by the scripts, which the engine logs and survives.</summary>
        public static readonly List<Exception> errors = new List<Exception>();

        public static void RegisterScene(string name, Action builder) { builders[name] = builder; }

        /// <summary>Builds the scene at once, as the first scene of a start.</summary>
        public static void LoadScene(string name)
        {
            pendingScene = null;
            foreach (GameObject root in objects.Where(g => g.transform.parent == null && !g.kept).ToList()) Kill(root);
            activeScene = name;
            Time.timeSinceLevelLoad = 0;
            building++;
            try { builders[name](); }
            finally { building--; }
            foreach (GameObject root in objects.Where(g => g.transform.parent == null).ToList()) Sync(root);
        }

        /// <summary>Ends every object, kept ones too, and the engine's own state.</summary>
        public static void EndWorld()
        {
            foreach (GameObject root in objects.Where(g => g.transform.parent == null).ToList()) Kill(root);
            coroutines.Clear();
            destroyQueue.Clear();
            errors.Clear();
            pendingScene = null;
            quit = false;
            clock = fixedClock = 0;
            Time.time = Time.timeSinceLevelLoad = 0;
            Time.timeScale = 1;
            Physics.gravity = new Vector3(0, -9.81f, 0);
            Input.Clear();
        }

        /// <summary>Takes the object out of the scene as a prefab: never updated, never found.</summary>
        public static void KeepOut(GameObject prefab)
        {
            prefab.prefab = true;
            foreach (Transform t in Descendants(prefab.transform).Prepend(prefab.transform)) objects.Remove(t.gameObject);
        }

        /// <summary>An object by name or by the end of its path, inactive ones included.</summary>
        public static GameObject Find(string path) { return objects.FirstOrDefault(g => PathEndsWith(g, path)); }

        public static IEnumerable<GameObject> Objects { get { return objects; } }

        public static void Frame()
        {
            if (pendingScene != null) LoadScene(pendingScene);
            // Every frame lasts exactly 1/60 s here, however long it really took, whereas Unity
            // measures the real time that has passed.
            Time.unscaledDeltaTime = 1 / 60f;
            Time.deltaTime = Time.unscaledDeltaTime * Time.timeScale;
            clock += Time.deltaTime;
            Time.time = (float)clock;
            Time.timeSinceLevelLoad += Time.deltaTime;
            Input.NextFrame();
            Starts();
            float frameDelta = Time.deltaTime;
            while (fixedClock + Time.fixedDeltaTime <= clock + 1e-7)
            {
                fixedClock += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Each("FixedUpdate");
                Resume(co => co.wait is WaitForFixedUpdate);
            }
            Time.deltaTime = frameDelta;
            Starts();
            long updateStart = tick;
            Each("Update");
            Resume(co => co.tick <= updateStart && Ready(co));
            foreach (Object o in destroyQueue.ToList())
            {
                if (o is GameObject g) Kill(g);
                else if (o is Component c && !c.destroyed)
                {
                    // Destroying a single script here calls OnDisable but not OnDestroy, while
                    // Unity also calls OnDestroy on a script that has woken.
                    if (c is MonoBehaviour m && m.live) { m.live = false; m.Call("OnDisable"); m.StopAllCoroutines(); }
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                }
            }
            destroyQueue.Clear();
        }

        static bool Ready(Coroutine co)
        {
            switch (co.wait)
            {
                case null: return true;
                case WaitForSeconds w: return clock >= co.until;
                case WaitUntil w: return w.predicate();
                case WaitForFixedUpdate w: return false;
                case Coroutine c: return false;
                default: return true;
            }
        }

        static List<MonoBehaviour> Scripts()
        {
            return objects.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        }

        static void Starts()
        {
            foreach (MonoBehaviour m in Scripts())
            {
                if (!m.live || m.started) continue;
                m.started = true;
                m.Call("Start");
            }
        }

        static void Each(string method)
        {
            foreach (MonoBehaviour m in Scripts()) if (m.live && m.started) m.Call(method);
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine co in coroutines.ToList()) if (!co.stopped && !co.done && ready(co)) Step(co);
            coroutines.RemoveAll(co => co.stopped || co.done);
        }

        /// <summary>Runs the coroutine to its next yield; one that ends resumes those waiting on it.</summary>
        internal static void Step(Coroutine co)
        {
            while (!co.stopped)
            {
                co.tick = ++tick;
                bool more;
                try { more = co.routine.MoveNext(); }
                catch (Exception e) { Log(e); co.stopped = true; return; }
                if (co.stopped) return;
                if (!more)
                {
                    co.done = true;
                    foreach (Coroutine waiter in co.waiters) Step(waiter);
                    return;
                }
                co.wait = co.routine.Current;
                if (co.wait is Coroutine child)
                {
                    if (child.done) continue;
                    child.waiters.Add(co);
                }
                if (co.wait is WaitForSeconds w) co.until = clock + w.seconds;
                return;
            }
        }

        internal static void Sync(GameObject g)
        {
            foreach (MonoBehaviour m in g.components.OfType<MonoBehaviour>().ToList()) Sync(m);
            foreach (Transform child in g.transform.children.ToList()) Sync(child.gameObject);
        }

        /// <summary>Awake once the object is active, then OnEnable or OnDisable as it turns on or off.</summary>
        internal static void Sync(MonoBehaviour m)
        {
            if (building > 0 || m.destroyed) return;
            if (m.gameObject.activeInHierarchy && !m.awoken)
            {
                m.awoken = true;
                m.Call("Awake");
            }
            bool on = m.gameObject.activeInHierarchy;
            bool want = on && m.awoken && m.enabled;
            if (want != m.live)
            {
                m.live = want;
                m.Call(want ? "OnEnable" : "OnDisable");
            }
            if (!on) m.StopAllCoroutines();
        }

        static void Kill(GameObject root)
        {
            if (root.destroyed) return;
            root.dying = true;
            Sync(root);
            foreach (Transform t in Descendants(root.transform).Prepend(root.transform).ToList())
            {
                t.gameObject.destroyed = true;
                foreach (MonoBehaviour m in t.gameObject.components.OfType<MonoBehaviour>()) if (m.awoken) m.Call("OnDestroy");
                foreach (Component c in t.gameObject.components) c.destroyed = true;
                objects.Remove(t.gameObject);
            }
            root.transform.SetParent(null);
        }

        static IEnumerable<Transform> Descendants(Transform t)
        {
            return t.children.SelectMany(c => Descendants(c).Prepend(c));
        }

        internal static GameObject Clone(GameObject source)
        {
            var map = new Dictionary<Object, Object>();
            building++;
            GameObject copy = CloneTree(source, null, map);
            copy.name = source.name + "(Clone)";
            foreach (Component c in map.Values.OfType<Component>())
            {
                for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.GetValue(c) is Object value && map.TryGetValue(value, out Object mapped)) f.SetValue(c, mapped);
                    }
                }
            }
            building--;
            Sync(copy);
            return copy;
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            go.SetActive(source.activeSelf);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            go.transform.SetParent(parent);
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components.Skip(1))
            {
                var k = (Component)c.Copy();
                if (k is MonoBehaviour m) m.awoken = m.live = m.started = false;
                map[c] = go.AddCopy(k);
            }
            foreach (Transform child in source.transform.children) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        internal static bool PathEndsWith(GameObject g, string path)
        {
            string[] parts = path.Trim('/').Split('/');
            Transform t = g.transform;
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
            {
                if (t == null || t.gameObject.name != parts[i]) return false;
            }
            return !path.StartsWith("/") || t == null;
        }

        internal static void Call(object target, string method)
        {
            var key = (target.GetType(), method);
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                methods[key] = m;
            }
            if (m != null) Guard(() => m.Invoke(target, null));
        }

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (TargetInvocationException e) { Log(e.InnerException); }
            catch (Exception e) { Log(e); }
        }

        static void Log(Exception e)
        {
            errors.Add(e);
            Console.Error.WriteLine(e);
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal double until;
        internal long tick;
        internal bool stopped, done;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class WaitUntil
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
    }

    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>();
        static HashSet<string> down = new HashSet<string>(), up = new HashSet<string>();
        static HashSet<string> pressing = new HashSet<string>(), releasing = new HashSet<string>();
        static Dictionary<string, string[]> buttons;

        public static bool GetKeyDown(string key) { return down.Contains(key); }
        public static bool GetKeyUp(string key) { return up.Contains(key); }

        /// <summary>Reads the virtual buttons of ProjectSettings/InputManager.json beside the program.</summary>
        public static bool GetButton(string buttonName)
        {
            if (buttons == null)
            {
                string json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "InputManager.json"));
                buttons = JsonConvert.DeserializeObject<InputManager>(json).axes
                    .ToDictionary(a => a.name, a => new[] { a.positiveButton, a.altPositiveButton });
            }
            if (!buttons.TryGetValue(buttonName, out string[] keys)) throw new ArgumentException("Input Button " + buttonName + " is not setup.");
            return keys.Any(k => k != null && held.Contains(k));
        }

        class InputManager
        {
            public List<Axis> axes = new List<Axis>();
        }

        class Axis
        {
            public string name, positiveButton, altPositiveButton;
        }

        /// <summary>Host side: a key goes down; GetKeyDown is true for the next frame.</summary>
        public static void Press(string key) { held.Add(key); pressing.Add(key); }

        /// <summary>Host side: a key goes up; GetKeyUp is true for the next frame.</summary>
        public static void Release(string key) { held.Remove(key); releasing.Add(key); }

        internal static void NextFrame()
        {
            down = pressing;
            up = releasing;
            pressing = new HashSet<string>();
            releasing = new HashSet<string>();
        }

        internal static void Clear()
        {
            held.Clear();
            NextFrame();
            NextFrame();
        }
    }

    public static class Application
    {
        static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UnityStandIn");

        /// <summary>The host and the tests may point it elsewhere.</summary>
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(dataPath); return dataPath; }
            set { dataPath = value; }
        }

        /// <summary>
        /// Only stored here, since frames run only when the host calls Frame; Unity caps its frame
        /// rate to this value.
        /// </summary>
        public static int targetFrameRate { get; set; }

        public static void Quit() { Engine.quit = true; }
    }

    /// <summary>Kept in PlayerPrefs.json in persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, int> Read()
        {
            return File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, int>>(File.ReadAllText(FilePath)) : new Dictionary<string, int>();
        }

        public static bool HasKey(string key) { return Read().ContainsKey(key); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Read().TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> prefs = Read();
            prefs[key] = value;
            // Each SetInt rewrites the file at once, while Unity keeps changes in memory and
            // writes them on quit or on PlayerPrefs.Save.
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(prefs));
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class Resources
    {
        /// <summary>Reads a file of that name from the Resources folder beside the program.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, path + ".*").FirstOrDefault() : null;
            // Any type other than TextAsset gives null in this stub, while Unity loads assets of
            // that type.
            if (file == null || typeof(T) != typeof(TextAsset)) return null;
            return (T)(Object)new TextAsset(File.ReadAllText(file));
        }
    }

    /// <summary>Hands on to Newtonsoft.Json, public fields as the engine's serializer takes them.</summary>
    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft.Json also writes public properties and skips private [SerializeField] fields,
        /// which Unity's JsonUtility does the other way round.
        /// </summary>
        public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj); }
        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json); }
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
        /// <summary>Takes effect at the start of the next frame.</summary>
        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }
        public static Scene GetActiveScene() { return new Scene { name = Engine.activeScene }; }
    }
}
