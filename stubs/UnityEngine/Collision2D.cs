// Stand-in for Unity's Collision2D: what OnCollision*2D receives; a test builds it with the collider that was hit and
// the contacts of the collision, as the physics engine would hand them over.
namespace UnityEngine
{
    public class Collision2D
    {
        readonly ContactPoint2D[] contacts;
        public Collision2D() : this(new ContactPoint2D[0]) { }
        /// <summary>Stand-in only: what the engine would report for these contacts.</summary>
        public Collision2D(params ContactPoint2D[] contacts) { this.contacts = contacts ?? new ContactPoint2D[0]; }
        /// <summary>The other object's collider.</summary>
        public Collider2D collider { get; set; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public int contactCount => contacts.Length;
        /// <summary>Copies as many contacts as fit and returns how many were copied.</summary>
        public int GetContacts(ContactPoint2D[] buffer)
        {
            int n = Mathf.Min(buffer.Length, contacts.Length);
            System.Array.Copy(contacts, buffer, n);
            return n;
        }
    }
}
