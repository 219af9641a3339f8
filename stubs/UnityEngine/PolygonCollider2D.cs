// Stand-in for Unity's PolygonCollider2D: its paths are the shape; a point is inside when any path contains it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class PolygonCollider2D : Collider2D
    {
        List<Vector2[]> paths = new List<Vector2[]> { new Vector2[0] };
        public int pathCount
        {
            get => paths.Count;
            set { while (paths.Count < value) paths.Add(new Vector2[0]); if (paths.Count > value) paths.RemoveRange(value, paths.Count - value); }
        }
        public void SetPath(int index, List<Vector2> points) => paths[index] = points.ToArray();

        internal override Rect LocalRect
        {
            get
            {
                var all = paths.SelectMany(p => p).ToArray();
                if (all.Length == 0) return new Rect(offset, Vector2.zero);
                float minX = all.Min(p => p.x), minY = all.Min(p => p.y), maxX = all.Max(p => p.x), maxY = all.Max(p => p.y);
                return Rect.MinMaxRect(minX + offset.x, minY + offset.y, maxX + offset.x, maxY + offset.y);
            }
        }
        internal override bool ContainsLocal(Vector2 p)
        {
            p -= offset;
            foreach (var path in paths)
            {
                bool inside = false;
                for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
                    if ((path[i].y > p.y) != (path[j].y > p.y) && p.x < (path[j].x - path[i].x) * (p.y - path[i].y) / (path[j].y - path[i].y) + path[i].x)
                        inside = !inside;
                if (inside) return true;
            }
            return false;
        }
    }
}
