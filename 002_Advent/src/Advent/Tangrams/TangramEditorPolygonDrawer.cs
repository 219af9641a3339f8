/*
 * Lets the editor user draw polygons by clicking points that snap to piece corners or edges.
 * Polygon 0 is the puzzle outline, and later polygons are individual solution polygons.
 * DeletePolygon never removes polygon 0, and DeleteAllPolygons adds an empty one back. Every edit
 * method raises onPolygonsUpdated. Awake subscribes StorePuzzleOutlines to that event, and the
 * visualizer subscribes too, so outlines and meshes are rebuilt after each change. While drawing
 * is enabled, Update draws the outlines and ignores the pointer when it is over UI. It then
 * converts the mouse to a world position, snaps it, and on a left click appends the snapped point
 * to the current polygon.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Advent.Tangrams {
    public class TangramEditorPolygonDrawer : MonoBehaviour {
        public static TangramEditorPolygonDrawer instance;

        public TangramPieceController pieceController;

        /// <summary>
        /// Index 0 is the puzzle outline; higher indices are solution polygons.
        /// </summary>
        public List<TangramPolygon> polygons = new List<TangramPolygon>();

        /// <summary>
        /// Clicks add vertices to this polygon; SwitchPolygonIndex does not range-check it, but
        /// AddVertexToPolygon ignores out-of-range values.
        /// </summary>
        public int currentPolygonIndex;

        public bool drawingEnabled = false;

        /// <summary>
        /// World-space distances within which the mouse snaps to a piece corner or to a point on a
        /// piece edge.
        /// </summary>
        public float vertexSnapThreshold = 0.25f, lineSegmentSnapThreshold = 0.25f;

        public bool DrawingEnabled { get => drawingEnabled; set => drawingEnabled = value; }

        /// <summary>
        /// Kept in step with polygons: one entry per polygon, left empty when that polygon has two
        /// or fewer vertices.
        /// </summary>
        private List<TangramPolygon> polygonOutlines = new List<TangramPolygon>();

        public System.Action onPolygonsUpdated;

        private void Awake() {
            instance = this;
            // Starts with one empty polygon so index 0 exists for the puzzle outline.
            polygons.Add(new TangramPolygon());

            onPolygonsUpdated += StorePuzzleOutlines;
        }

        private void Update() {
            if(!drawingEnabled) return;

            // Debug.DrawLine with no duration lasts a single frame, so the outlines are redrawn
            // every frame.
            DrawPolygonOutlines();

            // Exit early if the drawing button is clicked (e.g.)
            if (EventSystem.current.IsPointerOverGameObject()) {
                return;
            }

            if (!TangramInputController.instance.GetMouseWorldPosition(out Vector3 mousePosition)) {
                return;
            }

            // The method returns false when nothing snaps, so clicks away from every piece add no
            // vertex.
            if(!FindClosestPointOnTans(mousePosition, out Vector3 closestPoint)) {
                return;
            }

            if (Input.GetMouseButtonDown(0)) {
                AddVertexToPolygon(currentPolygonIndex, closestPoint);
            }
        }

        private void DrawPolygonOutlines() {
            for (int i = 0; i < polygonOutlines.Count; i++ ) {
                var vertices = polygonOutlines[i].vertices;
                for (int j = 0; j < vertices.Count; j++) {
                    // The modulo joins the last vertex back to the first to close the shape; the
                    // puzzle outline is green and the others are black.
                    Debug.DrawLine(vertices[j], vertices[(j + 1) % vertices.Count], i == 0 ? Color.green : Color.black);
                }
            }
        }

        private void StorePuzzleOutlines() {
            polygonOutlines.Clear();

            for(int i = 0; i < polygons.Count; i++) {
                TangramPolygon outline = new();
                // The outline is added before the vertex-count check, so outline indices keep
                // matching polygon indices even for skipped polygons.
                polygonOutlines.Add(outline);

                TangramPolygon polygon = polygons[i];
                // Check for empty polygon / not enough vertices
                if (polygon.vertices.Count <= 2) { continue; }

                // Passes 0.1 for the puzzle polygon and 0.05 for the others.
                Vector2[] outlineVertices = TangramMeshGenerator.instance.GenerateOutlineVectors(polygon.vertices, i == 0 ? 0.1f : 0.05f);
                outline.vertices.AddRange(outlineVertices);
            }
        }

        // Find snap point with the following priority:
        // 1. a vertex is closer to the mouse pointer than a line segment
        // 2. there are no vertices and the shortest line segment is closer than a vertex
        // otherwise, just lerp to the mouse position
        private bool FindClosestPointOnTans(Vector3 mousePosition, out Vector3 closestPoint) {
            bool foundSnapVertex = false;
            // Starting at infinity makes the first candidate within the threshold win the distance
            // comparison.
            closestPoint = new Vector3(float.PositiveInfinity, float.PositiveInfinity);

            // Find the closest vertex
            foreach (var tan in pieceController.tans) {
                foreach (Vector2 tanPoint in tan.Points) {
                    // The local corner is rotated and then translated into world space; the
                    // transform's scale is not applied.
                    Vector3 vertex = tan.transform.position + tan.transform.rotation * tanPoint;

                    // Vector2.Distance ignores z, so only the x/y plane counts.
                    float distance = Vector2.Distance(mousePosition, vertex);

                    if (distance <= vertexSnapThreshold && distance < Vector2.Distance(mousePosition, closestPoint)) {
                        closestPoint = vertex;
                        foundSnapVertex = true;
                    }
                }
            }

            if(foundSnapVertex) {
                TangramUtils.DrawDebugBox(closestPoint, 0.25f, Color.yellow, true, true, false);
                return true;
            }

            closestPoint = new Vector3(float.PositiveInfinity, float.PositiveInfinity);


            foreach (var tan in pieceController.tans) {
                Vector2[] tanPoints = tan.Points;

                for (int j = 0; j < tanPoints.Length; j++) {
                    Vector3 a = tan.transform.position + tan.transform.rotation * tanPoints[j];

                    Vector3 ba = (tan.transform.position + tan.transform.rotation * tanPoints[(j + 1) % tanPoints.Length]) - a;

                    // Projects the mouse offset onto the edge direction, e.g. a=(0,0), b=(2,0),
                    // mouse (0.5,0.2) gives dotPoint (0.5,0) and point (0.5,0) at distance 0.2,
                    // which snaps under the 0.25 default.
                    Vector3 dotPoint = Vector3.Project(mousePosition - a, ba.normalized);

                    Vector3 vector = a + dotPoint;

                    // Skip this line segment if the dot point is not on the line.
                    if (Vector3.Dot(ba, dotPoint) <= 0 || dotPoint.magnitude > ba.magnitude) {
                        // A dot product of zero or less means the projection lies at or behind a;
                        // a length longer than the edge means it lies past the next corner.
                        continue;
                    }

                    float distance = Vector2.Distance(vector, mousePosition);

                    // Keep track of the closest line segment point that's within the snapping threshold
                    if(distance <= lineSegmentSnapThreshold && distance < Vector2.Distance(mousePosition, closestPoint)) {
                        closestPoint = vector;
                        foundSnapVertex = true;
                    }
                }
            }

            if(foundSnapVertex) {
                TangramUtils.DrawDebugBox(closestPoint, 0.25f, Color.yellow, false, true, true);
                return true;

            }

            TangramUtils.DrawDebugBox(mousePosition, 0.25f, Color.white, false, true, false);
            // The raw mouse position is returned with false, which Update treats as "do not
            // place".
            closestPoint = mousePosition;
            return false;
        }


        public void SwitchPolygonIndex(int index) {
            currentPolygonIndex = index;
        }

        public void AddPolygon() {
            polygons.Add(new TangramPolygon());
            // The new polygon becomes the current one, so the next click adds to it.
            currentPolygonIndex = polygons.Count - 1;
            onPolygonsUpdated?.Invoke();
        }

        public void DeletePolygon(int index) {
            // Do not delete puzzle polygon (only individual solution polygons)
            if (index < 1 || index >= polygons.Count) {
                return;
            }

            polygons.RemoveAt(index);
            // If current poly is to the right of this one...
            // Reduce index if we're deleting the last polygon in our list (so it selects the previous one)
            if (currentPolygonIndex > index || currentPolygonIndex == polygons.Count) {
                // Example: with 4 polygons, current 3, deleting 1 gives current 2. With current 3,
                // deleting 3 leaves a count of 3 and gives current 2. With current 2, deleting 2
                // keeps current at 2, which now selects the polygon that was at index 3.
                currentPolygonIndex--;
            }

            onPolygonsUpdated?.Invoke();
        }

        public void AddVertexToPolygon(int index, Vector2 point) {
            // Invalid index given
            if (index < 0 || index >= polygons.Count) {
                return;
            }

            polygons[index].vertices.Add(point);
            onPolygonsUpdated?.Invoke();
        }

        public void ClearPolygonVertices(int index) {
            // Invalid index given
            if (index < 0 || index >= polygons.Count) {
                return;
            }

            polygons[index].vertices.Clear();
            onPolygonsUpdated?.Invoke();
        }

        public void DeleteAllPolygons() {
            polygons.Clear();
            polygons.Add(new TangramPolygon());
            // Resets the selection to the new empty puzzle polygon.
            currentPolygonIndex = 0;

            onPolygonsUpdated?.Invoke();
        }

        public void RecenterPolysByOffset(Vector3 offset) {
            foreach(var poly in polygons) {
                for(int i = 0; i < poly.vertices.Count; i++) {
                    // The cast drops the offset's z, so only x and y shift.
                    poly.vertices[i] += (Vector2)offset;
                }
            }

            onPolygonsUpdated?.Invoke();
        }

        public void LoadNewPolygons(IList<TangramPolygon> levelPolygons) {
            polygons.Clear();

            foreach(var poly in levelPolygons) {
                // Vertices are copied into new lists, so editing here does not change the level's
                // stored polygons until it is saved.
                var vertices = new List<Vector2>();
                vertices.AddRange(poly.vertices);
                polygons.Add(new TangramPolygon(){vertices = vertices});
            }

            // Selection returns to the puzzle polygon for the newly loaded level.
            currentPolygonIndex = 0;
            onPolygonsUpdated?.Invoke();
        }
    }
}
