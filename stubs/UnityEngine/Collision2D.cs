// Stand-in for Unity's Collision2D: the contacts of one collision, as the physics engine hands them to OnCollision*2D.
namespace UnityEngine
{
    public class Collision2D
    {
        readonly ContactPoint2D[] contacts;
        /// <summary>Stand-in only: what the engine would report for these contacts.</summary>
        public Collision2D(params ContactPoint2D[] contacts) { this.contacts = contacts ?? new ContactPoint2D[0]; }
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
