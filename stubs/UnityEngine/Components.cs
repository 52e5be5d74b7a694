// Stand-in for the Unity engine: the built-in components the scripts use, and physics without
// simulation (overlap of collider boxes starts a collision; rays test the boxes).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        internal virtual Vector3 Size { get { return Vector3.one; } }

        /// <summary>A box at the object's position, sized by the object's scale; empty while disabled.</summary>
        public Bounds bounds
        {
            get
            {
                if (!enabled) return new Bounds(transform.position, Vector3.zero);
                // Unity sizes a collider's bounds from its shape and rotation; here any collider
                // other than BoxCollider counts as a unit cube scaled by lossyScale, and rotation
                // is ignored.
                Vector3 s = Vector3.Scale(Size, transform.lossyScale);
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        internal override Vector3 Size { get { return size; } }
    }

    public class MeshCollider : Collider { }

    public class Renderer : Component
    {
        Material _material;
        public bool enabled { get; set; } = true;
        public bool castShadows { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public Material material { get { return _material ?? (_material = new Material()); } set { _material = value; } }
        /// <summary>
        /// Unity derives renderer bounds from the mesh; here the box is just the scale, centred on
        /// the position.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class MeshRenderer : Renderer { }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color> { { "_TintColor", Color.white } };
        public bool HasProperty(string propertyName) { return colors.ContainsKey(propertyName); }
        public Color GetColor(string propertyName) { Color c; colors.TryGetValue(propertyName, out c); return c; }
        public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
    }

    public class MeshFilter : Component
    {
        Mesh _mesh;
        public Mesh mesh { get { return _mesh ?? (_mesh = new Mesh()); } set { _mesh = value; } }
    }

    public class Animation : Behaviour { }

    public enum RigidbodyConstraints { None = 0, FreezeAll = 126 }

    /// <summary>Keeps its state only: nothing integrates velocity or applies gravity.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool freezeRotation { get; set; }
        public RigidbodyConstraints constraints { get; set; }
    }

    public class Camera : Behaviour
    {
        public float depth { get; set; }
        public float orthographicSize = 240;

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera mainCamera
        {
            get
            {
                return Engine.AllSceneObjects().Where(g => g.activeInHierarchy && g.tag == "MainCamera")
                    .Select(g => (Camera)g.GetComponent(typeof(Camera), false)).FirstOrDefault(c => c != null && c.enabled);
            }
        }

        /// <summary>An orthographic ray: screen pixels map to orthographicSize*2/height world units.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            // Every camera is treated as orthographic here, whereas Unity casts perspective rays
            // for perspective cameras.
            float k = orthographicSize * 2 / Screen.height;
            Transform t = transform;
            Vector3 origin = t.position + t.rotation * new Vector3((position.x - Screen.width / 2f) * k, (position.y - Screen.height / 2f) * k, 0);
            return new Ray(origin, t.forward);
        }
    }

    public class Collision
    {
        public Collision(Collider other) { transform = other.transform; }
        public Transform transform { get; private set; }
    }

    public struct RaycastHit
    {
        public RaycastHit(Transform transform, Vector3 normal)
        {
            this.transform = transform; this.normal = normal;
        }
        public Transform transform { get; private set; }
        public Vector3 normal { get; private set; }
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

        static List<Collider> Colliders()
        {
            return Engine.AllSceneObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled).ToList();
        }

        static bool Live(Collider c) { return c && c.enabled && c.gameObject.activeInHierarchy; }

        internal static void Reset() { touching.Clear(); gravity = new Vector3(0, -9.81f, 0); }

        /// <summary>Each fixed step: a body's collider that starts to overlap another collider sends
        /// OnCollisionEnter to both.</summary>
        internal static void Step()
        {
            List<Collider> all = Colliders();
            var now = new HashSet<Tuple<Collider, Collider>>();
            foreach (Collider a in all)
            {
                if (a.rigidbody == null) continue;
                foreach (Collider b in all)
                {
                    if (a.gameObject == b.gameObject) continue;
                    if (b.rigidbody != null && b.GetHashCode() < a.GetHashCode()) continue;
                    if (!a.bounds.Intersects(b.bounds)) continue;
                    var pair = Tuple.Create(a, b);
                    now.Add(pair);
                    // Nothing is sent to a side that an earlier message this step turned off.
                    if (touching.Contains(pair) || !Live(a) || !Live(b)) continue;
                    // Only OnCollisionEnter is sent; Unity also sends OnCollisionStay while bodies
                    // touch and OnCollisionExit when they separate.
                    a.gameObject.SendMessage("OnCollisionEnter", new Collision(b));
                    if (Live(b)) b.gameObject.SendMessage("OnCollisionEnter", new Collision(a));
                }
            }
            touching = now;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
        {
            // The mask -1 tests every layer, whereas Unity's Raycast without a mask skips the
            // Ignore Raycast layer.
            return Cast(new Ray(origin, direction), distance, -1, out hitInfo);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
        {
            return Cast(new Ray(start, end - start), (end - start).magnitude, layerMask, out hitInfo);
        }

        static bool Cast(Ray ray, float maxDistance, int layerMask, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float best = float.MaxValue;
            foreach (Collider c in Colliders())
            {
                float d;
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || !c.bounds.IntersectRay(ray, out d) || d > maxDistance || d >= best) continue;
                best = d;
                Vector3 p = ray.origin + ray.direction * d;
                hitInfo = new RaycastHit(c.transform, FaceNormal(c.bounds, p));
            }
            return best < float.MaxValue;
        }

        static Vector3 FaceNormal(Bounds b, Vector3 p)
        {
            Vector3 q = p - b.center, e = b.extents;
            float x = e.x > 0 ? Math.Abs(q.x) / e.x : 0, y = e.y > 0 ? Math.Abs(q.y) / e.y : 0, z = e.z > 0 ? Math.Abs(q.z) / e.z : 0;
            if (y >= x && y >= z) return new Vector3(0, Math.Sign(q.y), 0);
            return x >= z ? new Vector3(Math.Sign(q.x), 0, 0) : new Vector3(0, 0, Math.Sign(q.z));
        }
    }

    public enum AudioRolloffMode { Logarithmic, Linear }

    public class AudioClip : Object { }

    /// <summary>Keeps its state only; nothing is heard.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool loop;
        public AudioRolloffMode rolloffMode;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// The delay is ignored here; Unity starts playback after that many samples.
        /// </summary>
        public void Play(ulong delay = 0) { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
    }
}
