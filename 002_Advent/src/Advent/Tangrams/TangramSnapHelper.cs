/*
 * Works out how moving tangram pieces should turn and shift so that one of their edges lines up
 * with an edge of another piece or of the puzzle outline, and returns this as a Snap without
 * moving anything. SnapTansToEdge pairs edges of each moving piece with edges of the other
 * polygons, as chosen by the loop-control fields. Nearly parallel pairs are projected onto each
 * other, possibly pulled to a vertex or midpoint, and then checked for distance, overlap and
 * normals. Steeply angled pairs may add a low-priority fallback instead. GetBestSnapFromCandidates
 * picks one candidate and derives the rotation and offset. The candidate list and point buffers
 * are fields reused on every call.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Advent.Tangrams
{
    public class TangramSnapHelper : MonoBehaviour
    {
        /// <summary>
        /// Bit flags that choose which Debug.DrawLine visualizations appear. They can be combined,
        /// and are tested through IsDebugFlagEnabled.
        /// </summary>
        [System.Flags]
        public enum DebugLineDrawFlags
        {
            LinePATA = 1,
            AngleCheckFail = 2,
            ProjectedVertical = 4,
            ProjectedHorizontal = 8,
            PreviewPiece = 16,
            PreviewPieceCenter = 32
        }
        
        /// <summary>
        /// One possible alignment of moving-piece edge tI against polygon edge pA to pB. tAProj
        /// holds the translation to apply, dot holds the cosine between the edges, hMagnitude is
        /// the signed distance along the polygon edge, and vMagnitude is the perpendicular gap.
        /// </summary>
        private struct SnapCandidate
        {
            public Tan tan;
            public float dot;
            public int tI;
            public Vector3 pB;
            public Vector3 tAProj;
            public Vector3 pA;
            public float hMagnitude;
            public float vMagnitude;
            public bool vertexSnapped;
            public int priority;

            /// <summary>
            /// Fallback candidates set both parts to float.MaxValue, so this sum overflows to
            /// infinity and is never smaller than another candidate's total.
            /// </summary>
            public float TotalDistance => hMagnitude + vMagnitude;

            /// <summary>
            /// The list must not be empty, because candidates[0] is read first; the caller checks
            /// Count before calling. Before any vertex-snapped candidate is seen, a candidate
            /// replaces the best if its priority is higher, or failing that, if its TotalDistance
            /// is smaller. The first vertex-snapped candidate then takes over unconditionally, and
            /// after that only vertex-snapped candidates compete under the same test. Example: A
            /// (distance 0.1), B (distance 0.3) and C (distance 0.4, vertex-snapped), all priority
            /// 10, give C.
            /// </summary>
            public static SnapCandidate FindBestCandidate(IList<SnapCandidate> candidates)
            {
                var vertexHit = false;
                var bestCandidate = candidates[0];
                foreach (var candidate in candidates)
                {
                    if (!vertexHit)
                    {
                        if (candidate.vertexSnapped)
                        {
                            vertexHit = true;
                            bestCandidate = candidate;
                        }
                        else
                        {
                            if (bestCandidate.priority < candidate.priority)
                            {
                                bestCandidate = candidate;
                            }
                            else if (bestCandidate.TotalDistance > candidate.TotalDistance)
                            {
                                bestCandidate = candidate;
                            }
                        }
                    }
                    else
                    {
                        if (candidate.vertexSnapped)
                        {
                            if (bestCandidate.priority < candidate.priority)
                            {
                                bestCandidate = candidate;
                            }
                            else if (bestCandidate.TotalDistance > candidate.TotalDistance)
                            {
                                bestCandidate = candidate;
                            }
                        }
                    }
                }

                return bestCandidate;
            }
        }
        
        /// <summary>
        /// Holds the current polygon edge pA to pB and the moving-piece edge tA to tB in world
        /// space, with their direction vectors. It is passed by value, so each helper gets its own
        /// copy.
        /// </summary>
        private struct LineSegmentHandler
        {
            public Vector3 pA;
            public Vector3 pB;
            public Vector3 tA;
            public Vector3 tB;
            public Vector3 tAB;
            public Vector3 pAB;
        }

        /// <summary>
        /// Looked up on the same GameObject in Awake. It must be present before SnapTansToEdge is
        /// called.
        /// </summary>
        private TangramPieceController pieceController;

        /// <summary>
        /// Compared with the absolute cosine between unit edge directions. A value of 0.9 accepts
        /// edges within about 25.8 degrees of parallel or antiparallel.
        /// </summary>
        public float snapMaxAngle = 0.9f;
        /// <summary>
        /// Largest perpendicular gap allowed between the piece edge start and its projection onto
        /// the polygon edge.
        /// </summary>
        public float snapMaxDistance = 0.5f;
        /// <summary>
        /// Radius for pulling a projected point onto an edge endpoint. ValidateSnapCandidate also
        /// uses it as the allowed overshoot past an edge.
        /// </summary>
        public float snapVertexDistance = 0.25f;
        /// <summary>
        /// Radius for centring a piece edge on a polygon edge midpoint. The angled fallback also
        /// uses it as the start-point proximity limit.
        /// </summary>
        public float snapMidPointDistance = 0.25f;

        /// <summary>
        /// x is the first vertex index tested, and y is how many vertices are skipped between
        /// tested edges. (0,0) tests every edge; (1,1) tests the edges starting at 1, 3, 5 and so
        /// on.
        /// </summary>
        public Vector2Int polyLoopControl;
        public Vector2Int tanLoopControl;
        
        public DebugLineDrawFlags debugDrawFlags = DebugLineDrawFlags.LinePATA | DebugLineDrawFlags.AngleCheckFail;

        /// <summary>
        /// Ten-entry buffers reused across calls. GetTransformedPointsNoAlloc receives them by ref
        /// and reports how many entries are valid.
        /// </summary>
        private Vector3[] tanPointBuffer = new Vector3[10];
        private Vector3[] visualizedTanPoints = new Vector3[10];
        private List<SnapCandidate> candidates = new List<SnapCandidate>();

        private void Awake()
        {
            pieceController = GetComponent<TangramPieceController>();
        }

        /// <summary>
        /// Returns false with a default Snap when no edge pair qualifies; otherwise it returns the
        /// chosen Snap. curTans are the pieces being moved.
        /// </summary>
        public bool SnapTansToEdge(IList<Tan> curTans, out Snap snap)
        {
            candidates.Clear();
            var allTansAndPuzzle = pieceController.GetAllTansAndPuzzle();
            snap = new Snap();
            
            // build list of other polygons
            foreach (var partialTan in curTans)
            {
                // Takes the moving pieces out of the target list so they are not snapped to each
                // other. RemoveAt drops one occurrence per piece, and the Contains check below
                // skips any that remain.
                var index = allTansAndPuzzle.IndexOf(partialTan);
                if (index != -1)
                    allTansAndPuzzle.RemoveAt(index);
            }

            foreach (var tan in curTans)
            {
                // The buffer is refilled for each moving piece, so the index t below always refers
                // to this piece's world-space points.
                tan.GetTransformedPointsNoAlloc(ref tanPointBuffer, out var tanPointCount);
                foreach (var polygon in allTansAndPuzzle)
                {
                    if(curTans.Contains(polygon))
                        continue;
                    var handler = new LineSegmentHandler();

                    // convert tan and poly points to world space
                    for (var p = polyLoopControl.x; p < polygon.Points.Length; p += 1+polyLoopControl.y)
                    {
                        // Local points are placed in world space by rotation plus position only.
                        // The modulo on the next line closes the outline from the last vertex back
                        // to the first.
                        handler.pA = polygon.transform.position + polygon.transform.rotation * polygon.Points[p];
                        handler.pB = polygon.transform.position +
                                     polygon.transform.rotation * polygon.Points[(p + 1) % polygon.Points.Length];

                        for (var t = tanLoopControl.x; t < tanPointCount; t += 1+tanLoopControl.y)
                        {
                            handler.tA = tanPointBuffer[t];
                            handler.tB = tanPointBuffer[(t + 1) % tanPointCount];

                            handler.tAB = handler.tB - handler.tA;
                            handler.pAB = handler.pB - handler.pA;

                            // Cosine of the angle between the two edges: near 1 when they run the
                            // same way, near -1 when they run opposite ways.
                            var dot = Vector3.Dot(handler.tAB.normalized, handler.pAB.normalized);
                            
                            // check if the angle is correct, then find the closest lineSegment on polygons
                            if (Mathf.Abs(dot) < snapMaxAngle)
                            {
                                // Pairs that are too far from parallel skip projection entirely;
                                // only the start-point proximity fallback is tried.
                                FindSnapCandidatesForExceededAngle(candidates, tan, t, handler);
                                continue;
                            }

                            // realign points
                            if (dot < 0)
                            {
                                // For antiparallel edges, tA and tB are swapped so that tAB points
                                // the same way as pAB. GetBestSnapFromCandidates mirrors this by
                                // pivoting on vertex t+1 when dot is negative.
                                handler.tA = tanPointBuffer[(t + 1) % tanPointCount];
                                handler.tB = tanPointBuffer[t];
                                
                                handler.tAB = handler.tB - handler.tA;
                            }
                            
                            if(IsDebugFlagEnabled(DebugLineDrawFlags.LinePATA))
                                Debug.DrawLine(handler.pA, handler.tA, dot > 0 ? Color.gray2 : Color.darkMagenta);
                            // Foot of the perpendicular from tA onto the line through pA along the
                            // polygon edge. Example: pA (0,0), pB (2,0) and tA (0.5,0.3) give
                            // tAProj (0.5,0), pAProj (0.5,0) and tAProjD (0,-0.3).
                            var tAProj = handler.pA + Vector3.Project((handler.tA - handler.pA), handler.pAB.normalized);
                            var pAProj = tAProj - handler.pA;
                            var tAProjD = tAProj - handler.tA;

                            // May move tAProj onto a vertex or midpoint alignment, which makes the
                            // two offsets computed above stale.
                            MoveSnapCandidateToLineSegmentVertex(handler, ref tAProj, out var vertexSnapped, out var vertexSnappedToOutside);

                            // recalculate if value has changed
                            if (vertexSnapped)
                            {
                                pAProj = tAProj - handler.pA;
                                tAProjD = tAProj - handler.tA;
                            }

                            // The distance and overlap test runs first, and the normal test runs
                            // only if it passes.
                            var isCandidateValid = ValidateSnapCandidate(handler, tAProj, pAProj, tAProjD);

                            if (isCandidateValid)
                            {
                                isCandidateValid = ValidatePieceToPieceSnapCandidate(tan, polygon, t, p, vertexSnapped, vertexSnappedToOutside);
                            }

                            if (isCandidateValid)
                            {
                                // The tAProj field receives the translation tAProjD. hMagnitude is
                                // negative when the projection lies before pA. Priority 10
                                // outranks the angled fallback's 0.
                                candidates.Add(new SnapCandidate
                                {
                                    tan = tan,
                                    dot = dot,
                                    tI = t,
                                    tAProj = tAProjD,
                                    pA = handler.pA,
                                    pB = handler.pB,
                                    hMagnitude = pAProj.magnitude * Mathf.Sign(Vector3.Dot(pAProj, handler.pAB)),
                                    vMagnitude = tAProjD.magnitude,
                                    vertexSnapped = vertexSnapped,
                                    priority = 10
                                });
                            }
                        }
                    }
                }
            }

            if (candidates.Count == 0)
            {
                return false;
            }

            snap = GetBestSnapFromCandidates(candidates);
            return true;

        }

        /// <summary>
        /// Compares only the piece edge start tA with both polygon endpoints, checking pA first, so
        /// pA wins when both are in range. The candidate's translation moves tA onto that endpoint.
        /// dot 1 yields zero rotation, infinite distances make it lose any distance comparison, and
        /// vertexSnapped false lets any vertex-snapped candidate replace it.
        /// </summary>
        private void FindSnapCandidatesForExceededAngle(List<SnapCandidate> candidates, Tan curTan, int tI, LineSegmentHandler s)
        {
            if (IsDebugFlagEnabled(DebugLineDrawFlags.AngleCheckFail))
            {
                Debug.DrawLine(Vector3.Lerp(s.pA, s.pB, .5f), Vector3.Lerp(s.tA, s.tB, .5f), Color.magenta);

            }
            
            var validCandidate = false;
            var point = Vector3.zero; 
            if (Vector3.Distance(s.tA, s.pA) < snapMidPointDistance)
            {
                point = s.pA;
                validCandidate = true;
            }
            else if (Vector3.Distance(s.tA, s.pB) < snapMidPointDistance)
            {
                point = s.pB;
                validCandidate = true;
            }


            if (validCandidate)
            {
                // create a low priority candidate over the tan only
                candidates.Add(new SnapCandidate
                {
                    tan = curTan,
                    dot = 1,
                    tI = tI,
                    tAProj = point-s.tA,
                    pA = s.pA,
                    pB = s.pB,
                    hMagnitude = float.MaxValue,
                    vMagnitude = float.MaxValue,
                    vertexSnapped = false,
                    priority = 0
                });
            }

        }

        /// <summary>
        /// The four endpoint tests are tried in order and the first match wins. They check the
        /// projected start near pB, near pA, and then the projected far end of the piece edge near
        /// pB or near pA. vertexSnappedToOutside is set when the piece edge would extend beyond the
        /// polygon edge, that is, starting at pB or ending at pA.
        /// </summary>
        private void MoveSnapCandidateToLineSegmentVertex(LineSegmentHandler s, ref Vector3 projPoint, out bool vertexSnapped,
            out bool vertexSnappedToOutside)
        {
            vertexSnapped = false;
            vertexSnappedToOutside = false;
            // Polygon direction scaled to the piece edge length, so projPoint plus this is where
            // tB would land on the line.
            var pABFitted = s.pAB.normalized * s.tAB.magnitude;
            
            if ((s.pB - projPoint).magnitude <= snapVertexDistance)
            {
                projPoint = s.pB;
                vertexSnapped = true;
                vertexSnappedToOutside = true;
            }

            // snap to end
            else if ((s.pA - projPoint).magnitude <= snapVertexDistance)
            {
                projPoint = s.pA;
                vertexSnapped = true;
                vertexSnappedToOutside = false;
            }

            // snap to end following line
            else if ((s.pB - (projPoint + pABFitted)).magnitude <= snapVertexDistance)
            {
                projPoint = s.pB - pABFitted;
                vertexSnapped = true;
                vertexSnappedToOutside = false;
            }

            // snap to end following line
            else if ((s.pA - (projPoint + pABFitted)).magnitude <= snapVertexDistance)
            {
                projPoint = s.pA - pABFitted;
                vertexSnapped = true;
                vertexSnappedToOutside = true;
            }

            // Runs even after an endpoint match and overrides it when the midpoints are close.
            // Example: pA (0,0), pB (2,0), piece length 1, projPoint (0.45,0): no endpoint test
            // fires, the piece midpoint 0.95 is within 0.25 of 1.0, so projPoint becomes (0.5,0).
            var middlePoint = Vector3.Lerp(s.pA, s.pB, .5f);
            var vertMiddlePoint = projPoint + pABFitted *.5f;

            if ((middlePoint - vertMiddlePoint).magnitude <= snapMidPointDistance)
            {
                projPoint = middlePoint-pABFitted*.5f;
                vertexSnapped = true;
                vertexSnappedToOutside = false;
            }
        }

        /// <summary>
        /// The tAProj parameter receives the perpendicular gap vector. The candidate is rejected if
        /// that gap exceeds snapMaxDistance. A projection at or ahead of pA must lie within the
        /// edge length plus snapVertexDistance (2.25 for a length-2 edge at 0.25). A projection
        /// behind pA must lie within the piece edge's projected length plus snapVertexDistance, so
        /// the edges still overlap.
        /// </summary>
        private bool ValidateSnapCandidate(LineSegmentHandler s, Vector3 projPoint, Vector3 pAProj, Vector3 tAProj)
        {
            float FindTABProjectionMagnitude(LineSegmentHandler d)
            {
                // Adding and then subtracting tA leaves just the unit polygon direction, so the
                // result is the length of the piece edge projected onto the polygon edge.
                var tABUnitDir = (d.tA + d.pAB.normalized) - d.tA;
                var tABDirProj = Vector3.Project(d.tAB, tABUnitDir);
                var tAToTABProj = (d.tA + tABDirProj) - d.tA;
                return tAToTABProj.magnitude;
            }

            var tABProjMag = FindTABProjectionMagnitude(s);

            if (tAProj.magnitude <= snapMaxDistance)
            {
                if (IsDebugFlagEnabled(DebugLineDrawFlags.ProjectedVertical))
                    Debug.DrawLine(s.tA, projPoint, Color.white);
            }
            else
            {
                if (IsDebugFlagEnabled(DebugLineDrawFlags.ProjectedVertical))
                    Debug.DrawLine(s.tA, projPoint, Color.gray);
                if (IsDebugFlagEnabled(DebugLineDrawFlags.ProjectedVertical))
                    Debug.DrawLine(projPoint, projPoint - tAProj.normalized * snapMaxDistance, Color.red);
                return false;
            }

            if (Vector3.Dot(pAProj, s.pAB) >= 0)
            {
                if (pAProj.magnitude > s.pAB.magnitude + snapVertexDistance)
                {
                    if (IsDebugFlagEnabled(DebugLineDrawFlags.ProjectedHorizontal))
                        Debug.DrawLine(s.pA, projPoint, Color.red);
                    return false;
                }
            }
            else if (pAProj.magnitude > tABProjMag + snapVertexDistance)
            {
                if (IsDebugFlagEnabled(DebugLineDrawFlags.ProjectedHorizontal))
                    Debug.DrawLine(s.pA, projPoint, Color.magenta);
                return false;
            }

            if (IsDebugFlagEnabled(DebugLineDrawFlags.ProjectedHorizontal))
                Debug.DrawLine(s.pA, projPoint, Color.cyan);
            return true;

        }

        /// <summary>
        /// Edge normals are indexed by each edge's start vertex and rotated into world space. Snaps
        /// against the puzzle outline always pass. Against another piece, normals pointing into the
        /// same half-space are accepted only when the edge snapped to a vertex on the outside.
        /// </summary>
        private bool ValidatePieceToPieceSnapCandidate(Tan curTan, Tan poly, int tI, int i, bool vertexSnapped, bool vertexSnappedToOutside)
        {
            var tanNormal = curTan.transform.rotation * curTan.normals[tI];
            var polyNormal = poly.transform.rotation * poly.normals[i];

            if (poly != pieceController.puzzle && Vector3.Dot(polyNormal, tanNormal) > 0)
            {
                if (!(vertexSnapped && vertexSnappedToOutside))
                    return false;
            }

            return true;
        }

        private Snap GetBestSnapFromCandidates(List<SnapCandidate> candidates)
        {
            var bestCandidate = SnapCandidate.FindBestCandidate(candidates);
            
            var tan = bestCandidate.tan;
            
            // acos of |dot| in degrees, signed like dot: 0.9 gives 25.8 and -0.9 gives -25.8.
            // Clamp01 keeps rounding above 1 out of acos. Fallback candidates, with dot 1, rotate
            // by 0.
            var rotOverTan = Mathf.Acos(Mathf.Clamp01(Mathf.Abs(bestCandidate.dot))) * Mathf.Rad2Deg *
                             Mathf.Sign(bestCandidate.dot);
            // Mathf.Sign returns 1 for zero, so a normal perpendicular to the polygon edge counts
            // as positive.
            var direction = Mathf.Sign(Vector3.Dot(tan.transform.rotation * tan.normals[bestCandidate.tI],
                bestCandidate.pA - bestCandidate.pB));

            tan.GetTransformedPointsNoAlloc(ref visualizedTanPoints, out var tanPoints);
            // Pivots on the vertex that was projected, whichever of t or t+1 became tA. Because
            // rotation leaves that vertex in place, adding the translation then lands it exactly
            // on the projected point.
            var rotPoint = bestCandidate.dot < 0 ? visualizedTanPoints[(bestCandidate.tI + 1) % tanPoints] : visualizedTanPoints[bestCandidate.tI];
            // Starts at tI and wraps, transforming each valid point once in place in the buffer.
            for (var i = 0; i < tanPoints; i++)
            {
                var j = (bestCandidate.tI + i) % tanPoints;

                visualizedTanPoints[j] =
                    TangramUtils.RotatePointAroundPivot(visualizedTanPoints[j], rotPoint,
                        new Vector3(0, 0, rotOverTan * Mathf.Sign(direction)));
                visualizedTanPoints[j] += bestCandidate.tAProj;
            }

            // Applying the same rotation and translation to the piece's position gives its new
            // position, so the returned offset is simply new minus old.
            var center = TangramUtils.RotatePointAroundPivot(tan.transform.position, rotPoint,
                             new Vector3(0, 0, rotOverTan * Mathf.Sign(direction))) +
                         bestCandidate.tAProj;

            if (IsDebugFlagEnabled(DebugLineDrawFlags.PreviewPiece))
            {
                for (var i = 0; i < tanPoints; i++)
                {
                    if (IsDebugFlagEnabled(DebugLineDrawFlags.PreviewPiece))
                        Debug.DrawLine(visualizedTanPoints[i], visualizedTanPoints[(i + 1) % tanPoints],
                            Color.blueViolet);
                    if (IsDebugFlagEnabled(DebugLineDrawFlags.PreviewPieceCenter))
                        Debug.DrawLine(visualizedTanPoints[i], center, Color.white);
                }
            }
            

            // The rotation is in degrees about Z and the offset is in world space; applying them
            // is left to the caller.
            return new Snap
            {
                tan = tan,
                pieceRotation = rotOverTan * Mathf.Sign(direction),
                piecePositionOffset = center - tan.transform.position
            };
        }

        /// <summary>
        /// True only when every bit of flag is set, so a combined flag requires all of its parts.
        /// </summary>
        private bool IsDebugFlagEnabled(DebugLineDrawFlags flag)
        {
            return (debugDrawFlags & flag) == flag;
        }
        
        public struct Snap
        {
            public Tan tan;
            public float pieceRotation;
            public Vector3 piecePositionOffset;
        }
    }
}
