// Stand-in for Unity's PolygonCollider2D: its paths of local points are the shape; a point is inside when a path
// contains it (even-odd rule); ClosestPoint and CreateMesh use the real polygon.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class PolygonCollider2D : Collider2D
    {
        [SerializeField] List<Vector2[]> m_Paths = new List<Vector2[]> { new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) } };
        public int pathCount
        {
            get => m_Paths.Count;
            set { while (m_Paths.Count < value) m_Paths.Add(new Vector2[0]); if (m_Paths.Count > value) m_Paths.RemoveRange(value, m_Paths.Count - value); }
        }
        public void SetPath(int index, List<Vector2> points) => m_Paths[index] = points.ToArray();
        public Vector2[] points { get => (Vector2[])m_Paths[0].Clone(); set => m_Paths[0] = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }

        internal override Rect LocalRect
        {
            get
            {
                var all = m_Paths.SelectMany(p => p).ToArray();
                if (all.Length == 0) return new Rect(offset, Vector2.zero);
                float minX = all.Min(p => p.x), minY = all.Min(p => p.y), maxX = all.Max(p => p.x), maxY = all.Max(p => p.y);
                return Rect.MinMaxRect(minX + offset.x, minY + offset.y, maxX + offset.x, maxY + offset.y);
            }
        }

        internal override bool ContainsLocal(Vector2 p)
        {
            p -= offset;
            foreach (var path in m_Paths)
            {
                bool inside = false;
                for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
                    if ((path[i].y > p.y) != (path[j].y > p.y) && p.x < (path[j].x - path[i].x) * (p.y - path[i].y) / (path[j].y - path[i].y) + path[i].x)
                        inside = !inside;
                if (inside) return true;
            }
            return false;
        }

        internal override Vector2 ClosestLocal(Vector2 p)
        {
            Vector2 best = p; float bestDistance = float.MaxValue;
            foreach (var path in m_Paths)
                for (int i = 0; i < path.Length; i++)
                {
                    Vector2 a = path[i] + offset, b = path[(i + 1) % path.Length] + offset, ab = b - a;
                    float t = ab.sqrMagnitude == 0f ? 0f : Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude);
                    Vector2 q = a + ab * t;
                    float d = (q - p).sqrMagnitude;
                    if (d < bestDistance) { bestDistance = d; best = q; }
                }
            return best;
        }

        internal override Vector2[] LocalOutline => m_Paths[0];

        /// <summary>
        /// Both flags are ignored here. The mesh gets only the first path's points as vertices and
        /// has no triangles. Unity's CreateMesh builds a triangulated mesh of the whole shape,
        /// placed by the body's position and rotation when asked.
        /// </summary>
        public Mesh CreateMesh(bool useBodyPosition, bool useBodyRotation)
            => m_Paths[0].Length < 3 ? null : new Mesh { vertices = System.Array.ConvertAll(m_Paths[0], p => (Vector3)(p + offset)) };
    }
}
