// Stand-in for Unity's 3-D physics (Collider, BoxCollider, RaycastHit, Physics.Raycast): colliders know their world
// bounds and Raycast tests the ray against them, nearest first; nothing moves or collides by itself.
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider : Behaviour
    {
        public bool isTrigger;
        /// <summary>The collider's box in its own local space.</summary>
        internal abstract Bounds LocalBounds { get; }
        /// <summary>World-space box around the local box's eight corners.</summary>
        public Bounds bounds
        {
            get
            {
                var l = LocalBounds;
                Vector3 min = l.min, max = l.max;
                var b = new Bounds(transform.TransformPoint(min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
                return b;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Bounds LocalBounds => new Bounds(center, size);
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        /// <summary>The nearest enabled collider, on an active object outside the Ignore Raycast layer, that the ray enters.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float best = float.PositiveInfinity;
            foreach (var c in Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (DefaultRaycastLayers & (1 << c.gameObject.layer)) != 0))
            {
                // A ray that starts inside a collider does not hit it, as in Unity.
                if (!c.bounds.IntersectRay(ray, out float d) || d < 0f || d >= best) continue;
                best = d;
                hitInfo = new RaycastHit { collider = c, point = ray.GetPoint(d), distance = d };
            }
            return hitInfo.collider != null;
        }
    }
}
