// Stand-in for Unity's EdgeCollider2D: an open chain of local points; it has no inside, so OverlapPoint is always false.
namespace UnityEngine
{
    public class EdgeCollider2D : Collider2D
    {
        [SerializeField] Vector2[] m_Points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };
        public Vector2[] points { get => (Vector2[])m_Points.Clone(); set => m_Points = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }

        internal override Rect LocalRect
        {
            get
            {
                if (m_Points.Length == 0) return new Rect(offset, Vector2.zero);
                Vector2 min = m_Points[0], max = m_Points[0];
                foreach (var p in m_Points) { min = Vector2.Min(min, p); max = Vector2.Max(max, p); }
                return Rect.MinMaxRect(min.x + offset.x, min.y + offset.y, max.x + offset.x, max.y + offset.y);
            }
        }
        internal override bool ContainsLocal(Vector2 p) => false;
    }
}
