/*
 * Decides whether the current tangram is solved, using the colliders that touched each other
 * during a short physics window. Collision callbacks feed RegisterCollision, and ClearCollisions
 * empties the tracker before and after each check, so only contacts from that window are judged. A
 * check waits two fixed updates. It then rejects touching inner polygons and contacts with the
 * puzzle's edge collider outside the puzzle polygon, and requires every registered tan polygon to
 * touch the puzzle polygon. Last, it samples each playable tan's outline for containment, counting
 * points inside any "HOLE" tan as outside. OnPuzzleSolved fires only on a change from unsolved to
 * solved. MarkPuzzleDirty and ClearRegisteredPuzzle reset that state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Advent.Core;
using UnityEngine;
using Random = UnityEngine.Random;


namespace Advent.Tangrams
{
    public class TangramPuzzleController : MonoBehaviour
    {
        private TangramPieceController pieceController;
        /// <summary>
        /// Set in Awake, so the most recently awakened controller is the one reached through this
        /// field.
        /// </summary>
        public static TangramPuzzleController instance;
        
        /// <summary>
        /// One stored contact point for a collider pair; TryGetContactPoint matches it in either
        /// order.
        /// </summary>
        private struct CollisionContact
        {
            public Collider2D collider;
            public Collider2D otherCollider;
            public Vector2 point;
        }

        /// <summary>
        /// Unity's bool conversion makes this false both when no controller exists and when it has
        /// been destroyed.
        /// </summary>
        public static bool CollisionRegistrationEnabled =>
            (bool)instance && instance.collisionRegistrationEnabled;

        /// <summary>
        /// Maps each collider to the distinct colliders it touched. ClearCollisions empties the
        /// lists but keeps the keys, so evaluation has to skip empty lists.
        /// </summary>
        public Dictionary<Collider2D, List<Collider2D>> collisionTracker = new Dictionary<Collider2D, List<Collider2D>>();
        public List<Tan> tans;
        public Tan puzzle;
        public bool collisionRegistrationEnabled;

        /// <summary>
        /// Outer polygons of all tans and of the puzzle; the evaluation only counts polygons from
        /// this set as touching the puzzle.
        /// </summary>
        HashSet<Collider2D> polys = new HashSet<Collider2D>();
        HashSet<Collider2D> edges = new HashSet<Collider2D>();
        /// <summary>
        /// Inner polygons of all pieces; two of these touching each other rejects the solve
        /// outright.
        /// </summary>
        HashSet<Collider2D> innerPolys = new HashSet<Collider2D>();
        /// <summary>
        /// Rebuilt on every evaluation; a set, so a tan reported in both collision orders counts
        /// once.
        /// </summary>
        HashSet<Collider2D> puzzleTouchingSet = new HashSet<Collider2D>();
        List<CollisionContact> collisionContacts = new List<CollisionContact>();
        Coroutine solveCheckCoroutine;
        /// <summary>
        /// Interior samples per outline edge. With 4, the samples sit at t = 0.2, 0.4, 0.6 and 0.8
        /// between the two vertices.
        /// </summary>
        [SerializeField] int solveEdgeSamplesPerSegment = 4;
        /// <summary>
        /// World-space distance within which a sample still counts as on the puzzle outline or on a
        /// hole's edge.
        /// </summary>
        [SerializeField] float solveContainmentTolerance = 0.02f;
        /// <summary>
        /// Holds the real solved state that IsPuzzleSolved returns, not only a debug display.
        /// </summary>
        [SerializeField] bool debug_IsPuzzleSolved;
        [SerializeField] bool debug_LogSolveFailures = false;
        [SerializeField] bool debug_LogAllowedEdgeContacts = false;
        [SerializeField] bool debug_LogContainmentFailures = false;

        public event Action OnPuzzleSolved;

        [Header("Audio")]
        public AudioClip soundPieceSnap;
        
        private void Awake()
        {
            instance = this;
            pieceController = GetComponent<TangramPieceController>();
        }

        public void PlayPieceSnapSound()
        {
            if (soundPieceSnap) SFXPlayer.instance.PlayOneShot(soundPieceSnap);
        }

        private void Start()
        {

        }


        /// <summary>
        /// Clears all previous state first, then copies the given tans into this controller's own
        /// list. It then sets up collision ignores, which skips when there is no puzzle or no tans.
        /// </summary>
        public void RegisterPuzzle(IList<Tan> tans, Tan puzzle)
        {
            ClearRegisteredPuzzle();
            this.puzzle = puzzle;
            this.tans.Clear();
            this.tans.AddRange(tans);
            debug_IsPuzzleSolved = false;
            SetupPuzzleCollisions();
        }
        
        /// <summary>
        /// Stops a pending check first, so it cannot evaluate against the emptied collections.
        /// </summary>
        public void ClearRegisteredPuzzle()
        {
            if (solveCheckCoroutine != null)
            {
                StopCoroutine(solveCheckCoroutine);
                solveCheckCoroutine = null;
            }

            puzzle = null;
            tans.Clear();
            polys.Clear();
            edges.Clear();
            innerPolys.Clear();
            puzzleTouchingSet.Clear();
            ClearCollisions();
            collisionTracker.Clear();
            debug_IsPuzzleSolved = false;
        }

        /// <summary>
        /// Visits every ordered pair of pieces, the puzzle included and a piece paired with itself.
        /// Tan polygons ignore each other but still collide with the puzzle polygon, which is how
        /// touching is detected. Every outer polygon and edge collider ignores every inner polygon,
        /// so inner polygons can only report contacts with other inner polygons.
        /// </summary>
        private void SetupPuzzleCollisions()
        {
            if (!puzzle || tans.Count == 0) return;
            List<Tan> allPieces = new List<Tan>();
            allPieces.AddRange(tans);
            allPieces.Add(puzzle);

            foreach (var colPiece in allPieces)
            {
                if (colPiece.polygon) polys.Add(colPiece.polygon);
                if (colPiece.edgeCollider) edges.Add(colPiece.edgeCollider);

                if (colPiece.innerPolygon) innerPolys.Add(colPiece.innerPolygon);
                foreach (var col2Piece in allPieces)
                {
                    if (colPiece.polygon && col2Piece.polygon && colPiece != puzzle && col2Piece != puzzle)
                        Physics2D.IgnoreCollision(colPiece.polygon, col2Piece.polygon);
                    if (colPiece.polygon && col2Piece.innerPolygon)
                        Physics2D.IgnoreCollision(colPiece.polygon, col2Piece.innerPolygon);
                    if (colPiece.edgeCollider && col2Piece.innerPolygon)
                        Physics2D.IgnoreCollision(colPiece.edgeCollider, col2Piece.innerPolygon);
                }
            }
        }

        /// <summary>
        /// Returns the result of the last finished check, not a fresh evaluation.
        /// </summary>
        public bool IsPuzzleSolved()
        {
            return debug_IsPuzzleSolved;
        }
        
        /// <summary>
        /// Restarts the check, so several requests within the physics window produce a single
        /// evaluation.
        /// </summary>
        public void RequestPuzzleSolveCheck()
        {
            if (solveCheckCoroutine != null)
            {
                StopCoroutine(solveCheckCoroutine);
            }
            solveCheckCoroutine = StartCoroutine(CheckPuzzleSolvedAfterPhysics());
        }

        /// <summary>
        /// Cancels any pending check and forces the unsolved state, so the next successful check
        /// fires OnPuzzleSolved again.
        /// </summary>
        public void MarkPuzzleDirty()
        {
            if (solveCheckCoroutine != null)
            {
                StopCoroutine(solveCheckCoroutine);
                solveCheckCoroutine = null;
            }

            debug_IsPuzzleSolved = false;
        }

        /// <summary>
        /// Clears stale contacts, then lets two fixed updates run so physics callbacks refill the
        /// tracker. Clearing again at the end stops this window's contacts from leaking into the
        /// next check.
        /// </summary>
        private IEnumerator CheckPuzzleSolvedAfterPhysics()
        {
            ClearCollisions();
            yield return new WaitForFixedUpdate();
            yield return new WaitForFixedUpdate();
            bool wasPuzzleSolved = debug_IsPuzzleSolved;
            debug_IsPuzzleSolved = EvaluatePuzzleSolved();

            if (!wasPuzzleSolved && debug_IsPuzzleSolved)
            {
                Debug.Log($"[Tangrams] OnPuzzleSolved firing. puzzle={puzzle.name}, tans={tans.Count}", this);
                OnPuzzleSolved?.Invoke();
            }

            solveCheckCoroutine = null;
            ClearCollisions();
        }

        /// <summary>
        /// Checks run in order, and the first failure returns false: sanity, per-contact rules,
        /// presence of any samples, touch count, then containment.
        /// </summary>
        private bool EvaluatePuzzleSolved()
        {
            if (!puzzle || tans.Count == 0 || !collisionRegistrationEnabled)
            {
                if (debug_LogSolveFailures)
                {
                    Debug.Log($"[Tangrams] Solve rejected: sanity check failed. puzzle={puzzle}, tans={tans.Count}, collisionRegistrationEnabled={collisionRegistrationEnabled}", this);
                }
                return false;
            }
            
            puzzleTouchingSet.Clear();
            bool hasCollisionSamples = false;
            
            foreach (KeyValuePair<Collider2D, List<Collider2D>> pair in collisionTracker)
            {
                Collider2D col = pair.Key;
                List<Collider2D> colCollisions = pair.Value;
                // Lists left empty by an earlier clear carry no contacts from this window.
                if (colCollisions.Count == 0) continue;
                hasCollisionSamples = true;

                foreach (var other in colCollisions)
                {
                    // if they are both inner polys
                    if (innerPolys.Contains(col) && innerPolys.Contains(other))
                    {
                        if (debug_LogSolveFailures) Debug.Log($"[Tangrams] Solve rejected: inner polygons touching. col={GetColliderDebugName(col)}, other={GetColliderDebugName(other)}, puzzle={puzzle.name}", this);
                        return false;
                    }

                   // Any contact with the puzzle's edge collider is allowed only when its stored
                   // point lies inside the puzzle polygon. A pair with no stored point, or with a
                   // point outside, rejects the solve.
                   if (col == puzzle.edgeCollider || other == puzzle.edgeCollider)
                    {
                        if (TryGetContactPoint(col, other, out Vector2 contactPoint))
                        {
                            if (puzzle.polygon && puzzle.polygon.OverlapPoint(contactPoint))
                            {
                                if (debug_LogAllowedEdgeContacts)
                                {
                                    Debug.Log($"[Tangrams] Allowed puzzle edge contact. col={GetColliderDebugName(col)}, other={GetColliderDebugName(other)}, point={contactPoint}, puzzle={puzzle.name}", this);
                                }
                                continue;
                            }
                            
                            if (debug_LogAllowedEdgeContacts)
                            {
                                Debug.Log($"[Tangrams] Rejected puzzle edge contact. col={GetColliderDebugName(col)}, other={GetColliderDebugName(other)}, point={contactPoint}, puzzle={puzzle.name}", this);
                            }
                        }
                        else if (debug_LogAllowedEdgeContacts)
                        {
                            Debug.Log($"[Tangrams] Rejected puzzle edge contact with no stored contact point. col={GetColliderDebugName(col)}, other={GetColliderDebugName(other)}, puzzle={puzzle.name}", this);
                        }
                        if (debug_LogSolveFailures && !debug_LogAllowedEdgeContacts)
                        {
                            Debug.Log($"[Tangrams] Solve rejected: disallowed puzzle edge contact. col={GetColliderDebugName(col)}, other={GetColliderDebugName(other)}, puzzle={puzzle.name}", this);
                        }
                        return false;
                    }
                    
                    // if colliding with puzzle piece
                    if (col == puzzle.polygon && polys.Contains(other))
                    {
                        puzzleTouchingSet.Add(other);
                    }
                    if (other == puzzle.polygon &&  polys.Contains(col))
                    {
                        puzzleTouchingSet.Add(col); 
                    }
                }
            }

            // With registration enabled but no callbacks during the window, there is no evidence
            // of placement, so the solve is rejected.
            if (!hasCollisionSamples)
            {
                if (debug_LogSolveFailures)
                {
                    Debug.Log($"[Tangrams] Solve rejected: no collision samples were registered. puzzle={puzzle.name}", this);
                }
                return false;
            }

            // Used only in log messages.
            int playableTanCount = GetPlayableTanCount();
            // Compares against all registered tans, hole tans included, since their polygons are
            // also in polys. Seven pieces plus one hole need eight touching colliders.
            if (puzzleTouchingSet.Count != tans.Count)
            {
                if (debug_LogSolveFailures)
                {
                    Debug.Log($"[Tangrams] Solve rejected: not every registered tan touched puzzle. touching={puzzleTouchingSet.Count}, tans={tans.Count}, playableTans={playableTanCount}, touchingTans={GetTouchingTanNames()}", this);
                }
                return false;
            }

            if (!ArePlayableTanSamplesInsidePuzzle())
            {
                if (debug_LogSolveFailures && !debug_LogContainmentFailures)
                {
                    Debug.Log($"[Tangrams] Solve rejected: playable tan containment check failed. puzzle={puzzle.name}", this);
                }
                return false;
            }

            if (debug_LogSolveFailures)
            {
                Debug.Log($"[Tangrams] Solve accepted. touching={puzzleTouchingSet.Count}, tans={tans.Count}, playableTans={playableTanCount}, puzzle={puzzle.name}", this);
            }

            return true;
        }

        public void RegisterCollision(Collider2D collider, Collider2D otherCollider)
        {
            RegisterCollision(collider, otherCollider, null);
        }

        /// <summary>
        /// Does nothing while registration is disabled. Duplicate pairs are not repeated in the
        /// tracker list, but every supplied contact point is appended.
        /// </summary>
        public void RegisterCollision(Collider2D collider, Collider2D otherCollider, Vector2? contactPoint)
        {
            if (!collisionRegistrationEnabled)
            {
                return;
            }

            if (!collisionTracker.ContainsKey(collider))
                collisionTracker.Add(collider, new List<Collider2D>());
            if (!collisionTracker[collider].Contains(otherCollider))
                collisionTracker[collider].Add(otherCollider);

            if (contactPoint.HasValue)
            {
                collisionContacts.Add(new CollisionContact
                {
                    collider = collider,
                    otherCollider = otherCollider,
                    point = contactPoint.Value
                });
            }
        }

        /// <summary>
        /// Keeps dictionary keys and list instances and empties their contents, along with all
        /// stored contact points.
        /// </summary>
        public void ClearCollisions()
        {
            if (collisionTracker.Values == null) return;
            foreach (var list in collisionTracker.Values)
            {
                list?.Clear();
            }
            collisionContacts.Clear();
        }

        /// <summary>
        /// Scans from the newest entry, so the most recently registered point for the pair wins.
        /// </summary>
        private bool TryGetContactPoint(Collider2D col, Collider2D other, out Vector2 point)
        {
            for (int i = collisionContacts.Count - 1; i >= 0; i--)
            {
                CollisionContact contact = collisionContacts[i];
                bool sameOrder = contact.collider == col && contact.otherCollider == other;
                bool swappedOrder = contact.collider == other && contact.otherCollider == col;

                if (sameOrder || swappedOrder)
                {
                    point = contact.point;
                    return true;
                }
            }

            point = Vector2.zero;
            return false;
        }

        /// <summary>
        /// Produces "TanName/ColliderType", falling back to the GameObject name when no Tan is
        /// found.
        /// </summary>
        private string GetColliderDebugName(Collider2D col)
        {
            if (!col) return "null";

            Tan tan = GetTanForCollider(col);
            string tanName = tan ? tan.name : col.gameObject.name;
            return $"{tanName}/{col.GetType().Name}";
        }

        private Tan GetTanForCollider(Collider2D col)
        {
            if (!col) return null;
            // Prefers a Tan on the collider's own object, then searches its parents.
            return col.GetComponent<Tan>() ?? col.GetComponentInParent<Tan>();
        }

        /// <summary>
        /// Hole tans and non-interactable tans are skipped; every other tan must pass the sampling
        /// test.
        /// </summary>
        private bool ArePlayableTanSamplesInsidePuzzle()
        {
            if (!puzzle || !puzzle.polygon)
            {
                if (debug_LogContainmentFailures)
                {
                    Debug.Log($"[Tangrams] Rejected solve: puzzle polygon missing. puzzle={puzzle}", this);
                }
                return false;
            }

            foreach (var tan in tans)
            {
                if (!IsPlayableTan(tan)) continue;
                if (!AreTanSamplesInsidePuzzle(tan)) return false;
            }

            return true;
        }

        /// <summary>
        /// Tests each vertex plus the interior samples on every edge, including the closing edge
        /// from the last vertex back to the first. A triangle with 4 samples per edge runs 3 + 12 =
        /// 15 point tests.
        /// </summary>
        private bool AreTanSamplesInsidePuzzle(Tan tan)
        {
            Vector3[] points = tan.GetTransformedPoints();
            if (points.Length < 3)
            {
                if (debug_LogContainmentFailures)
                {
                    Debug.Log($"[Tangrams] Rejected solve: {tan.name} has fewer than 3 points. pointCount={points.Length}, puzzle={puzzle.name}", this);
                }
                return false;
            }

            for (int i = 0; i < points.Length; i++)
            {
                Vector3 a = points[i];
                Vector3 b = points[(i + 1) % points.Length];

                if (!IsPointInsidePuzzle(a, tan)) return false;

                for (int sample = 1; sample <= solveEdgeSamplesPerSegment; sample++)
                {
                    float t = sample / (solveEdgeSamplesPerSegment + 1f);
                    if (!IsPointInsidePuzzle(Vector2.Lerp(a, b, t), tan)) return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A point passes if the puzzle polygon overlaps it or it lies within tolerance of that
        /// collider. It then fails if it falls inside a hole's inner polygon (or its outer polygon
        /// when there is no inner one), unless it lies within tolerance of the hole's outline, so
        /// pieces may border holes.
        /// </summary>
        private bool IsPointInsidePuzzle(Vector2 point, Tan tan)
        {
            if (!(puzzle.polygon.OverlapPoint(point) || IsNearCollider(puzzle.polygon, point)))
            {
                if (debug_LogContainmentFailures)
                {
                    Debug.Log($"[Tangrams] Rejected solve: {tan.name} sample is outside puzzle. point={point}, closestPuzzlePoint={puzzle.polygon.ClosestPoint(point)}, tolerance={solveContainmentTolerance}, puzzle={puzzle.name}", this);
                }
                return false;
            }

            foreach (var otherTan in tans)
            {
                if (!IsHoleTan(otherTan)) continue;

                PolygonCollider2D holeCollider = otherTan.innerPolygon ? otherTan.innerPolygon : otherTan.polygon;
                if (holeCollider && holeCollider.OverlapPoint(point) && !IsNearTanEdge(otherTan, point))
                {
                    if (debug_LogContainmentFailures)
                    {
                        Debug.Log($"[Tangrams] Rejected solve: {tan.name} sample is inside hole {otherTan.name}. point={point}, distanceToHoleEdge={GetDistanceToTanEdge(otherTan, point)}, tolerance={solveContainmentTolerance}, puzzle={puzzle.name}", this);
                    }
                    return false;
                }
            }

            return true;
        }

        private bool IsNearCollider(Collider2D col, Vector2 point)
        {
            return Vector2.Distance(col.ClosestPoint(point), point) <= solveContainmentTolerance;
        }

        private bool IsNearTanEdge(Tan tan, Vector2 point)
        {
            return GetDistanceToTanEdge(tan, point) <= solveContainmentTolerance;
        }

        /// <summary>
        /// Takes the minimum over all edges, including the closing edge. With no points it returns
        /// float.MaxValue, so IsNearTanEdge is false.
        /// </summary>
        private float GetDistanceToTanEdge(Tan tan, Vector2 point)
        {
            Vector3[] points = tan.GetTransformedPoints();
            if (points.Length == 0) return float.MaxValue;

            float closestDistance = float.MaxValue;
            for (int i = 0; i < points.Length; i++)
            {
                Vector2 a = points[i];
                Vector2 b = points[(i + 1) % points.Length];
                closestDistance = Mathf.Min(closestDistance, GetDistanceToLineSegment(point, a, b));
            }

            return closestDistance;
        }

        /// <summary>
        /// Projects the point onto the segment and clamps to its ends. For point (1,1) on a=(0,0),
        /// b=(2,0), t = 2/4 = 0.5, the closest point is (1,0) and the distance is 1. A zero-length
        /// segment falls back to the distance to a.
        /// </summary>
        private float GetDistanceToLineSegment(Vector2 point, Vector2 a, Vector2 b)
        {
            Vector2 segment = b - a;
            if (segment.sqrMagnitude == 0f) return Vector2.Distance(point, a);

            float t = Mathf.Clamp01(Vector2.Dot(point - a, segment) / segment.sqrMagnitude);
            return Vector2.Distance(point, a + segment * t);
        }

        /// <summary>
        /// Playable means non-null, with an outer polygon, interactable, and not a hole.
        /// </summary>
        private bool IsPlayableTan(Tan tan)
        {
            return tan && tan.polygon && tan.interactable && !IsHoleTan(tan);
        }

        private bool IsHoleTan(Tan tan)
        {
            // Holes are recognised only by a GameObject name of exactly "HOLE", the same name the
            // piece manager uses to fetch hole tans from the pool.
            return tan && tan.name == "HOLE";
        }

        private int GetPlayableTanCount()
        {
            int count = 0;
            foreach (Tan tan in tans)
            {
                if (IsPlayableTan(tan)) count++;
            }
            return count;
        }

        /// <summary>
        /// Builds a comma-separated list for the failed-touch log message.
        /// </summary>
        private string GetTouchingTanNames()
        {
            List<string> names = new List<string>();
            foreach (Collider2D col in puzzleTouchingSet)
            {
                Tan tan = GetTanForCollider(col);
                names.Add(tan ? tan.name : GetColliderDebugName(col));
            }
            return string.Join(", ", names);
        }
        
    }
    
}
