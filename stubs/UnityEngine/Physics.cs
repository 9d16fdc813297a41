// Stand-in for Unity's cameras, layers and physics queries: orthographic projection, ray casts
// against box colliders and trigger overlaps. A plain host written for this project, not Unity's code.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class LayerMask
    {
        private static readonly List<string> names = new List<string>
            { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        /// <summary>Built-in layers keep Unity's numbers; the game's own names take the next free
        /// number from 8 the first time they are asked for.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int i = names.IndexOf(layerName);
            if (i >= 0) return i;
            if (names.Count >= 32) return -1;
            // Unity returns -1 for any name not defined in its project's layers; this stub
            // registers the unknown name instead.
            names.Add(layerName);
            return names.Count - 1;
        }
    }

    public enum RenderMode { ScreenSpaceOverlay }

    /// <summary>Every camera projects orthographically; the screen is Screen.width by Screen.height
    /// pixels with the origin at the bottom left.</summary>
    public class Camera : Behaviour
    {
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private float m_NearClipPlane = 0.3f;

        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); } }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float x = (position.x / pixelWidth * 2f - 1f) * orthographicSize * aspect;
            float y = (position.y / pixelHeight * 2f - 1f) * orthographicSize;
            return transform.position + transform.right * x + transform.up * y + transform.forward * position.z;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            float x = Vector3.Dot(d, transform.right) / (orthographicSize * aspect);
            float y = Vector3.Dot(d, transform.up) / orthographicSize;
            return new Vector3((x + 1f) / 2f * pixelWidth, (y + 1f) / 2f * pixelHeight, Vector3.Dot(d, transform.forward));
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.forward);
        }
    }

    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private bool m_IsTrigger;
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        internal bool Live { get { return !destroyed && m_Enabled && gameObject.activeInHierarchy; } }
    }

    /// <summary>The box follows the object's position and scale; rotation is left out, so a box is
    /// always aligned with the world axes.</summary>
    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Size = Vector3.one;
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                // The box is centred on the transform's origin. Unity's BoxCollider also has a
                // center offset, which this stub lacks.
                return new Bounds(transform.TransformPoint(Vector3.zero), new Vector3(Mathf.Abs(m_Size.x * s.x), Mathf.Abs(m_Size.y * s.y), Mathf.Abs(m_Size.z * s.z)));
            }
        }
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents { get { return size * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
        public bool Intersects(Bounds b)
        {
            return min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
        }
    }

    /// <summary>
    /// Only the hit point is filled in, while Unity's RaycastHit also reports the collider,
    /// distance and normal.
    /// </summary>
    public struct RaycastHit
    {
        public Vector3 point;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        private static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }

        /// <summary>The nearest hit among enabled, non-trigger colliders whose layer is in the mask.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                // Triggers are always skipped here, whereas Unity by default
                // (Physics.queriesHitTriggers on) lets ray casts hit trigger colliders.
                if (!c.Live || c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (Hit(ray, c.bounds, out float d) && d <= best)
                {
                    best = d;
                    found = true;
                    hitInfo = new RaycastHit { point = ray.GetPoint(d) };
                }
            }
            return found;
        }

        private static bool Hit(Ray ray, Bounds b, out float distance)
        {
            // Since near starts at 0, a ray whose origin lies inside a box hits it at distance 0,
            // whereas Unity's Raycast does not detect a collider that contains the ray's origin.
            float near = 0f, far = float.MaxValue;
            distance = 0f;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = ray.origin[axis], d = ray.direction[axis], lo = b.min[axis], hi = b.max[axis];
                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (o < lo || o > hi) return false;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
                if (near > far) return false;
            }
            distance = near;
            return true;
        }

        /// <summary>Calls OnTriggerEnter and OnTriggerExit on the scripts of a trigger and of each
        /// collider whose box starts or stops overlapping it.</summary>
        internal static void UpdateTriggers()
        {
            Collider[] all = Object.FindObjectsOfType<Collider>().Where(c => c.Live).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            // No Rigidbody is needed for these messages here, unlike Unity, which sends trigger
            // messages only when at least one of the two objects has one.
            foreach (Collider trigger in all.Where(c => c.isTrigger))
                foreach (Collider other in all)
                    if (other != trigger && other.gameObject != trigger.gameObject && trigger.bounds.Intersects(other.bounds))
                        now.Add((trigger, other));
            foreach (var pair in now.Where(p => !touching.Contains(p)).ToList()) Notify(pair, "OnTriggerEnter");
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToList()) Notify(pair, "OnTriggerExit");
            touching.Clear();
            touching.UnionWith(now);
        }

        private static void Notify((Collider trigger, Collider other) pair, string message)
        {
            if (!Object.IsNull(pair.trigger))
                foreach (MonoBehaviour m in pair.trigger.GetComponents<MonoBehaviour>()) Engine.Call(m, message, pair.other);
            if (!Object.IsNull(pair.other))
                foreach (MonoBehaviour m in pair.other.GetComponents<MonoBehaviour>()) Engine.Call(m, message, pair.trigger);
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }

        /// <summary>Without a camera the screen point is taken as a world point, as an overlay
        /// canvas lays its pixels out; with one, the point is where the camera's ray meets the
        /// rectangle's plane.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = screenPoint;
            if (cam != null)
            {
                Ray ray = cam.ScreenPointToRay(screenPoint);
                Vector3 normal = rect.forward;
                float denom = Vector3.Dot(ray.direction, normal);
                if (Mathf.Abs(denom) < 1e-6f) { localPoint = Vector2.zero; return false; }
                world = ray.GetPoint(Vector3.Dot(rect.position - ray.origin, normal) / denom);
            }
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}
