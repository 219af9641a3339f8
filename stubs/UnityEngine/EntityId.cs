// Stand-in for Unity 6's EntityId (GameObject.GetEntityId): an object's id, convertible to int as in Unity 6.3.
namespace UnityEngine
{
    public struct EntityId
    {
        readonly int id;
        internal EntityId(int id) { this.id = id; }
        public static implicit operator int(EntityId e) => e.id;
    }
}
