// Stand-in for UnityEngine's 2D physics types (the engine is not shipped here): no simulation;
// colliders test their shape in world space (OverlapPoint) and box overlap (IsTouching).
using System;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    public enum ForceMode2D { Force, Impulse }
    [Flags] public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public float density { get; set; } = 1f;
        public bool usedByEffector { get; set; }
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        internal virtual Vector2[] LocalCorners() => new[] { offset };
        internal virtual bool ContainsLocal(Vector2 p) => false;

        public Bounds bounds
        {
            get
            {
                var pts = LocalCorners().Select(c => transform.TransformPoint(c)).ToArray();
                var b = new Bounds(pts[0], Vector3.zero);
                foreach (var p in pts) b.Encapsulate(p);
                return b;
            }
        }
        public bool OverlapPoint(Vector2 point)
        {
            if (!isActiveAndEnabled) return false;
            var world = new Vector3(point.x, point.y, transform.position.z);
            return ContainsLocal((Vector2)transform.InverseTransformPoint(world) - offset);
        }
        public bool IsTouching(Collider2D other)
        {
            if (other == null || !isActiveAndEnabled || !other.isActiveAndEnabled) return false;
            Bounds a = bounds, b = other.bounds;
            return a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;
        }
        public bool IsTouchingLayers(int layerMask = -1) => Physics2D.colliders().Any(c => c != this && (layerMask & (1 << c.gameObject.layer)) != 0 && IsTouching(c));
        public float Distance(Collider2D other) => Vector2.Distance(bounds.center, other.bounds.center);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public float edgeRadius { get; set; }
        public bool autoTiling { get; set; }
        internal override Vector2[] LocalCorners() { var e = size / 2f; return new[] { offset - e, offset + e, offset + new Vector2(e.x, -e.y), offset + new Vector2(-e.x, e.y) }; }
        internal override bool ContainsLocal(Vector2 p) => Math.Abs(p.x) <= size.x / 2f && Math.Abs(p.y) <= size.y / 2f;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal override Vector2[] LocalCorners() => new[] { offset - Vector2.one * radius, offset + Vector2.one * radius };
        internal override bool ContainsLocal(Vector2 p) => p.sqrMagnitude <= radius * radius;
    }

    public class PolygonCollider2D : Collider2D
    {
        Vector2[][] paths = { new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) } };
        public Vector2[] points { get => paths[0]; set => paths[0] = value; }
        public int pathCount { get => paths.Length; set => Array.Resize(ref paths, value); }
        public Vector2[] GetPath(int index) => paths[index];
        public void SetPath(int index, Vector2[] points) => paths[index] = points;
        internal override Vector2[] LocalCorners() => paths.Where(p => p != null).SelectMany(p => p).Select(p => p + offset).DefaultIfEmpty(offset).ToArray();
        internal override bool ContainsLocal(Vector2 p)
        {
            bool inside = false;
            foreach (var path in paths)
            {
                if (path == null) continue;
                for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
                    if ((path[i].y > p.y) != (path[j].y > p.y) && p.x < (path[j].x - path[i].x) * (p.y - path[i].y) / (path[j].y - path[i].y) + path[i].x) inside = !inside;
            }
            return inside;
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = { new(-0.5f, 0), new(0.5f, 0) };
        internal override Vector2[] LocalCorners() => points.Select(p => p + offset).ToArray();
    }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType { get; set; }
        public bool isKinematic { get => bodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public bool simulated { get; set; } = true;
        public float gravityScale { get; set; } = 1f;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public RigidbodyConstraints2D constraints { get; set; }
        public bool freezeRotation { get; set; }
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
        public float rotation { get => transform.eulerAngles.z; set => transform.eulerAngles = new Vector3(0, 0, value); }
        /// No simulation runs, so a body is always at rest.
        public bool IsSleeping() => true;
        public bool IsAwake() => false;
        public void Sleep() { }
        public void WakeUp() { }
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) { }
        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force) { }
        public void MovePosition(Vector2 p) => position = p;
        public void MoveRotation(float angle) => rotation = angle;
    }

    public class Collision2D
    {
        public Collider2D collider { get; set; }
        public Collider2D otherCollider { get; set; }
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Transform transform => collider != null ? collider.transform : null;
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Vector2 relativeVelocity { get; set; }
        public bool enabled { get; set; } = true;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public class Physics2D
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        public static Vector2 gravity { get; set; } = new(0, -9.81f);
        public static bool queriesHitTriggers { get; set; } = true;
        internal static Collider2D[] colliders() => Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToArray();
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) => OverlapPointAll(point, layerMask).FirstOrDefault();
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers) => colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && c.OverlapPoint(point)).ToArray();
        /// Point query along no path: only hits a collider containing the origin.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var c = OverlapPoint(origin, layerMask);
            return c == null ? default : new RaycastHit2D { collider = c, point = origin, distance = 0f };
        }
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => OverlapPointAll(origin, layerMask).Select(c => new RaycastHit2D { collider = c, point = origin }).ToArray();
        public static RaycastHit2D GetRayIntersection(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => Raycast(ray.origin, ray.direction, distance, layerMask);
        public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => RaycastAll(ray.origin, ray.direction, distance, layerMask);
    }

    // 3D colliders: kept for callers holding references; no queries.
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Bounds bounds => new(transform.position, transform.lossyScale);
    }
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }
    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public Vector3 velocity { get; set; }
    }
}
