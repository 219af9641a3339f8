// Stand-in for Unity's 3-D Collider base: an enabled shape that may be a trigger; nothing collides by itself
// (tests call OnCollisionEnter/OnTriggerEnter/OnTriggerExit as the engine would).
namespace UnityEngine
{
    public abstract class Collider : Behaviour
    {
        public bool isTrigger;
    }
}
