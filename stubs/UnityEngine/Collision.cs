// Stand-in for Unity's 3-D Collision: what OnCollisionEnter receives; a test builds it with the collider that was hit.
namespace UnityEngine
{
    public class Collision
    {
        /// <summary>The other object's collider.</summary>
        public Collider collider { get; set; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
    }
}
