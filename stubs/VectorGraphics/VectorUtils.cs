// Stand-in for Unity.VectorGraphics' VectorUtils: the line intersection the code calls, real math.
using UnityEngine;

namespace Unity.VectorGraphics
{
    public static class VectorUtils
    {
        /// <summary>Where the infinite lines through (line1Pt1, line1Pt2) and (line2Pt1, line2Pt2) meet; (∞, ∞) when parallel.</summary>
        public static Vector2 IntersectLines(Vector2 line1Pt1, Vector2 line1Pt2, Vector2 line2Pt1, Vector2 line2Pt2)
        {
            Vector2 d1 = line1Pt2 - line1Pt1, d2 = line2Pt2 - line2Pt1;
            float denominator = d1.x * d2.y - d1.y * d2.x;
            if (Mathf.Abs(denominator) < 1e-6f) return new Vector2(float.PositiveInfinity, float.PositiveInfinity);
            Vector2 w = line2Pt1 - line1Pt1;
            float t = (w.x * d2.y - w.y * d2.x) / denominator;
            return line1Pt1 + d1 * t;
        }
    }
}
