// Stand-in for Unity's ContactPoint2D: one contact between two colliders at a world point.
namespace UnityEngine
{
    public struct ContactPoint2D
    {
        /// <summary>Stand-in only: the contact the engine would report.</summary>
        public ContactPoint2D(Collider2D collider, Collider2D otherCollider, Vector2 point) { this.collider = collider; this.otherCollider = otherCollider; this.point = point; }
        public Collider2D collider { get; }
        public Collider2D otherCollider { get; }
        public Vector2 point { get; }
    }
}
