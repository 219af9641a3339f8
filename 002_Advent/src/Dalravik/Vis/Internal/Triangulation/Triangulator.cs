using System.Collections.Generic;
using UnityEngine;

namespace Dalravik.Vis.Internal.Triangulation
{
    /// <summary>
    /// Triangulates a simple polygon (convex or concave, either winding) by ear clipping.
    /// </summary>
    public static class Triangulator
    {
        /// <summary>
        /// Returns the polygon's own points as the positions and n - 2 triangles over them, each
        /// wound clockwise so the faces point at a camera looking along +z. Fewer than 3 points
        /// give no triangles.
        /// </summary>
        public static (Vector2[] positions, int[] indices) Triangulate(Vector2[] points)
        {
            var positions = (Vector2[])points.Clone();
            var indices = new List<int>();
            if (positions.Length < 3)
            {
                return (positions, indices.ToArray());
            }

            // Work on a counter-clockwise ring of indices, so a convex corner has a positive cross
            // product.
            var ring = new List<int>();
            for (int i = 0; i < positions.Length; i++)
            {
                ring.Add(i);
            }
            if (SignedArea(positions) < 0)
            {
                ring.Reverse();
            }

            while (ring.Count > 3)
            {
                int ear = FindEar(positions, ring);
                int count = ring.Count;
                int prev = ring[(ear + count - 1) % count], cur = ring[ear], next = ring[(ear + 1) % count];
                AddClockwise(indices, prev, cur, next);
                ring.RemoveAt(ear);
            }
            AddClockwise(indices, ring[0], ring[1], ring[2]);

            return (positions, indices.ToArray());
        }

        /// <summary>
        /// The first convex corner whose triangle holds no other corner; a polygon with none (only
        /// straight or self-crossing corners left) clips its first non-reflex corner, or else its
        /// first corner, so the loop always ends.
        /// </summary>
        private static int FindEar(Vector2[] p, List<int> ring)
        {
            int count = ring.Count;
            int fallback = -1;
            for (int i = 0; i < count; i++)
            {
                Vector2 a = p[ring[(i + count - 1) % count]], b = p[ring[i]], c = p[ring[(i + 1) % count]];
                float cross = Cross(b - a, c - b);
                if (cross <= 1e-7f)
                {
                    if (fallback < 0 && cross > -1e-7f)
                    {
                        fallback = i;
                    }
                    continue;
                }

                bool empty = true;
                for (int j = 0; j < count && empty; j++)
                {
                    Vector2 q = p[ring[j]];
                    if (q == a || q == b || q == c)
                    {
                        continue;
                    }
                    empty = !InTriangle(q, a, b, c);
                }
                if (empty)
                {
                    return i;
                }
            }
            return fallback < 0 ? 0 : fallback;
        }

        private static void AddClockwise(List<int> indices, int a, int b, int c)
        {
            indices.Add(a);
            indices.Add(c);
            indices.Add(b);
        }

        private static float SignedArea(Vector2[] p)
        {
            float area = 0f;
            for (int i = 0, j = p.Length - 1; i < p.Length; j = i++)
            {
                area += p[j].x * p[i].y - p[i].x * p[j].y;
            }
            return area / 2f;
        }

        private static float Cross(Vector2 u, Vector2 v)
        {
            return u.x * v.y - u.y * v.x;
        }

        /// <summary>
        /// Inside or on an edge of the counter-clockwise triangle abc.
        /// </summary>
        private static bool InTriangle(Vector2 q, Vector2 a, Vector2 b, Vector2 c)
        {
            return Cross(b - a, q - a) >= 0 && Cross(c - b, q - b) >= 0 && Cross(a - c, q - c) >= 0;
        }
    }
}
