// Stand-in for Unity's 3-D Collider base: an enabled shape with world bounds that Physics.Raycast tests against;
// nothing collides by itself (tests call OnTriggerEnter as the engine would).
namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public abstract Bounds bounds { get; }
    }
}
