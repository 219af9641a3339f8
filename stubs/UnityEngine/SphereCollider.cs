// Stand-in for Unity's SphereCollider: a 3-D collider shape (the otter puck's); it only keeps its state.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
    }
}
