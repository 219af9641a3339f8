// Stand-in for Unity's 2-D physics: colliders know their shape and world bounds, and Raycast/OverlapPoint test against
// them; nothing moves or collides by itself (tests call OnCollision*/OnTrigger* as the engine would).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;
        public PhysicsMaterial2D sharedMaterial;
        /// <summary>Does the point, in the collider's local space, lie inside the shape.</summary>
        internal abstract bool ContainsLocal(Vector2 p);
        internal abstract Rect LocalRect { get; }
        public Bounds bounds
        {
            get
            {
                var r = LocalRect;
                var b = new Bounds(transform.TransformPoint(new Vector3(r.xMin, r.yMin)), Vector3.zero);
                b.Encapsulate(transform.TransformPoint(new Vector3(r.xMax, r.yMin)));
                b.Encapsulate(transform.TransformPoint(new Vector3(r.xMin, r.yMax)));
                b.Encapsulate(transform.TransformPoint(new Vector3(r.xMax, r.yMax)));
                return b;
            }
        }
        public bool OverlapPoint(Vector2 point)
        {
            var l = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return ContainsLocal(new Vector2(l.x, l.y));
        }
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        /// <summary>The other enabled colliders whose bounds overlap this one's, as the filter allows; the list is refilled.</summary>
        public int Overlap(ContactFilter2D contactFilter, List<Collider2D> results)
        {
            results.Clear();
            var mine = bounds;
            // Only bounding boxes are compared, so two shapes whose boxes touch count as
            // overlapping even when their outlines do not; Unity tests the real shapes.
            results.AddRange(Physics2D.Filtered(contactFilter).Where(c => c != this && Physics2D.BoundsOverlap2D(c.bounds, mine)));
            return results.Count;
        }
        /// <summary>The point itself when inside the shape, else the nearest point on its outline (world space).</summary>
        public Vector2 ClosestPoint(Vector2 position)
        {
            if (OverlapPoint(position)) return position;
            var l = transform.InverseTransformPoint(new Vector3(position.x, position.y, transform.position.z));
            var c = transform.TransformPoint(ClosestLocal(new Vector2(l.x, l.y)));
            return new Vector2(c.x, c.y);
        }
        /// <summary>
        /// This clamps to the local rectangle, and CircleCollider2D does not override it, so a
        /// point outside a circle maps to the edge of its square rather than onto its rim, as
        /// Unity's ClosestPoint would.
        /// </summary>
        internal virtual Vector2 ClosestLocal(Vector2 p) { var r = LocalRect; return new Vector2(Mathf.Clamp(p.x, r.xMin, r.xMax), Mathf.Clamp(p.y, r.yMin, r.yMax)); }
        /// <summary>The local corners of a polygon shape, for exact overlap tests; null for other shapes (their bounds are used).</summary>
        internal virtual Vector2[] LocalOutline => null;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Rect LocalRect => new Rect(offset - size * 0.5f, size);
        internal override bool ContainsLocal(Vector2 p) => LocalRect.Contains(p);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Rect LocalRect => new Rect(offset - Vector2.one * radius, Vector2.one * radius * 2f);
        internal override bool ContainsLocal(Vector2 p) => (p - offset).sqrMagnitude <= radius * radius;
    }

    public class PhysicsMaterial2D : Object
    {
        public float friction = 0.4f, bounciness;
    }


    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity, mass = 1f, gravityScale = 1f, drag, angularDrag = 0.05f;
        public bool isKinematic, simulated = true;
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
        public float rotation { get => transform.eulerAngles.z; set => transform.eulerAngles = new Vector3(0, 0, value); }
        public RigidbodyConstraints2D constraints;
        /// <summary>
        /// Velocity changes at once here, as force divided by mass times the fixed step; Unity
        /// gathers the force and applies it in the next physics step. For example, force (2, 0) on
        /// mass 1 with a 0.02 step adds (0.04, 0) immediately.
        /// </summary>
        public void AddForce(Vector2 force) => velocity += force / Mathf.Max(mass, 0.0001f) * Time.fixedDeltaTime;
        /// <summary>An impulse changes the velocity at once, a force over one physics step; no torque is kept.</summary>
        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse) velocity += force / Mathf.Max(mass, 0.0001f);
            else AddForce(force);
        }
        /// <summary>Nothing moves by itself here, so a body sleeps while it is simulated and its velocity is under the sleep tolerance.</summary>
        public bool IsSleeping() => simulated && velocity.magnitude <= Physics2D.linearSleepTolerance && Mathf.Abs(angularVelocity) <= 2f;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public float fraction { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        /// <summary>Nothing collides by itself in the stand-in, so there is nothing to switch off.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { }
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        public static float linearSleepTolerance = 0.01f;
        internal static IEnumerable<Collider2D> Filtered(ContactFilter2D filter)
            => Colliders(filter.useLayerMask ? (int)filter.layerMask : AllLayers).Where(c => filter.useTriggers || !c.isTrigger);
        internal static bool BoundsOverlap2D(Bounds a, Bounds b)
            => a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y;
        static IEnumerable<Collider2D> Colliders(int layerMask)
            => Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0);

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) => RaycastAll(origin, direction, float.PositiveInfinity, DefaultRaycastLayers);
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance) => RaycastAll(origin, direction, distance, DefaultRaycastLayers);
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hits = new List<RaycastHit2D>();
            foreach (var c in Colliders(layerMask))
            {
                if (c.OverlapPoint(origin)) { hits.Add(new RaycastHit2D { collider = c, point = origin, distance = 0f }); continue; }
                if (direction == Vector2.zero) continue;
                // March along the ray at a step small against the collider; enough for the tests of picking and hitting.
                var dir = direction.normalized;
                var b = c.bounds;
                if (!b.IntersectRay(new Ray(new Vector3(origin.x, origin.y, b.center.z), dir), out float enter) || enter > distance) continue;
                float step = Mathf.Max(0.001f, Mathf.Min(b.size.x, b.size.y) / 64f);
                for (float d = Mathf.Max(0f, enter); d <= Mathf.Min(distance, enter + b.size.magnitude); d += step)
                {
                    var p = origin + dir * d;
                    // The normal is just the reversed ray direction, and fraction stays 0. Unity
                    // reports the surface normal and the hit's fraction of the distance. The point
                    // is only as exact as the march step.
                    if (c.OverlapPoint(p)) { hits.Add(new RaycastHit2D { collider = c, point = p, distance = d, normal = -dir }); break; }
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => Raycast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) => Raycast(origin, direction, distance, DefaultRaycastLayers);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
            => RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();
        public static Collider2D OverlapPoint(Vector2 point) => OverlapPoint(point, DefaultRaycastLayers);
        public static Collider2D OverlapPoint(Vector2 point, int layerMask) => Colliders(layerMask).FirstOrDefault(c => c.OverlapPoint(point));
        /// <summary>Colliders whose bounds come within the radius of the point.</summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
            => Colliders(DefaultRaycastLayers).Where(c => { var b = c.bounds; b.center = new Vector3(b.center.x, b.center.y, 0f); return b.SqrDistance(point) <= radius * radius; }).ToArray();
        /// <summary>Colliders whose bounds overlap the box (its angle is not applied); the list is refilled.</summary>
        public static int OverlapBox(Vector2 point, Vector2 size, float angle, ContactFilter2D contactFilter, List<Collider2D> results)
        {
            results.Clear();
            var box = new Bounds(point, size);
            results.AddRange(Filtered(contactFilter).Where(c => BoundsOverlap2D(c.bounds, box)));
            return results.Count;
        }

        /// <summary>Colliders touching the box (angle 0: axis-aligned); polygons are tested by their real outline.</summary>
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle)
        {
            var box = new Rect(point - size * 0.5f, size);
            return Colliders(DefaultRaycastLayers).Where(c => OverlapsBox(c, box)).ToArray();
        }
        static bool OverlapsBox(Collider2D c, Rect box)
        {
            var b = c.bounds;
            if (b.max.x < box.xMin || b.min.x > box.xMax || b.max.y < box.yMin || b.min.y > box.yMax) return false;
            var outline = c.LocalOutline;
            if (outline == null) return true;
            var world = outline.Select(p => (Vector2)c.transform.TransformPoint(p + c.offset)).ToArray();
            if (world.Any(box.Contains)) return true;
            var corners = new[] { new Vector2(box.xMin, box.yMin), new Vector2(box.xMax, box.yMin), new Vector2(box.xMax, box.yMax), new Vector2(box.xMin, box.yMax) };
            if (corners.Any(c.OverlapPoint)) return true;
            for (int i = 0; i < world.Length; i++)
                for (int j = 0; j < 4; j++)
                    if (SegmentsCross(world[i], world[(i + 1) % world.Length], corners[j], corners[(j + 1) % 4])) return true;
            return false;
        }
        static bool SegmentsCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            float Cross(Vector2 o, Vector2 p, Vector2 q) => (p.x - o.x) * (q.y - o.y) - (p.y - o.y) * (q.x - o.x);
            return Cross(a, b, c) * Cross(a, b, d) < 0 && Cross(c, d, a) * Cross(c, d, b) < 0;
        }

        static readonly HashSet<(Collider2D, Collider2D)> ignoredPairs = new HashSet<(Collider2D, Collider2D)>();
        static Physics2D() { StandIn.OnReset += ignoredPairs.Clear; }
        /// <summary>Bookkeeping only: the engine would stop reporting contacts between the two colliders.</summary>
        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            if (ignore) { ignoredPairs.Add((collider1, collider2)); ignoredPairs.Add((collider2, collider1)); }
            else { ignoredPairs.Remove((collider1, collider2)); ignoredPairs.Remove((collider2, collider1)); }
        }
        public static bool GetIgnoreCollision(Collider2D collider1, Collider2D collider2) => ignoredPairs.Contains((collider1, collider2));
    }
}
