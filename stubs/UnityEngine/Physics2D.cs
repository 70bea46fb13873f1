// Stand-in for UnityEngine's 2D physics types (the engine is not shipped here): no simulation;
// colliders test their shape in world space (OverlapPoint) and box overlap (IsTouching).
using System;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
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
            // Overlap is tested at once from the two colliders' current world bounds, with
            // touching edges counting; Unity's IsTouching reports contacts found by the last
            // physics step.
            return a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override Vector2[] LocalCorners() { var e = size / 2f; return new[] { offset - e, offset + e, offset + new Vector2(e.x, -e.y), offset + new Vector2(-e.x, e.y) }; }
        internal override bool ContainsLocal(Vector2 p) => Math.Abs(p.x) <= size.x / 2f && Math.Abs(p.y) <= size.y / 2f;
    }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType { get; set; }
        /// No simulation runs, so a body is always at rest.
        public bool IsSleeping() => true;
    }

    public class Collision2D
    {
        public Collider2D collider { get; set; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
    }

    // 3D collider: kept for callers holding references; no queries.
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }
}
