// Stand-in for Unity's Collision2D: what OnCollision*2D receives; a test builds it with the collider that was hit.
namespace UnityEngine
{
    public class Collision2D
    {
        /// <summary>The other object's collider.</summary>
        public Collider2D collider { get; set; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
    }
}
