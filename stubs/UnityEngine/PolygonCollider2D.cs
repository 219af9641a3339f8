// Stand-in for Unity's PolygonCollider2D: one closed path of local points; OverlapPoint and ClosestPoint test the real
// polygon, CreateMesh gives a Mesh of it.
namespace UnityEngine
{
    public class PolygonCollider2D : Collider2D
    {
        [SerializeField] Vector2[] m_Points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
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

        // Even-odd rule, as a ray cast to the right crosses the edges.
        internal override bool ContainsLocal(Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = m_Points.Length - 1; i < m_Points.Length; j = i++)
            {
                Vector2 a = m_Points[i] + offset, b = m_Points[j] + offset;
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
            }
            return inside;
        }

        internal override Vector2 ClosestLocal(Vector2 p)
        {
            Vector2 best = p; float bestDistance = float.MaxValue;
            for (int i = 0; i < m_Points.Length; i++)
            {
                Vector2 a = m_Points[i] + offset, b = m_Points[(i + 1) % m_Points.Length] + offset, ab = b - a;
                float t = ab.sqrMagnitude == 0f ? 0f : Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude);
                Vector2 q = a + ab * t;
                float d = (q - p).sqrMagnitude;
                if (d < bestDistance) { bestDistance = d; best = q; }
            }
            return best;
        }

        internal override Vector2[] LocalOutline => m_Points;

        public Mesh CreateMesh(bool useBodyPosition, bool useBodyRotation)
            => m_Points.Length < 3 ? null : new Mesh { vertices = System.Array.ConvertAll(m_Points, p => (Vector3)(p + offset)) };
    }
}
