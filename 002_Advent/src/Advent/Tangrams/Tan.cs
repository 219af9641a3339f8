/*
 * Holds one tangram piece's outline as three point sets, main polygon, edge and inner, and keeps
 * mirrored copies so the piece can be flipped. Points, EdgePoints and InnerPoints return whichever
 * set matches the flipped flag, and Update pushes them into the colliders each frame and draws
 * debug lines. Flip toggles that flag, mirrors the rotation and the sprite parents, and rebuilds
 * the normals. The Tan also sets sprite sorting and the selection outline, shows a snap preview
 * object, and forwards 2D collision contacts to the puzzle controller while collision registration
 * is enabled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Advent.Tangrams
{
    public class Tan : PoolableGameObject {
        [System.Flags]
        public enum DrawFlags {
            Poly = 0x1,
            Edge = 0x2,
            Inner = 0x4,
            Normals = 0x8,
            TransformCenter = 0x10
        }

        public enum TanPolygon {
            Polygon,
            InnerPolygon,
            EdgePolygon
        }

        // Inspector variables
        public bool interactable = true;
        public Color lineColor = Color.white;
        /// <summary>
        /// Bits combine, and IsFlagEnabled requires every bit of the tested flag, so by default
        /// everything except TransformCenter is drawn.
        /// </summary>
        public DrawFlags drawFlags = DrawFlags.Poly | DrawFlags.Edge | DrawFlags.Inner | DrawFlags.Normals;

        // Points buffers
        [SerializeField]
        private Vector2[] points;
        [SerializeField]
        private Vector2[] edgePoints;
        [SerializeField]
        private Vector2[] innerPoints;

        /// <summary>
        /// Filled in Awake from the serialized arrays, and again whenever OverwritePolygonPoints
        /// replaces them.
        /// </summary>
        private Vector2[] pointsFlipped;
        /// <summary>
        /// Built by CalculateFlippedVectors and read through the properties only while flipped is
        /// true.
        /// </summary>
        private Vector2[] edgePointsFlipped;
        private Vector2[] innerPointsFlipped;

        // Properties
        public Vector2[] Points => flipped ? pointsFlipped : points;
        public Vector2[] EdgePoints => flipped ? edgePointsFlipped : edgePoints;
        public Vector2[] InnerPoints => flipped ? innerPointsFlipped : innerPoints;
        public bool Flipped => flipped;

        /// <summary>
        /// Only x is mirrored for a flipped piece, so a handle at (0.3, 0.5) becomes (-0.3, 0.5).
        /// </summary>
        public Vector2 RotationHandlePosition => new Vector2(rotationHandlePosition.x * (flipped ? -1 : 1), rotationHandlePosition.y);

        private bool flipped = false;

        // Components
        public PolygonCollider2D polygon;
        public EdgeCollider2D edgeCollider;
        public PolygonCollider2D innerPolygon;

        /// <summary>
        /// One normal per edge i, from point i to point i+1; sized to the current point set and
        /// rebuilt in Update when the count changes.
        /// </summary>
        public Vector2[] normals;

        public GameObject visualizerTan;

        // Rotation Handle
        public bool enableRotationHandle = false;
        public Vector2 rotationHandlePosition;
        public Vector2 rotationHandleBasePosition;
        public float rotationHandleSize = 0.25f;
        public Color handleColor = Color.magenta;
        public Color handleHighlightedColor = Color.white;
        public bool rotationHandleHighlighted = false;

        // Selection Outline
        public bool enableOutline = false;
        public SpriteRenderer rotationHandleSprite;

        /// <summary>
        /// Distance each outline vertex is pushed out from the polygon's vertex average in Draw.
        /// </summary>
        [SerializeField, Min(0)]
        private float selectionOutlineOffset = 0.03f;

        [Header("Sprite Renderers")]
        public SpriteRenderer[] sprites;
        public SpriteRenderer[] previewSprites;

        private LineRenderer lineRenderer;

        /// <summary>
        /// Used for any piece with the outline enabled so it draws above unselected pieces: handle
        /// at 1000, sprites at 1001, outline at 1002.
        /// </summary>
        private const int SelectedSortingOrder = 1000;

        /// <summary>
        /// Filled once in Awake from the sprites' parents; Flip rotates these parents, so sprites
        /// added later are not mirrored.
        /// </summary>
        private List<Transform> spriteParents = new List<Transform>();
        private List<Transform> previewSpriteParents = new List<Transform>();

        private void Awake() {
            // The serialized arrays must be non-null here, since CalculateFlippedVectors reads
            // src.Length.
            pointsFlipped = CalculateFlippedVectors(points);
            edgePointsFlipped = CalculateFlippedVectors(edgePoints);
            innerPointsFlipped = CalculateFlippedVectors(innerPoints);

            if (sprites != null) {
                foreach (var sprite in sprites) {
                    if (sprite) {
                        spriteParents.Add(sprite.transform.parent);
                    }
                }
            }

            if (previewSprites != null) {
                foreach (var sprite in previewSprites) {
                    if (sprite) {
                        previewSpriteParents.Add(sprite.transform.parent);
                    }
                }
            }

            lineRenderer = GetComponent<LineRenderer>();
        }

        private void Update() {
            SetPolygonPoints();
            Draw();

            // Update normals buffer if it should have different n umber of elements
            if (normals == null || normals.Length != Points.Length) {
                RecalculateNormals();
            }
        }

        public void SetSpriteOrderInLayer(int orderInLayer) {
            // Without the outline, sprites take the given order, the outline line one above it and
            // the handle one below it, so order 5 gives 5, 6 and 4.
            int selectedOrderInLayer = enableOutline ? SelectedSortingOrder + 1 : orderInLayer;

            if (sprites != null) {
                foreach (var sprite in sprites) {
                    if (sprite) {
                        sprite.sortingOrder = selectedOrderInLayer;
                    }
                }
            }

            if (previewSprites != null) {
                foreach (var sprite in previewSprites) {
                    if (sprite) {
                        sprite.sortingOrder = selectedOrderInLayer;
                    }
                }
            }

            if (lineRenderer) {
                lineRenderer.sortingOrder = enableOutline ? SelectedSortingOrder + 2 : orderInLayer + 1;
            }

            if (rotationHandleSprite) {
                rotationHandleSprite.sortingOrder = enableOutline ? SelectedSortingOrder : orderInLayer - 1;
            }
        }

        public void Flip() {
            flipped = !flipped;
            SetPolygonPoints();
            RecalculateNormals();

            var euler = transform.rotation.eulerAngles;
            // Mirroring in x turns a rotation of z degrees into -z, written as 360 - z, so 30
            // degrees becomes 330.
            transform.rotation = Quaternion.Euler(euler.x, euler.y, 360 - euler.z);

            foreach (var spriteParent in spriteParents) {
                // A 180 degree turn about Y shows the sprite mirrored while the parent's local z
                // rotation stays zero.
                spriteParent.localRotation = Quaternion.Euler(0, flipped ? 180 : 0, 0);
            }

            foreach (var spriteParent in previewSpriteParents) {
                spriteParent.localRotation = Quaternion.Euler(0, flipped ? 180 : 0, 0);
            }
        }

        // Sets the Polgon points
        private void SetPolygonPoints() {
            if (polygon) {
                // Writing the properties means the colliders always follow the current flip state.
                polygon.points = Points;
            }

            if (edgeCollider) {
                edgeCollider.points = EdgePoints;
            }

            if (innerPolygon) {
                innerPolygon.points = InnerPoints;
            }
        }

        /// <summary>
        /// Replaces the unflipped set and rebuilds the flipped copies and normals from it; the
        /// colliders update on the next Update.
        /// </summary>
        public void OverwritePolygonPoints(Vector2[] verts, TanPolygon polygon) {
            switch (polygon) {
                case TanPolygon.Polygon:
                    points = verts;
                    break;
                case TanPolygon.InnerPolygon:
                    innerPoints = verts;
                    break;
                case TanPolygon.EdgePolygon:
                    edgePoints = verts;
                    break;
            }

            pointsFlipped = CalculateFlippedVectors(points);
            edgePointsFlipped = CalculateFlippedVectors(edgePoints);
            innerPointsFlipped = CalculateFlippedVectors(innerPoints);
            RecalculateNormals();
        }

        /// <summary>
        /// Mirrors each point in x and reverses their order; mirroring alone would reverse the
        /// winding, so reversing restores it, and normals keep the same side. For example
        /// (0,0),(2,0),(0,1) becomes (0,1),(-2,0),(0,0).
        /// </summary>
        private Vector2[] CalculateFlippedVectors(Vector2[] src) {
            var dest = new Vector2[src.Length];

            for (int s = 0, d = src.Length - 1; s < src.Length; s++, d--) {
                dest[s] = new Vector2(-src[d].x, src[d].y);
            }

            return dest;
        }

        /// <summary>
        /// Each normal is the edge direction p1 - p2 turned 90 degrees counter-clockwise; for an
        /// edge from (0,0) to (1,0) that is (-1,0) turned to (0,-1), outward for counter-clockwise
        /// point order. An empty point set gives an empty array.
        /// </summary>
        private void RecalculateNormals() {
            var polyPoints = Points;

            if (normals == null || normals.Length != polyPoints.Length)
            {
                normals = new Vector2[polyPoints.Length];
            }

            var rot = Quaternion.AngleAxis(90, Vector3.forward);

            for (int i = 0; i < polyPoints.Length; i++) {
                var p1 = polyPoints[i];
                var p2 = polyPoints[(i + 1) % polyPoints.Length];
                var normal = rot * (p1 - p2).normalized;

                normals[i] = normal;
            }
        }

        // Gets the TAN polygon points transformed to world space
        public Vector3[] GetTransformedPoints() {
            var pointsBuffer = Points;
            var transformedBuffer = new Vector3[pointsBuffer.Length];

            for (int i = 0; i < pointsBuffer.Length; i++) {
                // Uses the full rotation, while Draw and GetHandlePosition use only the z angle.
                transformedBuffer[i] = transform.position + transform.rotation * pointsBuffer[i];
            }

            return transformedBuffer;
        }

        // Gets the TAN polygon points transformed to world space without allocations, as passed buffers are passed and returned at the end
        public void GetTransformedPointsNoAlloc(ref Vector3[] buffer, out int length) {
            var pointsBuffer = Points;
            length = pointsBuffer.Length;

            if (buffer.Length < pointsBuffer.Length) {
                buffer = new Vector3[pointsBuffer.Length];
            }

            for (int i = 0; i < pointsBuffer.Length; i++) {
                buffer[i] = transform.position + transform.rotation * pointsBuffer[i];
            }
        }

        // Draws a visualization of the TAN polygon
        public void Draw() {
            Draw(lineColor);
        }

        // Draws a visualization of the TAN polygon with an override color for all lines
        public void Draw(Color overrideColor) {
            var pointsBuffer = Points;
            var edgesPointsBuffer = EdgePoints;
            var innerPointsBuffer = InnerPoints;

            // Fewer than three points is not a polygon, and this return also skips the handle
            // sprite and outline updates below.
            if (pointsBuffer.Length <= 2) {
                return;
            }

            var rot = Quaternion.AngleAxis(transform.rotation.eulerAngles.z, Vector3.forward);

            if (IsFlagEnabled(DrawFlags.Poly)) {
                for (int i = 0; i < pointsBuffer.Length; i++) {
                    // White passed as the override means no override, so lineColor is used.
                    Debug.DrawLine(transform.position + rot * pointsBuffer[i], transform.position + rot * pointsBuffer[(i + 1) % pointsBuffer.Length], overrideColor != Color.white ? overrideColor : lineColor);
                }
            }

            if (edgeCollider && IsFlagEnabled(DrawFlags.Edge)) {
                for (int i = 0; i < edgesPointsBuffer.Length; i++) {
                    Debug.DrawLine(transform.position + rot * edgesPointsBuffer[i], transform.position + rot * edgesPointsBuffer[(i + 1) % edgesPointsBuffer.Length], Color.green);
                }
            }

            if (innerPolygon && IsFlagEnabled(DrawFlags.Inner)) {
                for (int i = 0; i < innerPointsBuffer.Length; i++) {
                    Debug.DrawLine(transform.position + rot * innerPointsBuffer[i], transform.position + rot * innerPointsBuffer[(i + 1) % innerPointsBuffer.Length], Color.gray1);
                }
            }

            if (IsFlagEnabled(DrawFlags.TransformCenter)) {
                for (int i = 0; i < pointsBuffer.Length; i++) {
                    Debug.DrawLine(transform.position + rot * pointsBuffer[i], transform.position, Color.black);
                }
            }

            if (normals != null && normals.Length == pointsBuffer.Length && IsFlagEnabled(DrawFlags.Normals)) {
                for (int i = 0; i < pointsBuffer.Length; i++) {
                    var p1 = transform.position + rot * pointsBuffer[i];
                    var p2 = transform.position + rot * pointsBuffer[(i + 1) % pointsBuffer.Length];
                    var mid = Vector3.Lerp(p1, p2, 0.5f);

                    Debug.DrawLine(mid, mid + rot * normals[i] * 0.1f, Color.white);
                }
            }

            UpdateRotationHandleSprite();

            // Draw outline
            if (lineRenderer)
                lineRenderer.enabled = enableOutline;
            if (lineRenderer && enableOutline) {
                var verts = Points;
                Vector2 center = Vector2.zero;

                for (int i = 0; i < verts.Length; i++) {
                    center += verts[i];
                }

                // The vertex average serves as the center; each vertex moves away from it by
                // selectionOutlineOffset, which enlarges the outline a little all around.
                center /= verts.Length;

                lineRenderer.positionCount = verts.Length;

                for (int i = 0; i < verts.Length; i++) {
                    Vector2 offsetDir = (verts[i] - center).normalized;

                    lineRenderer.SetPosition(i, verts[i] + offsetDir * selectionOutlineOffset);
                }
            }
        }

        public Vector3 GetHandlePosition() {
            var rot = Quaternion.AngleAxis(transform.rotation.eulerAngles.z, Vector3.forward);
            return transform.position + rot * RotationHandlePosition;
        }

        private bool IsFlagEnabled(DrawFlags flag) {
            return (drawFlags & flag) == flag;
        }

        public void DrawRotationHandle(Color color) {
            if (enableOutline)
            {
                UpdateRotationHandleSprite();
            }
        }

        private void UpdateRotationHandleSprite() {
            if (rotationHandleSprite) {
                rotationHandleSprite.enabled = enableOutline;
            }
        }

        public void DrawHandleBoxAtPoint(Vector3 point, Vector3 stemBase, Color color) {
            TangramUtils.DrawDebugBox(point, rotationHandleSize, color, true, true, false);
            Debug.DrawLine(point, stemBase, Color.magenta);
        }

        /// <summary>
        /// Shared by all tans to avoid allocating per collision; when one collision has more
        /// contacts than it holds it is replaced with room for 50 more, so 120 contacts give 170
        /// slots.
        /// </summary>
        public static ContactPoint2D[] contactsList = new ContactPoint2D[100];

        private void OnCollisionStay2D(Collision2D collision) {
            // Skipping here means contacts during frames with registration off are never reported.
            if (!TangramPuzzleController.CollisionRegistrationEnabled) {
                return;
            }

            if (collision.contactCount > contactsList.Length) {
                contactsList = new ContactPoint2D[collision.contactCount + 50];
            }

            int count = collision.GetContacts(contactsList);

            for (int i = 0; i < count; i++) {
                ContactPoint2D point = contactsList[i];
                TangramPuzzleController.instance.RegisterCollision(point.collider, point.otherCollider, point.point);
            }
        }

        public void DisplayVisualizerTan(float snapPieceRotation, Vector3 snapPiecePositionOffset) {
            if (!visualizerTan) {
                return;
            }

            var t = visualizerTan.transform;

            // The preview is placed at the piece's pose plus a snap offset and then turned a
            // further snapPieceRotation degrees about z.
            t.position = transform.position + snapPiecePositionOffset;
            t.rotation = transform.rotation;

            t.Rotate(0, 0, snapPieceRotation);

            visualizerTan.SetActive(true);
        }

        public void DisplayVisualizerTanRaw(Vector3 position, Quaternion rotation) {
            if (!visualizerTan) {
                return;
            }

            var t = visualizerTan.transform;

            t.position = position;
            t.rotation = rotation;

            visualizerTan.SetActive(true);
        }

        public void HideVisualizerTan() {
            if (!visualizerTan) {
                return;
            }

            visualizerTan.SetActive(false);
        }

        /// <summary>
        /// Main sprites are reset to opaque white; preview sprites take the preview sprite, or the
        /// main one if none is given, at 25% alpha. If both sprites are null only the colours
        /// change.
        /// </summary>
        public void SetSprites(Sprite mainSprite, Sprite previewSprite = null) {
            if (sprites != null) {
                foreach (var sprite in sprites) {
                    if (sprite) {
                        if (mainSprite) {
                            sprite.sprite = mainSprite;
                        }

                        sprite.color = Color.white;
                    }
                }
            }

            if (previewSprites != null) {
                foreach (var sprite in previewSprites) {
                    if (sprite) {
                        if (previewSprite || mainSprite) {
                            sprite.sprite = previewSprite ? previewSprite : mainSprite;
                        }

                        sprite.color = new Color(1, 1, 1, 0.25f);
                    }
                }
            }
        }

        /// <summary>
        /// Pool instances get Unity's clone suffix, so the name is trimmed after the base pool
        /// initialisation.
        /// </summary>
        public override void Init(ObjectPool pool)
        {
            base.Init(pool);
            gameObject.name = RemoveCloneFromName(gameObject.name);
        }

        /// <summary>
        /// Everything from the first "(" is dropped, so "Square (Clone)" becomes "Square", and a
        /// name with no "(" is returned unchanged.
        /// </summary>
        private string RemoveCloneFromName(string name)
        {
            // index Of character to remove "(Clone)"
            int index = name.IndexOf("(");

            if (index < 0)
            {
                return name;
            }

            // Substring & Trim is used to remove 2 spaces between the name starts and "(Clone)"
            return name.Substring(0, index).Trim();
        }
    }
}
