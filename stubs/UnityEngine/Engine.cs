// Stand-in for the Unity engine: the player loop the host drives (frames on a virtual clock,
// lifecycle messages, end-of-frame destruction, scene loading) and cloning of objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The host's handle on the engine (the part a Unity player does itself).</summary>
    public static class Engine
    {
        static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<KeyValuePair<string, AsyncOperation>> pendingLoads = new List<KeyValuePair<string, AsyncOperation>>();
        static readonly List<Action> posted = new List<Action>();
        static int building;

        /// <summary>Builds the named scene's root objects; false when there is no such scene.</summary>
        public static Func<string, bool> SceneBuilder = name => false;
        /// <summary>Where Debug lines and the native stand-ins' output go.</summary>
        public static Action<string> Output = Console.WriteLine;
        public static bool QuitRequested { get; internal set; }

        internal static void Register(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
        internal static void Unregister(GameObject go) { roots.Remove(go); }
        internal static bool IsLive(GameObject go) { return !go.destroyed && !go.asset && roots.Contains(go.transform.root.gameObject); }

        public static GameObject[] Roots() { return roots.Where(r => !r.destroyed).ToArray(); }

        internal static IEnumerable<GameObject> AllSceneObjects()
        {
            return Roots().SelectMany(r => r.transform.Descendants(true)).Select(t => t.gameObject);
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            return AllSceneObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        }

        /// <summary>Sends Awake to the scripts under go that are active and not yet awake.</summary>
        internal static void Awaken(GameObject go)
        {
            if (building > 0 || !IsLive(go) || !go.activeInHierarchy) return;
            foreach (Transform t in go.transform.Descendants(true))
            {
                if (!t.gameObject.activeInHierarchy) continue;
                foreach (MonoBehaviour b in t.gameObject.components.OfType<MonoBehaviour>().ToList())
                    if (!b.awoken && b) { b.awoken = true; b.Invoke("Awake"); }
            }
        }

        /// <summary>Sets null public arrays and lists of a new component to empty ones.</summary>
        internal static void EmptyCollections(Component c)
        {
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (f.GetValue(c) != null) continue;
                if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                    f.SetValue(c, Activator.CreateInstance(f.FieldType));
            }
        }

        /// <summary>One frame: Start, the fixed steps (FixedUpdate, collisions), Update, OnGUI,
        /// then destruction and scene loads.</summary>
        public static void Frame()
        {
            // Unity measures each frame's real length. Here every frame moves the clock by
            // 1/targetFrameRate, or 1/30 s while the rate is unset (-1), so at 60 fps Time.time
            // grows by about 0.0167 each frame.
            float dt = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
            Time.deltaTime = dt;
            Time.time += dt;
            Action[] messages = posted.ToArray();
            posted.Clear();
            foreach (Action m in messages) m();
            Run(b => { if (!b.started) { b.started = true; b.Invoke("Start"); } }, true);
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Run(b => b.Invoke("FixedUpdate"));
                Physics.Step();
            }
            Time.deltaTime = dt;
            Run(b => b.Invoke("Update"));
            // Unity calls OnGUI several times a frame, once per GUI event. Here it is called once,
            // after Update.
            Run(b => b.Invoke("OnGUI"));
            EndFrame();
            Input.EndFrame();
        }

        static void Run(Action<MonoBehaviour> call, bool starting = false)
        {
            foreach (MonoBehaviour b in Behaviours())
                if (b && b.enabled && b.gameObject.activeInHierarchy && b.awoken && (b.started || starting))
                    call(b);
        }

        static void EndFrame()
        {
            while (destroyQueue.Count > 0)
            {
                Object[] list = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in list) DestroyNow(o);
            }
            var loads = pendingLoads.ToArray();
            pendingLoads.Clear();
            foreach (var l in loads)
            {
                // Unity loads an async scene over later frames. Here each requested load runs in
                // full at the end of the frame it was asked for, and only then is isDone set.
                LoadScene(l.Key, l.Value.additive);
                l.Value.isDone = true;
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            GameObject go = o as GameObject;
            if (go == null)
            {
                Component c = (Component)o;
                if (c is MonoBehaviour && ((MonoBehaviour)c).awoken) ((MonoBehaviour)c).Invoke("OnDestroy");
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                return;
            }
            foreach (Transform t in go.transform.Descendants(true).Reverse())
                foreach (Component c in t.gameObject.components.ToList())
                    if (c is MonoBehaviour && ((MonoBehaviour)c).awoken && !c.destroyed) ((MonoBehaviour)c).Invoke("OnDestroy");
            foreach (Transform t in go.transform.Descendants(true))
            {
                t.gameObject.destroyed = true;
                foreach (Component c in t.gameObject.components) c.destroyed = true;
            }
            if (go.transform._parent != null) go.transform._parent.children.Remove(go.transform);
            roots.Remove(go);
        }

        /// <summary>Loads a scene now: a single load first destroys all but the kept objects.</summary>
        public static void LoadScene(string name, bool additive = false)
        {
            if (!additive)
                foreach (GameObject r in Roots()) if (!r.keep) DestroyNow(r);
            List<GameObject> before = Roots().ToList();
            building++;
            bool found;
            try { found = SceneBuilder(name); }
            finally { building--; }
            if (!found) throw new ArgumentException("Level '" + name + "' couldn't be loaded because it is not in the scene table");
            Application.loadedLevelName = name;
            Output("[scene] " + name + (additive ? " (additive)" : ""));
            foreach (GameObject r in Roots()) if (!before.Contains(r)) Awaken(r);
        }

        /// <summary>Runs a message from outside the engine (the native side) at the next frame.</summary>
        public static void Post(Action message) { posted.Add(message); }

        internal static AsyncOperation LoadLater(string name, bool additive)
        {
            AsyncOperation op = new AsyncOperation { additive = additive };
            pendingLoads.Add(new KeyValuePair<string, AsyncOperation>(name, op));
            return op;
        }

        /// <summary>Clears every object and the clock, as a fresh start of the player.</summary>
        public static void Reset()
        {
            foreach (GameObject r in Roots()) DestroyNow(r);
            destroyQueue.Clear();
            pendingLoads.Clear();
            posted.Clear();
            Time.time = Time.fixedTime = 0;
            QuitRequested = false;
            Application.targetFrameRate = -1;
            Input.Reset();
            Physics.Reset();
            Random.Reset();
        }

        internal static GameObject Clone(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(parent == null ? src.name + "(Clone)" : src.name, false)
            {
                layer = src.layer, tag = src.tag, activeSelfFlag = src.activeSelfFlag, placeholder = src.placeholder
            };
            map[src] = go;
            map[src.transform] = go.transform;
            Transform t = go.transform, s = src.transform;
            t.localPosition = s.localPosition; t.localRotation = s.localRotation; t.localScale = s.localScale;
            if (parent != null) { t._parent = parent; parent.children.Add(t); }
            foreach (Component c in src.components.Skip(1))
            {
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = go;
                go.components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in s.children.ToList()) Clone(child.gameObject, t, map);
            if (parent == null)
                foreach (KeyValuePair<Object, Object> p in map.ToList())
                    if (p.Key is Component && !(p.Key is Transform)) CopyFields(p.Key, p.Value, map);
            return go;
        }

        /// <summary>Copies what Unity serializes: public fields of the game's scripts and the whole
        /// state of the stand-in components; references inside the copied tree point at the copy.</summary>
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type type = from.GetType(); type != typeof(Component) && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                bool standIn = type.Assembly == typeof(Engine).Assembly || type.Assembly.GetName().Name == "Plugins";
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || standIn) && !f.IsInitOnly)
                        f.SetValue(to, Remap(f.GetValue(from), map));
            }
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            Object o = v as Object;
            if (!ReferenceEquals(o, null)) return map.ContainsKey(o) ? map[o] : o;
            Array a = v as Array;
            if (a != null)
            {
                Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Remap(a.GetValue(i), map), i);
                return n;
            }
            IList l = v as IList;
            if (l != null && v.GetType().IsGenericType)
            {
                IList n = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in l) n.Add(Remap(e, map));
                return n;
            }
            return v;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>The player's clock is virtual: real time is game time.</summary>
        public static float realtimeSinceStartup { get { return time; } }
    }

    public sealed class AsyncOperation
    {
        internal bool additive;
        public bool isDone { get; internal set; }
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = "";
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Unity reports the device's language, but this stub always answers English.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        public static AsyncOperation LoadLevelAsync(string name) { return Engine.LoadLater(name, false); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Engine.LoadLater(name, true); }

        /// <summary>
        /// Unity opens the address in the system browser, but this stub only writes it to Output.
        /// </summary>
        public static void OpenURL(string url) { Engine.Output("[url] " + url); }

        public static void Quit()
        {
            foreach (GameObject r in Engine.Roots())
                foreach (Transform t in r.transform.Descendants(true))
                    t.gameObject.SendMessage("OnApplicationQuit");
            PlayerPrefs.Save();
            Engine.QuitRequested = true;
            Engine.Output("[quit]");
        }
    }

    public enum SystemLanguage { English }

    public static class Debug
    {
        public static void Log(object message) { Engine.Output("[log] " + message); }
        public static void LogWarning(object message) { Engine.Output("[warning] " + message); }
        public static void LogError(object message) { Engine.Output("[error] " + message); }
    }

    public static class Screen
    {
        /// <summary>
        /// Unity reports the real screen size, but this stub always gives 800 by 480.
        /// </summary>
        public static int width { get { return 800; } }
        public static int height { get { return 480; } }
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Unity reports the device's model and a hardware-based identifier, but this stub gives a
        /// fixed string and the machine name.
        /// </summary>
        public static string deviceModel { get { return "Player"; } }
        public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
    }

    public enum KeyCode { None, Escape, Home }

    /// <summary>Input as the host feeds it: keys and mouse buttons count as down or up for one frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static bool mouseDown, mouseUp;
        static bool mouseHeld;

        public static Vector3 acceleration { get; set; }
        public static Vector3 mousePosition { get; private set; }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        /// <summary>
        /// Only button 0 is tracked here. Unity also reports buttons 1 and 2, which this stub
        /// always answers false.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

        public static void PressKey(KeyCode key) { keysDown.Add(key); }
        public static void MouseDown(Vector3 p) { mousePosition = p; mouseDown = mouseHeld = true; }
        public static void MouseMove(Vector3 p) { mousePosition = p; }
        public static void MouseUp(Vector3 p) { mousePosition = p; mouseUp = true; mouseHeld = false; }

        internal static void EndFrame() { keysDown.Clear(); mouseDown = mouseUp = false; }
        internal static void Reset() { EndFrame(); mouseHeld = false; acceleration = Vector3.zero; mousePosition = Vector3.zero; }
    }

    public static class GUI
    {
        /// <summary>True while mouse button 0 is held inside the rect (GUI y runs down from the top).</summary>
        public static bool RepeatButton(Rect position, string text)
        {
            Vector3 m = Input.mousePosition;
            return Input.GetMouseButton(0) && position.Contains(new Vector2(m.x, Screen.height - m.y));
        }
    }
}
