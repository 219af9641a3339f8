// Stand-in for Unity's 3-D Collider base: an enabled shape, maybe a trigger, with world bounds that Physics.Raycast
// tests against; nothing collides by itself (tests call OnCollision*/OnTrigger* as the engine would).
namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }
}
