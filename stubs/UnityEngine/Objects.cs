// Stand-in for the Unity engine: objects, game objects, components and their hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Object, GameObject, Component and Transform model the scene tree. Each GameObject keeps its
    /// Transform at components[0], parents hold lists of their children, and root objects are
    /// registered with Engine so the frame loop and the finds can reach them. Destroyed objects
    /// compare equal to null through the overloaded operators. Adding a component or reparenting
    /// into the live scene sends Awake through Engine.Awaken, and MonoBehaviour messages are found
    /// by reflection and cached by type and name.
    /// </summary>
    public class Object
    {
        internal bool destroyed;
        string _name = "";

        public virtual string name { get { return _name; } set { _name = value ?? ""; } }

        static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b) { return Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !Dead(o); }
        public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }

        /// <summary>Removes the object at the end of the frame.</summary>
        public static void Destroy(Object obj) { if (obj) Engine.destroyQueue.Add(obj); }
        public static void DestroyImmediate(Object obj) { if (obj) Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.keep = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Engine.AllSceneObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (type.IsInstanceOfType(c) && c) return c;
            return null;
        }

        public static Object Instantiate(Object original)
        {
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            GameObject copy = Engine.Clone(src, null, new Dictionary<Object, Object>());
            Engine.Register(copy);
            Engine.Awaken(copy);
            if (original is GameObject) return copy;
            return copy.components[src.components.IndexOf((Component)original)];
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool keep;
        /// <summary>Stands for scene or prefab content that was not written: missing children and
        /// components are made on demand.</summary>
        internal bool placeholder;
        internal bool asset;
        public int layer;
        public string tag = "Untagged";

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool register)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            if (register) Engine.Register(this);
        }

        /// <summary>A blank stand-in for content the scene or prefab would hold.</summary>
        public static GameObject Placeholder(string name)
        {
            GameObject go = new GameObject(name);
            go.placeholder = true;
            return go;
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy
        {
            get { return activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            activeSelfFlag = value;
            // Unity also sends OnEnable and OnDisable when activation changes. This stub only
            // sends Awake, and only when activating.
            if (value) Engine.Awaken(this);
        }

        public void SetActiveRecursively(bool state)
        {
            foreach (Transform t in transform.Descendants(true)) t.gameObject.activeSelfFlag = state;
            if (state) Engine.Awaken(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            Engine.EmptyCollections(c);
            components.Add(c);
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type, false) == null) AddComponent(r.type);
            if (!asset && Engine.IsLive(this)) Engine.Awaken(this);
            return c;
        }

        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

        /// <summary>
        /// Unity returns null when no component of the type is present. On a placeholder object
        /// this stub adds one instead.
        /// </summary>
        public Component GetComponent(Type type) { return GetComponent(type, placeholder); }

        public T[] GetComponents<T>() where T : Component { return components.OfType<T>().ToArray(); }

        internal Component GetComponent(Type type, bool make)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return make && !type.IsAbstract ? AddComponent(type) : null;
        }

        /// <summary>
        /// By default Unity's SendMessage logs an error when no script has the method. This stub
        /// passes over such objects silently.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour) ((MonoBehaviour)c).Invoke(methodName, value);
        }

        /// <summary>Finds an active object by name, or by "/root/child/..." path from a root.</summary>
        public static GameObject Find(string name)
        {
            if (name.StartsWith("/"))
            {
                string[] parts = name.Substring(1).Split('/');
                foreach (GameObject root in Engine.Roots())
                    if (root.name == parts[0] && root.activeInHierarchy)
                    {
                        Transform t = parts.Length == 1 ? root.transform : root.transform.Find(string.Join("/", parts, 1, parts.Length - 1));
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            foreach (GameObject go in Engine.AllSceneObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;
        public GameObject gameObject { get { return _gameObject; } internal set { _gameObject = value; } }
        public Transform transform { get { return _gameObject.transform; } }
        public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }

        public T GetComponent<T>() where T : Component { return _gameObject.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>() where T : Component
        {
            return transform.Descendants(true).Where(t => t.gameObject.activeInHierarchy).SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();
        }

        public Collider collider { get { return (Collider)_gameObject.GetComponent(typeof(Collider), false); } }
        public Renderer renderer { get { return (Renderer)_gameObject.GetComponent(typeof(Renderer), false); } }
        public Rigidbody rigidbody { get { return (Rigidbody)_gameObject.GetComponent(typeof(Rigidbody), false); } }

        public void SendMessage(string methodName, object value = null) { _gameObject.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        /// <summary>
        /// Unity sends OnEnable or OnDisable when this changes. This stub only stores the flag, and
        /// the frame loop then skips the script.
        /// </summary>
        public bool enabled { get { return _enabled; } set { _enabled = value; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        /// <summary>The message method of that name on the most derived class that has one.</summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methods[key] = m;
        }

        /// <summary>Calls a message method; returns false where the script has none.</summary>
        internal bool Invoke(string name, object arg = null)
        {
            MethodInfo m = FindMethod(GetType(), name);
            if (m == null) return false;
            try
            {
                m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { arg });
            }
            catch (TargetInvocationException e)
            {
                // As in Unity, a script's exception is logged and the frame goes on.
                Engine.Output("[exception] " + e.InnerException);
            }
            return true;
        }

    }

    public sealed class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 _localPosition = Vector3.zero, _localScale = Vector3.one;
        Quaternion _localRotation = Quaternion.identity;

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
        public Vector3 localEulerAngles { get { return _localRotation.eulerAngles; } set { _localRotation = Quaternion.Euler(value); } }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position; Quaternion rot = rotation;
            bool wasRoot = _parent == null;
            if (_parent != null) _parent.children.Remove(this);
            _parent = p;
            if (p != null) p.children.Add(this);
            if (wasRoot && p != null) Engine.Unregister(gameObject);
            if (!wasRoot && p == null) Engine.Register(gameObject);
            if (worldPositionStays) { position = pos; rotation = rot; }
            if (p != null && Engine.IsLive(gameObject)) Engine.Awaken(gameObject);
        }

        public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        internal IEnumerable<Transform> Descendants(bool self)
        {
            if (self) yield return this;
            foreach (Transform c in children.ToArray())
                foreach (Transform d in c.Descendants(true)) yield return d;
        }

        /// <summary>Child by name or "a/b" path. On a placeholder a missing child is made blank.</summary>
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = t.children.FirstOrDefault(c => c.name == part);
                if (next == null)
                {
                    if (!t.gameObject.placeholder) return null;
                    // Made as the scene would hold it: hidden when its parent was hidden with it.
                    GameObject go = new GameObject(part, false) { placeholder = true, asset = t.gameObject.asset, activeSelfFlag = t.gameObject.activeSelfFlag };
                    go.transform._parent = t;
                    t.children.Add(go.transform);
                    next = go.transform;
                }
                t = next;
            }
            return t;
        }

        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
        }

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }
        static float Div(float a, float b) { return Math.Abs(b) < 1e-10f ? 0 : a / b; }

        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        /// <summary>Unity 4's form: a world axis through the object's position, angle in radians.</summary>
        public void RotateAround(Vector3 axis, float angle)
        {
            rotation = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis) * rotation;
        }

        /// <summary>Unity 4's form: a local axis, angle in radians.</summary>
        public void RotateAroundLocal(Vector3 axis, float angle)
        {
            localRotation = localRotation * Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis);
        }
    }

    public enum Space { World, Self }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }
}
