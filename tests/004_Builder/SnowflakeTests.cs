/*
 * Drives the snowflake maker with simulated mouse strokes. It checks that each stroke appears
 * rotated in all six wedges, saves to a JSON and a PNG file under the persistent data path, and
 * can be undone, redone and cleared. It then checks that the gallery, the hub and the particle set
 * read those saved files. Maker builds a fresh drawer and fills the wedges field, which Points and
 * the assertions read, so Maker must run before Points. Designs outlive StandIn.Reset through
 * files and PlayerPrefs, and both tests rely on that to reopen what they saved.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Advent.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Advent.Tests.Builder.BuilderTests;

namespace Advent.Tests.Builder
{
    /// <summary>The snowflake maker (six mirrored wedges), its gallery and the hub snowflake.</summary>
    public class SnowflakeTests : EngineTest
    {
        /// <summary>
        /// Builds an SFXPlayer with its own AudioSource, an interruptable source prefab and a pool
        /// size of one; ToyTests calls this too, so a change here also affects the kaleidoscope
        /// test.
        /// </summary>
        internal static void Sfx() => Make<SFXPlayer>(setup: s =>
        {
            Set(s, "sfxSource", s.gameObject.AddComponent<AudioSource>());
            Set(s, "interruptableSFXPrefab", StandIn.Prefab("Interruptable", go => go.AddComponent<AudioSource>()));
            Set(s, "interruptableSFXPoolSize", 1);
        });

        /// <summary>
        /// Filled by Maker with the six wedge parents in rotation order, so index k is the wedge
        /// turned by 60·k degrees.
        /// </summary>
        List<GameObject> wedges;
        ConfirmModal modal;

        /// <summary>
        /// The flake name is stored as SnowflakeToEdit before the drawer is made, and the reopen
        /// check shows a design saved under that name is loaded by the time Maker returns.
        /// </summary>
        SnowflakeLineDrawer Maker(string flake = "Snowflake1")
        {
            MainCamera();
            Sfx();
            PlayerPrefs.SetString("SnowflakeToEdit", flake);
            var linePrefab = StandIn.Prefab("SnowflakeLine", g =>
            {
                var proxy = new GameObject("Proxy");
                proxy.transform.SetParent(g.transform, false);
                g.AddComponent<SnowflakeLine>().mouseLocationProxy = proxy;
            });
            var root = new GameObject("Snowflake");
            wedges = new List<GameObject>();
            var canvasWedges = new List<GameObject>();
            // Wedge i is turned 60·i degrees about z, so wedge 2 sits at 120°, the same turn the
            // mirrored-point checks apply.
            for (int i = 0; i < 6; i++)
            {
                var wedge = Child(root.transform, "Wedge" + i);
                wedge.transform.localRotation = Quaternion.Euler(0, 0, 60 * i);
                wedges.Add(wedge);
                canvasWedges.Add(new GameObject("CanvasWedge" + i, typeof(RectTransform)));
            }
            // A 4×4 box offset up by 2 spans x from -2 to 2 and y from 0 to 4, and every stroke
            // point used here, up to y 3.5, lies inside it.
            var area = new GameObject("WedgeArea").AddComponent<BoxCollider2D>();
            area.size = new Vector2(4, 4);
            area.offset = new Vector2(0, 2);
            area.tag = "SnowflakeWedge";
            modal = Make<ConfirmModal>("ConfirmModal");
            var drawer = Make<SnowflakeLineDrawer>(setup: d =>
            {
                d.canvas = new GameObject("Canvas").AddComponent<Canvas>();
                d.snowflakeCanvas = new GameObject("SnowflakeCanvas").AddComponent<Canvas>();
                d.snowflakeLinePrefab = linePrefab;
                d.wedgeParents = wedges;
                d.canvasWedgeParents = canvasWedges;
                d.mainMouseProxy = new GameObject("MainProxy");
                d.confirmModal = modal;
                // Both clips are 4410 samples at 44100 Hz, a tenth of a second; the clip names are
                // what the PlayedAudio checks look for.
                d.undoRedoSfx = AudioClip.Create("pen", 4410, 1, 44100, false);
                d.resetSfx = AudioClip.Create("reset", 4410, 1, 44100, false);
                d.snowflakeRenderTextureCamera = new GameObject("RenderCam").AddComponent<Camera>();
            });
            // Stepping once before returning lets the drawer start up with every field already
            // set.
            StandIn.Step();
            return drawer;
        }

        /// <summary>
        /// Presses the left button at the first point for one step, moves through the rest with two
        /// frames each, then releases for one step. The path needs at least one point because
        /// path[0] is read. Points are world positions converted through Camera.main, so the stroke
        /// coordinates can be compared directly with the wedge line points.
        /// </summary>
        static void Stroke(params Vector2[] path)
        {
            Input.mousePosition = (Vector2)Camera.main.WorldToScreenPoint(path[0]);
            Input.SetKey(KeyCode.Mouse0, true);
            StandIn.Step();
            foreach (var p in path.Skip(1))
            {
                Input.mousePosition = (Vector2)Camera.main.WorldToScreenPoint(p);
                StandIn.Frames(2);
            }
            Input.SetKey(KeyCode.Mouse0, false);
            StandIn.Step();
        }

        /// <summary>
        /// Takes the last child of a wedge as its newest line, so after two strokes it returns the
        /// second stroke's points.
        /// </summary>
        List<Vector3> Points(int wedge) => wedges[wedge].transform.GetChild(wedges[wedge].transform.childCount - 1).GetComponent<SnowflakeLine>().line.points3;

        [Fact]
        public void AStrokeIsMirroredInEveryWedgeAndSavesUndoesRedoesAndClears()
        {
            var drawer = Maker();
            // Thick width is the 42 that every saved line must carry below.
            drawer.SetLineWidthThick();
            Stroke(new Vector2(0, 1), new Vector2(1, 3));
            // For k = 1 the start (0,1) turned 60° lands near (-0.866, 0.5); each wedge must hold
            // just the two stroke endpoints.
            for (int k = 0; k < 6; k++)
            {
                var turn = Quaternion.Euler(0, 0, 60 * k);
                Assert.Equal(2, Points(k).Count);
                Near(turn * new Vector3(0, 1), Points(k)[0]);
                Near(turn * new Vector3(1, 3), Points(k)[1]);
            }

            drawer.SaveSnowflake();
            var saved = JsonUtility.FromJson<SnowflakeDataObject>(File.ReadAllText(Path.Combine(Application.persistentDataPath, "Snowflake1.json")));
            // One saved line per wedge, in wedge order 0 to 5, so a single stroke stores six
            // lines.
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, saved.lines.Select(l => l.wedgeId));
            Assert.All(saved.lines, l => Assert.Equal(42f, l.lineWidth));
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Snowflake1.png")));
            // grabTexture is static and is 512 pixels wide after a save.
            Assert.Equal(512, SnowflakeLineDrawer.grabTexture.width);

            drawer.SetLineFreehandWidthMedium(); // freehand adds a point each time the pointer moves far enough
            Stroke(new Vector2(0, 0.5f), new Vector2(1.5f, 1), new Vector2(1.5f, 2.5f), new Vector2(0, 3.5f));
            Assert.True(Points(0).Count > 3);
            // Undo removes only the second stroke, leaving one child per wedge, and Redo brings it
            // back to two.
            drawer.Undo();
            StandIn.Step();
            Assert.All(wedges, w => Assert.Equal(1, w.transform.childCount));
            drawer.Redo();
            StandIn.Step();
            Assert.All(wedges, w => Assert.Equal(2, w.transform.childCount));

            modal.OnConfirmButtonClicked(); // the clear button's modal was set up to clear
            StandIn.Step();
            Assert.All(wedges, w => Assert.Equal(0, w.transform.childCount));
            // Clearing plays the clip named reset that Maker assigned.
            Assert.Contains("reset", StandIn.PlayedAudio);

            StandIn.Reset(); // the maker opened again reads the saved design
            Maker();
            Assert.All(wedges, w => Assert.Equal(1, w.transform.childCount));
            // Wedge 2 of the reopened maker holds the saved stroke's end (1,3) turned by 120°.
            Near(Quaternion.Euler(0, 0, 120) * new Vector3(1, 3), Points(2)[1]);
            NoExceptions();
        }

        [Fact]
        public void GalleryPicksTheSnowflakeOnDisplayThatTheHubShowsAndOpensOneInTheMaker()
        {
            Device("Desktop");
            foreach (var flake in new[] { "Snowflake1", "Snowflake2" }) // saved in the maker, flake 2 last
            {
                var drawer = Maker(flake);
                Stroke(new Vector2(0, 1), new Vector2(1, 3));
                drawer.SaveSnowflake();
                StandIn.Reset();
            }
            // grabTexture was last written by flake 2's save, so holding on to it lets the hub
            // check prove that flake 2 was not the one picked.
            var second = SnowflakeLineDrawer.grabTexture;
            MainCamera();
            // The edit tile at (2,0) and the display tile at (-2,0) are clicked by position later.
            var edit = Tile("EditSnowflake1", new Vector2(2, 0));
            edit.AddComponent<GalleryEditObject>().objectToEdit = "Snowflake1";
            edit.AddComponent<SpriteRenderer>();
            edit.AddComponent<GalleryDisplaySnowflake>().snowflakeFilename = "Snowflake1";
            edit.SetActive(true);
            var boundary = Make<GalleryDrawingBoundary>(setup: b => b.filename = "Snowflake1");
            var display = Tile("DisplayButton1", new Vector2(-2, 0));
            var d = display.AddComponent<GalleryDisplayButtonBuilder>();
            Set(d, "OnDisplayButton", Child(display.transform, "On", false));
            Set(d, "DisplayButton", Child(display.transform, "Display"));
            Set(d, "filename", "Snowflake1");
            display.SetActive(true);
            var gallery = Make<GalleryManagerBuilder>(setup: g => Set(g, "DisplayButtons", new List<GameObject> { display }));
            int opened = 0;
            gallery.OnSnowflakeClicked.AddListener(() => opened++);
            StandIn.Step();
            // Snowflake1 exists on disk, and the drawing boundary for that filename is expected to
            // be hidden after one step.
            Assert.False(boundary.gameObject.activeSelf);
            // The edit tile's sprite must be built at 400 pixels per unit, so a 512-pixel-wide
            // image would span 1.28 units.
            Assert.Equal(400f, edit.GetComponent<SpriteRenderer>().sprite.pixelsPerUnit);
            // Clicking the display tile must record Snowflake1 as the flake on display and turn on
            // its On child.
            Click(new Vector2(-2, 0));
            Assert.Equal("Snowflake1", PlayerPrefs.GetString("SnowflakeOnDisplay"));
            Assert.True(display.transform.Find("On").gameObject.activeSelf);

            // A 500×100 default sprite that the hub must replace with the image of the flake on
            // display.
            var def = Sprite.Create(new Texture2D(500, 100), new Rect(0, 0, 500, 100), Vector2.zero);
            var hub = Make<SnowflakeHomebase>(setup: h =>
            {
                h.Snowflake = new GameObject("Flake");
                h.Snowflake.AddComponent<SpriteRenderer>();
                h.defaultSprite = def;
                h.SnowflakeFilename = "Snowflake1";
            });
            Assert.NotSame(def, hub.Snowflake.GetComponent<SpriteRenderer>().sprite);
            Assert.NotSame(second, hub.Snowflake.GetComponent<SpriteRenderer>().sprite.texture); // flake 1, on display
            // The particle set must use, by identity, the very texture the hub sprite shows as its
            // _MainTex.
            var particles = new GameObject("Particles").AddComponent<ParticleSystemRenderer>();
            Make<SnowflakeMakerParticleSet>(setup: p => p.myParticles = particles);
            Assert.Same(hub.Snowflake.GetComponent<SpriteRenderer>().sprite.texture, particles.material.GetTexture("_MainTex"));

            // Clicking the edit tile must fire OnSnowflakeClicked once, store Snowflake1 as the
            // flake to edit and make SnowflakeMaker the active scene.
            Click(new Vector2(2, 0));
            Assert.Equal(1, opened);
            Assert.Equal("Snowflake1", PlayerPrefs.GetString("SnowflakeToEdit"));
            Assert.Equal("SnowflakeMaker", SceneManager.GetActiveScene().name);
        }
    }
}
