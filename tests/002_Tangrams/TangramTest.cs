/*
 * The constructor clears the tangram statics and hooks FeedContacts into every StandIn frame;
 * Dispose unhooks it before the base cleanup. BuildBoard attaches the controllers to an inactive
 * GameObject and activates it only once every reference is set, and BuildGame adds the
 * LevelsManager on top. The input helpers turn world points into screen mouse positions through
 * Cam and step frames, so the controllers see real press, hold and release sequences. Contacts
 * come from geometry alone: Touching tests point containment and segment crossings on the
 * colliders' world points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Advent.Tangrams;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Advent.Tests.Tangrams
{
    /// <summary>
    /// Builds the tangram scene (camera, piece pools with the seven classic shapes and the hole, the
    /// puzzle outline, the input, puzzle and level managers) over the TangramLevels asset, and
    /// plays the physics engine's part: every frame each pair of touching, not ignored colliders
    /// is reported to both tans through OnCollisionStay2D.
    /// </summary>
    public abstract class TangramTest : EngineTest
    {
        /// <summary>
        /// Pairs up a flat list of numbers: V(-1,0,1,0,0,1) gives (-1,0),(1,0),(0,1). Integer
        /// division drops a trailing odd number.
        /// </summary>
        static Vector2[] V(params float[] xy) => Enumerable.Range(0, xy.Length / 2).Select(i => new Vector2(xy[2 * i], xy[2 * i + 1])).ToArray();
        /// <summary>
        /// Outlines keyed by pool name. HOLE is empty, and the hole test reads its edges from the
        /// loaded level.
        /// </summary>
        static readonly Dictionary<string, Vector2[]> Shapes = new Dictionary<string, Vector2[]>
        {
            ["TRI_S"] = V(-1, 0, 1, 0, 0, 1), ["TRI_M"] = V(0, 0, 2, 0, 0, 2), ["TRI_L"] = V(-2, 0, 2, 0, 0, 2),
            ["SQUARE"] = V(0, -1, 1, 0, 0, 1, -1, 0), ["PARA"] = V(0, 0, 2, 0, 3, 1, 1, 1), ["HOLE"] = V(),
        };

        protected TangramLevels Levels;
        protected Camera Cam;
        protected TangramPieceController Pieces;
        protected TangramPuzzleController Puzzle;
        protected TangramPuzzlePieceManager PieceManager;
        protected TangramInputController InputCtl;
        protected LevelsManager Manager;

        protected TangramTest()
        {
            // Runs before the contact feed is hooked and before the level asset is loaded, so
            // nothing from an earlier test leaks into this one.
            ResetStatics();
            StandIn.OnFrame += FeedContacts;
            Levels = Resources.Load<TangramLevels>("Tangrams/TangramLevels");
        }

        public override void Dispose()
        {
            StandIn.OnFrame -= FeedContacts;
            base.Dispose();
        }

        /// <summary>The part's singletons and static events outlive a scene: start each test without them.</summary>
        static void ResetStatics()
        {
            // Nulls every writable static field in the Advent.Tangrams namespace that holds a
            // delegate or an instance of its own declaring type. Const and readonly fields are
            // skipped because they cannot be set.
            foreach (var t in typeof(Tan).Assembly.GetTypes().Where(t => t.Namespace == "Advent.Tangrams"))
                foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsLiteral && !f.IsInitOnly && (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.FieldType == t))
                        f.SetValue(null, null);
            // Edits made in play mode are kept in a static list, so it is emptied as well.
            TangramLevels.LevelsEditedInPlayMode.Clear();
        }

        /// <summary>
        /// Builds one pooled tan. The inner collider is the outline pulled 85 percent of the way
        /// out from the vertex average: for TRI_S the centre is (0, 1/3), so (-1,0) becomes (-0.85,
        /// 0.05).
        /// </summary>
        protected GameObject TanPrefab(string key) => StandIn.Prefab(key, go =>
        {
            var tan = go.AddComponent<Tan>();
            tan.polygon = go.AddComponent<PolygonCollider2D>();
            tan.innerPolygon = go.AddComponent<PolygonCollider2D>();
            go.AddComponent<LineRenderer>();
            var pts = Shapes[key];
            var center = pts.Length == 0 ? Vector2.zero : pts.Aggregate(Vector2.zero, (a, b) => a + b) / pts.Length;
            Set(tan, "points", pts);
            Set(tan, "innerPoints", pts.Select(p => Vector2.Lerp(center, p, 0.85f)).ToArray());
            Set(tan, "edgePoints", new Vector2[0]);
            // Only HOLE is non-interactable, which is how PlayPieces leaves it out.
            tan.interactable = key != "HOLE";
            // The rotation handle sits 0.5 above the highest point, and at the origin when there
            // are no points.
            tan.rotationHandlePosition = new Vector2(0, pts.Length == 0 ? 0 : pts.Max(p => p.y) + 0.5f);
        });

        static GameObject MeshPrefab() => StandIn.Prefab("Mesh", go =>
        {
            var mesh = go.AddComponent<TangramMesh>();
            mesh.meshFilter = go.AddComponent<MeshFilter>();
            mesh.meshRenderer = go.AddComponent<MeshRenderer>();
        });

        protected void BuildBoard()
        {
            Cam = Make<Camera>("Main Camera", c => { c.gameObject.tag = "MainCamera"; c.transform.position = new Vector3(0, 0, -10); });
            Make<EventSystem>();
            Make<TangramMeshGenerator>("Mesh Generator", g => g.polygonHelper = g.gameObject.AddComponent<PolygonCollider2D>());
            var game = new GameObject("Tangram");
            // The game object stays inactive while its components are added, so their startup code
            // first runs at SetActive(true) with the pools, snap helper and outline already in
            // place.
            game.SetActive(false);
            Pieces = game.AddComponent<TangramPieceController>();
            Pieces.snapHelper = game.AddComponent<TangramSnapHelper>();
            Pieces.tanPoolManager = game.AddComponent<TanPoolManager>();
            Pieces.tanPoolManager.tanStorage = new GameObject("Tan Storage").transform;
            // One pool per entry in Shapes, each starting with two instances.
            Pieces.tanPoolManager.pools = Shapes.Keys.Select(k => new TanPoolManager.NamedObjectPools
            { name = k, pool = new ObjectPool { template = TanPrefab(k), startingAmount = 2 } }).ToArray();
            Puzzle = game.AddComponent<TangramPuzzleController>();
            Puzzle.collisionRegistrationEnabled = true;
            // The outline tan has a polygon collider and an edge collider and is not interactable.
            var outline = Child(game.transform, "Puzzle");
            var puzzleTan = outline.AddComponent<Tan>();
            puzzleTan.polygon = outline.AddComponent<PolygonCollider2D>();
            puzzleTan.edgeCollider = outline.AddComponent<EdgeCollider2D>();
            puzzleTan.interactable = false;
            game.SetActive(true);
            PieceManager = Make<TangramPuzzlePieceManager>("Piece Manager", m =>
            {
                (m.puzzleController, m.pieceController, m.puzzleTan, m.meshPoolParent) = (Puzzle, Pieces, puzzleTan, m.transform);
                m.puzzleLineRenderer = outline.AddComponent<LineRenderer>();
                m.meshPool = new ObjectPool { template = MeshPrefab(), startingAmount = 1 };
            });
            InputCtl = Make<TangramInputController>("Input", i =>
            {
                (i.pieceController, i.puzzleController) = (Pieces, Puzzle);
                i.canvas = new GameObject("Canvas", typeof(RectTransform)).AddComponent<Canvas>();
                // The box-select image and the multi-select outline start inactive.
                var box = Child(i.canvas.transform, "Box", false);
                box.AddComponent<RectTransform>();
                i.boxSelectImage = box.AddComponent<Image>();
                i.multiSelectBox = Child(i.transform, "Multi Box", false).AddComponent<LineRenderer>();
            });
        }

        protected void BuildGame()
        {
            BuildBoard();
            Manager = Make<LevelsManager>("Levels", m =>
            {
                Set(m, "levelData", Levels);
                Set(m, "puzzlePieceManager", PieceManager);
                Set(m, "puzzleController", Puzzle);
                Set(m, "levelControlledObject", new GameObject("Level Art"));
            });
            // One step runs the startup code of everything built so far, before any test input.
            StandIn.Step();
        }

        /// <summary>
        /// Passes when the two points are less than 1e-3 apart; the message shows both points.
        /// </summary>
        protected static void Near(Vector3 expected, Vector3 actual) => Xunit.Assert.True((expected - actual).magnitude < 1e-3f, $"{expected} != {actual}");

        protected Tan[] PlayPieces => Pieces.tans.Where(t => t.interactable).ToArray();

        /// <summary>
        /// Averages the piece's transformed vertices as Vector3 values, divides by its point count,
        /// and drops z in the Vector2 result.
        /// </summary>
        protected static Vector2 Centroid(Tan tan) => tan.GetTransformedPoints().Aggregate(Vector3.zero, (a, b) => a + b) / tan.Points.Length;

        /// <summary>Moves the mouse to a world point with the left button held or not, and steps a frame.</summary>
        protected void Mouse(Vector2 world, bool held, int frames = 1)
        {
            // Converts the world point through the tangram camera, so the helpers depend on Cam's
            // position and zoom.
            Input.mousePosition = Cam.WorldToScreenPoint(world);
            Input.SetKey(KeyCode.Mouse0, held);
            StandIn.Frames(frames);
        }

        protected static void Key(KeyCode key)
        {
            // The key is held for exactly one frame.
            Input.SetKey(key, true);
            StandIn.Step();
            Input.SetKey(key, false);
        }

        /// <summary>Presses on the piece, drags it so its position lands on the target, and releases.</summary>
        protected void Drag(Tan tan, Vector2 target)
        {
            Vector2 grab = Centroid(tan);
            // The offset is measured from the piece's position, not from the grab point, so it is
            // the piece's position that lands on the target. For example, position (2,0) and
            // target (0,0) move the mouse by (-2,0) in four quarter steps.
            Vector2 offset = target - (Vector2)tan.transform.position;
            // Holding for three frames before moving lets the press register as a grab.
            Mouse(grab, true, 3);
            for (int i = 1; i <= 4; i++) Mouse(grab + offset * i / 4f, true);
            Mouse(grab + offset, false);
        }

        /// <summary>Selects the piece, then turns it by the given degrees with its rotation handle.</summary>
        protected void Rotate(Tan tan, float degrees)
        {
            // Escape clears any earlier selection, and one click selects this piece so that its
            // rotation handle is live.
            Key(KeyCode.Escape);
            Mouse(Centroid(tan), true);
            Mouse(Centroid(tan), false);
            Vector2 pivot = tan.transform.position;
            Vector2 handle = (Vector2)tan.GetHandlePosition() - pivot;
            // Seven samples sweep the handle from 0 to the given angle about the pivot; 90 degrees
            // gives 15 degree steps. Release then happens at the final angle.
            for (int i = 0; i <= 6; i++) Mouse(pivot + (Vector2)(Quaternion.Euler(0, 0, degrees * i / 6f) * handle), true);
            Mouse(pivot + (Vector2)(Quaternion.Euler(0, 0, degrees) * handle), false);
        }

        // ------------------------------------------------------------ the physics engine's part

        void FeedContacts()
        {
            // Collects each enabled polygon, edge and inner collider together with the tan that
            // owns it.
            var colliders = Object.FindObjectsOfType<Tan>()
                .SelectMany(t => new Collider2D[] { t.polygon, t.edgeCollider, t.innerPolygon }.Where(c => c != null && c.enabled).Select(c => (tan: t, col: c)))
                .ToList();
            // Every ordered pair is tried, so a touching pair is reported twice, once to each tan.
            // Colliders of the same tan are never paired, and pairs set to ignore each other are
            // skipped.
            foreach (var a in colliders)
                foreach (var b in colliders)
                    if (a.tan != b.tan && !Physics2D.GetIgnoreCollision(a.col, b.col) && Touching(a.col, b.col, out var point))
                        Call(a.tan, "OnCollisionStay2D", new Collision2D(new ContactPoint2D(b.col, a.col, point)));
        }

        static Vector2[] WorldPoints(Collider2D c)
            => (c is PolygonCollider2D p ? p.points : ((EdgeCollider2D)c).points).Select(v => (Vector2)c.transform.TransformPoint(v)).ToArray();

        /// <summary>Shapes touch when a corner or the centre of one lies inside the other, or their outlines cross
        /// (an edge collider is an open chain: no segment from its last point back to the first).</summary>
        static bool Touching(Collider2D a, Collider2D b, out Vector2 point)
        {
            Vector2[] pa = WorldPoints(a), pb = WorldPoints(b);
            point = default;
            // A collider with no points, such as an empty hole, never touches anything.
            if (pa.Length == 0 || pb.Length == 0) return false;
            foreach (var (pts, other, closed) in new[] { (pa, b, a is PolygonCollider2D), (pb, a, b is PolygonCollider2D) })
                foreach (var p in closed ? pts.Append(pts.Aggregate((x, y) => x + y) / pts.Length) : pts)
                    if (other.OverlapPoint(p)) { point = p; return true; }
            // A chain of n points has n-1 segments, while a polygon also closes from its last
            // point back to its first.
            for (int i = 0; i < pa.Length - (a is EdgeCollider2D ? 1 : 0); i++)
                for (int j = 0; j < pb.Length - (b is EdgeCollider2D ? 1 : 0); j++)
                {
                    Vector2 p = pa[i], r = pa[(i + 1) % pa.Length] - p, q = pb[j], s = pb[(j + 1) % pb.Length] - q;
                    // Solves p + t r = q + u s with cross products, where den is r cross s. For
                    // p=(0,0), r=(2,0), q=(1,-1), s=(0,2): den=4, t=0.5, u=0.5, and the point is
                    // (1,0).
                    float den = r.x * s.y - r.y * s.x, t = ((q.x - p.x) * s.y - (q.y - p.y) * s.x) / den, u = ((q.x - p.x) * r.y - (q.y - p.y) * r.x) / den;
                    point = p + r * t;
                    // Parallel segments (den of 0) are rejected. The strict bounds exclude
                    // meetings at an endpoint, and the point checks above cover those.
                    if (den != 0 && t > 0 && t < 1 && u > 0 && u < 1) return true;
                }
            return false;
        }
    }
}
