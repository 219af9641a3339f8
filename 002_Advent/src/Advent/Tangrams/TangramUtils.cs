/*
 * Static geometry helpers for tangram pieces: rotating points about a pivot, building a
 * world-space box around pieces, computing the shift that keeps a box inside a rectangle, and
 * drawing debug markers. BoundingBox carries center, size and rotation.
 * GetBoundingBoxContainingTans always produces it with identity rotation, and GetCorners expands
 * any box back into four corners.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Advent.Tangrams
{
    public class TangramUtils : MonoBehaviour
    {
        /// <summary>
        /// Angles are Euler degrees. Example: point (1,0,0), pivot at the origin and angles
        /// (0,0,90) give (0,1,0). TangramSnapHelper passes only a Z angle.
        /// </summary>
        public static Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles)
        {
            return Quaternion.Euler(angles) * (point - pivot) + pivot;
        }

        /// <summary>
        /// Points are placed in world space by rotation plus position, without scale. With an empty
        /// list or pieces without points, the extremes keep their float.MinValue and float.MaxValue
        /// starting values, so the box has no real extent.
        /// </summary>
        public static BoundingBox GetBoundingBoxContainingTans(IList<Tan> selectedTans)
        {
            var maxY = float.MinValue;
            var minY = float.MaxValue;
            var maxX = float.MinValue;
            var minX = float.MaxValue;
            foreach (var t in selectedTans)
            {
                foreach (var p in t.Points)
                {
                    var w = t.transform.position + t.transform.rotation * p;
                    maxY = Mathf.Max(maxY, w.y);
                    minY = Mathf.Min(minY, w.y);
                    maxX = Mathf.Max(maxX, w.x);
                    minX = Mathf.Min(minX, w.x);
                }
            }

            var posTL = new Vector2(minX, maxY);
            var posTR = new Vector2(maxX, maxY);
            var posBL = new Vector2(minX, minY);
            var posBR = new Vector2(maxX, minY);
            // Only the magnitudes of these vectors are used, so distH pointing leftward does not
            // matter. Example: x from 1 to 3 and y from 0 to 4 give size (2,4) and center (2,2).
            var distV = posTL - posBL;
            var distH = posTL - posTR;

            return new BoundingBox
            {
                center = Vector2.Lerp(posTL, posBR, 0.5f),
                size = new Vector2(distH.magnitude, distV.magnitude),
                rotation = Quaternion.identity
            };
        }

        /// <summary>
        /// Returns a correction vector for bounds to be relocated in screen bounds
        /// </summary>
        /// <param name="bounds">Bounds on world</param>
        /// <param name="screenBounds">Screen position bounds</param>
        public static Vector3 GetScreenBoundsCorrection(BoundingBox bounds, Rect screenBounds)
        {
            // Rotation is ignored; the box is treated as axis-aligned from its center and size.
            var xHA = bounds.size.x * 0.5f;
            var yHA = bounds.size.y * 0.5f;
            var boundL = bounds.center.x - xHA;
            var boundR = bounds.center.x + xHA;
            var boundD = bounds.center.y - yHA;
            var boundT = bounds.center.y + yHA;

            var corX = 0f;
            // Right and top overflow are checked before left and bottom. A box wider or taller
            // than the rectangle is therefore aligned to the right or top edge. Example: a
            // rectangle spanning x 0 to 10 and a box spanning 8 to 12 give corX -2.
            if (boundR > screenBounds.xMax)
            {
                corX = screenBounds.xMax - boundR;
            }
            else if (boundL < screenBounds.xMin)
            {
                corX = screenBounds.xMin - boundL;
            }

            var corY = 0f;
            if (boundT > screenBounds.yMax)
            {
                corY = screenBounds.yMax - boundT;
            }
            else if (boundD < screenBounds.yMin)
            {
                corY = screenBounds.yMin - boundD;
            }

            return new Vector3(corX, corY, 0);
        }
        
        /// <summary>
        /// size is a half-extent, so the box spans twice size on each axis. The early return skips
        /// all work when no shape is requested.
        /// </summary>
        public static void DrawDebugBox(Vector3 point, float size, Color color, bool drawBox = true, bool drawX = true, bool drawPlus = false)
        {
            if (!drawBox && !drawX && !drawPlus) return;
            
            var vVUp = Vector3.up * size;
            var vHRight = Vector3.right * size;
            if (drawBox || drawX)
            {
                var tl = point + vVUp - vHRight;
                var tr = point + vVUp + vHRight;
                var bl = point - vVUp - vHRight;
                var br = point - vVUp + vHRight;

                if (drawBox)
                {
                    Debug.DrawLine(tl, tr, color);
                    Debug.DrawLine(tl, bl, color);
                    Debug.DrawLine(tr, br, color);
                    Debug.DrawLine(bl, br, color);
                }
                if (drawX)
                {
                    Debug.DrawLine(tl, br, color);
                    Debug.DrawLine(bl, tr, color);
                }
            }

            if (drawPlus)
            {
                var vVP = point + vVUp;
                var vVN = point - vVUp;
                var vHP = point + vHRight;
                var vHN = point - vHRight;
                
                Debug.DrawLine(vVP, vVN, color);
                Debug.DrawLine(vHN, vHP, color);
            }
        }
    }

    /// <summary>
    /// A class, so every holder of a reference sees changes to its fields.
    /// </summary>
    public class BoundingBox
    {
        public Vector3 center;
        public Vector2 size;
        public Quaternion rotation;

        /// <summary>
        /// Returns computed "world space" bounding box corners
        /// </summary>
        /// <param name="tl">Top left</param>
        /// <param name="tr">Top right</param>
        /// <param name="bl">Bottom left</param>
        /// <param name="br">Bottom right</param>
        public void GetCorners(out Vector3 tl, out Vector3 tr, out Vector3 bl, out Vector3 br)
        {
            // Signed half-axes are rotated and then offset from center. Example: center (2,2),
            // size (2,4) and identity rotation give tl (1,4) and br (3,0).
            var xHalfAxis = size.x * .5f;
            var yHalfAxis = size.y * .5f;
            tl = center + rotation * (Vector3.up * yHalfAxis + -Vector3.right * xHalfAxis);
            tr = center + rotation * (Vector3.up * yHalfAxis + Vector3.right * xHalfAxis);
            bl = center + rotation * (-Vector3.up * yHalfAxis + -Vector3.right * xHalfAxis);
            br = center + rotation * (-Vector3.up * yHalfAxis + Vector3.right * xHalfAxis);
        }
    }
}
