// Stand-in for the Unity engine: Resources (text assets, prefab descriptions, placeholders),
// PlayerPrefs kept in a text file, and the Android bridge resolved among the loaded assemblies.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
    }

    /// <summary>Loads from Assets/Resources: "path.txt" as a TextAsset, "path.prefab" (a JSON
    /// description) as a prefab, anything else as a blank placeholder named after the path.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        /// <summary>The Assets/Resources folder under the working folder or the nearest one above it,
        /// or above the program.</summary>
        public static string Root
        {
            get
            {
                foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                    for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                        if (Directory.Exists(Path.Combine(d.FullName, "Assets", "Resources")))
                            return Path.Combine(d.FullName, "Assets", "Resources");
                return Path.Combine("Assets", "Resources");
            }
        }

        /// <summary>The assemblies loaded beside the engine (in its own load context).</summary>
        internal static IEnumerable<Assembly> Loaded()
        {
            return System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(Resources).Assembly).Assemblies;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type type)
        {
            Object o;
            if (cache.TryGetValue(path, out o) && o) return o;
            string file = Path.Combine(Root, path);
            string name = Path.GetFileName(path);
            // Apart from AudioClip, the requested type is never checked: a .txt file gives a
            // TextAsset whatever type was asked for, whereas Unity returns only an asset of the
            // requested type.
            if (File.Exists(file + ".txt")) o = new TextAsset(File.ReadAllText(file + ".txt")) { name = name };
            else if (File.Exists(file + ".prefab")) o = Prefab(JsonDocument.Parse(File.ReadAllText(file + ".prefab")).RootElement, null);
            else if (type == typeof(AudioClip)) o = new AudioClip { name = name };
            else o = new GameObject(name, false) { placeholder = true, asset = true };
            return cache[path] = o;
        }

        static GameObject Prefab(JsonElement e, Transform parent)
        {
            GameObject go = new GameObject(e.GetProperty("name").GetString(), false) { asset = true };
            JsonElement v;
            if (e.TryGetProperty("layer", out v)) go.layer = LayerMask.NameToLayer(v.GetString());
            if (e.TryGetProperty("active", out v)) go.activeSelfFlag = v.GetBoolean();
            Transform t = go.transform;
            if (parent != null) { t._parent = parent; parent.children.Add(t); }
            if (e.TryGetProperty("position", out v)) t.localPosition = (Vector3)Value(v, typeof(Vector3), t);
            if (e.TryGetProperty("euler", out v)) t.localEulerAngles = (Vector3)Value(v, typeof(Vector3), t);
            if (e.TryGetProperty("scale", out v)) t.localScale = (Vector3)Value(v, typeof(Vector3), t);
            if (e.TryGetProperty("children", out v))
                foreach (JsonElement c in v.EnumerateArray()) Prefab(c, t);
            if (e.TryGetProperty("components", out v))
                foreach (JsonProperty c in v.EnumerateObject())
                {
                    Component comp = go.GetComponent(FindType(c.Name), true);
                    foreach (JsonProperty f in c.Value.EnumerateObject()) Set(comp, f.Name, f.Value);
                }
            return go;
        }

        internal static Type FindType(string name)
        {
            Type t = Loaded().Select(a => a.GetType(name) ?? a.GetType("UnityEngine." + name)).FirstOrDefault(x => x != null);
            if (t == null) throw new TypeLoadException("No component type " + name);
            return t;
        }

        /// <summary>Sets a field or property; JSON numbers, strings (enum names, "@resource path",
        /// or a child path), [x, y, z] vectors and arrays of those.</summary>
        static void Set(Component c, string member, JsonElement e)
        {
            FieldInfo f = c.GetType().GetField(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null) { f.SetValue(c, Value(e, f.FieldType, c.transform.root)); return; }
            PropertyInfo p = c.GetType().GetProperty(member);
            p.SetValue(c, Value(e, p.PropertyType, c.transform.root));
        }

        static object Value(JsonElement e, Type type, Transform root)
        {
            if (type == typeof(Vector3))
            {
                float[] a = e.EnumerateArray().Select(x => x.GetSingle()).ToArray();
                return new Vector3(a[0], a[1], a[2]);
            }
            if (type.IsArray)
            {
                JsonElement[] items = e.EnumerateArray().ToArray();
                Array arr = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) arr.SetValue(Value(items[i], type.GetElementType(), root), i);
                return arr;
            }
            if (type.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(type, e.GetString()) : Enum.ToObject(type, e.GetInt32());
            if (type == typeof(string)) return e.GetString();
            if (type == typeof(bool)) return e.GetBoolean();
            if (typeof(Object).IsAssignableFrom(type))
            {
                string s = e.GetString();
                Object o = s.StartsWith("@") ? Load(s.Substring(1)) : root.Find(s);
                GameObject go = o as GameObject ?? (o as Component)?.gameObject;
                if (type == typeof(GameObject)) return go;
                return type == typeof(Object) ? o : go.GetComponent(type, true);
            }
            return Convert.ChangeType(e.GetDouble(), type, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Key/value pairs in a text file (PlayerPrefs.File): one "key=type:value" a line.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        /// <summary>Where the values are kept; the env variable PLAYER_PREFS overrides the default.</summary>
        public static string File = Environment.GetEnvironmentVariable("PLAYER_PREFS")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "racing-player", "PlayerPrefs.txt");

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (System.IO.File.Exists(File))
                        foreach (string line in System.IO.File.ReadAllLines(File))
                        {
                            int i = line.IndexOf('=');
                            if (i > 0) values[line.Substring(0, i)] = line.Substring(i + 1);
                        }
                }
                return values;
            }
        }

        static string Get(string key, string type)
        {
            string v;
            return Values.TryGetValue(key, out v) && v.StartsWith(type + ":") ? v.Substring(type.Length + 1) : null;
        }

        public static int GetInt(string key, int defaultValue) { string v = Get(key, "i"); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
        public static float GetFloat(string key, float defaultValue) { string v = Get(key, "f"); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }
        public static string GetString(string key, string defaultValue) { return Get(key, "s") ?? defaultValue; }
        public static void SetInt(string key, int value) { Values[key] = "i:" + value.ToString(CultureInfo.InvariantCulture); }
        public static void SetFloat(string key, float value) { Values[key] = "f:" + value.ToString("R", CultureInfo.InvariantCulture); }
        /// <summary>
        /// Line breaks become spaces so that each entry stays on one line of the file; Unity stores
        /// the string unchanged.
        /// </summary>
        public static void SetString(string key, string value) { Values[key] = "s:" + value.Replace("\n", " "); }
        public static void DeleteAll() { Values.Clear(); }

        /// <summary>
        /// Values stay in memory until Save rewrites the whole file; unlike Unity, nothing is
        /// written automatically when the application quits.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(File)));
            System.IO.File.WriteAllLines(File, Values.Select(p => p.Key + "=" + p.Value));
        }
    }

    /// <summary>A Java object handed over by the native side.</summary>
    public class AndroidJavaObject : IDisposable
    {
        internal readonly object target;
        internal AndroidJavaObject(object target) { this.target = target; }
        /// <summary>
        /// Releases nothing, unlike Unity, where Dispose frees the reference held on the Java side.
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>Finds the class of that Java name among the loaded assemblies (the native
    /// stand-ins); off a device, where there is none, the constructor throws.</summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        readonly Type type;

        public AndroidJavaClass(string className) : base(null)
        {
            type = Resources.Loaded().Select(a => a.GetType(className)).FirstOrDefault(t => t != null);
            if (type == null) throw new InvalidOperationException("java.lang.ClassNotFoundException: " + className);
        }

        MethodInfo Method(string name, object[] args)
        {
            MethodInfo m = type.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
            if (m == null) throw new MissingMethodException("java.lang.NoSuchMethodError: " + type.FullName + "." + name);
            return m;
        }

        static object[] Unwrap(object[] args) { return args.Select(a => a is AndroidJavaObject ? ((AndroidJavaObject)a).target : a).ToArray(); }

        public void CallStatic(string methodName, params object[] args) { Method(methodName, args).Invoke(null, Unwrap(args)); }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return (ReturnType)Method(methodName, args).Invoke(null, Unwrap(args));
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            object v = type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static).GetValue(null);
            return typeof(FieldType) == typeof(AndroidJavaObject) ? (FieldType)(object)new AndroidJavaObject(v) : (FieldType)v;
        }
    }
}
