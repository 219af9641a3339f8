/*
 * Runs the tangram level editor on the board from the base test: creating, drawing, saving,
 * duplicating and deleting levels. BuildEditor wires the piece manager, polygon drawer, draw and
 * piece panels and the top bar to each other and to the shared Levels and Pieces. It keeps the top
 * bar inactive until everything is set, then steps a frame so the editor loads the first level.
 * Tests call TopPanel methods directly and read the level counter, the name field, the tan count
 * and the Levels list. Drawing works by turning off InputCtl's state machine, enabling the drawer
 * and clicking points.
 */
using System.Linq;
using Advent.Tangrams;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Advent.Tests.Tangrams
{
    /// <summary>The level editor scene: the board plus the top bar, piece, draw and polygon panels.</summary>
    public class EditorTests : TangramTest
    {
        TopPanel Top;
        TangramEditorPieceManager EditPieces;
        TangramEditorPolygonDrawer Drawer;
        DrawPanel Draw;
        TMP_Text TanCount;

        /// <summary>
        /// Adds a component of any type T on a new child with the given name under parent, and
        /// returns it; it is used for images, buttons and input fields as well as text.
        /// </summary>
        static T Text<T>(Transform parent, string name) where T : Component => Child(parent, name).AddComponent<T>();

        /// <summary>
        /// Builds a PolygonPanel with its title, description, selection image and delete button. It
        /// is used both for the puzzle panel and as the hole-panel prefab template.
        /// </summary>
        static PolygonPanel Panel(GameObject go)
        {
            var panel = go.AddComponent<PolygonPanel>();
            panel.title = Text<TextMeshProUGUI>(go.transform, "Title");
            panel.description = Text<TextMeshProUGUI>(go.transform, "Description");
            panel.selectedIndicator = Text<Image>(go.transform, "Selected");
            panel.deleteButton = Text<Button>(go.transform, "Delete");
            return panel;
        }

        void BuildEditor()
        {
            BuildBoard();
            EditPieces = Make<TangramEditorPieceManager>("Editor Pieces", m =>
            {
                m.pieceController = Pieces;
                // Group entries come from the solution of the second level in the loaded asset.
                // Each z rotation, in degrees, becomes a quaternion through Euler.
                m.tangramGroupEntries = Resources.Load<TangramLevels>("Tangrams/TangramLevels").levels[1].solution.Select(t => new TangramEditorPieceManager.TangramGroupKey
                { key = t.name, position = t.position, rotation = Quaternion.Euler(0, 0, t.rotation) }).ToArray();
            });
            Drawer = Make<TangramEditorPolygonDrawer>("Drawer", d => d.pieceController = Pieces);
            Draw = Make<DrawPanel>("Draw Panel", p =>
            {
                p.polygonDrawer = Drawer;
                p.puzzlePanel = Panel(Child(p.transform, "Puzzle Panel"));
                p.holePanelParent = Child(p.transform, "Holes").transform;
                // Hole panels come from a pool seeded with one instance of a prefab built by
                // Panel.
                p.holePanelPool = new ObjectPool { template = StandIn.Prefab("Hole Panel", go => Panel(go)), startingAmount = 1 };
            });
            Make<PiecePanel>("Piece Panel", p => { p.editorPieceManager = EditPieces; p.pieceController = Pieces; p.tanCountText = TanCount = Text<TextMeshProUGUI>(p.transform, "Count"); });
            // The bar starts inactive so that every reference below is in place before its
            // components start; activating it at the end lets them start together.
            var bar = Child(null, "Top Panel", false);
            var data = bar.AddComponent<TangramEditorDataManager>();
            Top = bar.AddComponent<TopPanel>();
            (data.tangramLevels, data.pieceController, data.editorPieceManager, data.polyDrawer, data.topPanel) = (Levels, Pieces, EditPieces, Drawer, Top);
            (Top.editorDataManager, Top.editorPieceManager, Top.editorPolygonDrawer) = (data, EditPieces, Drawer);
            Top.levelCount = Text<TextMeshProUGUI>(bar.transform, "Count");
            Top.inputField = Text<TMP_InputField>(bar.transform, "Name");
            // The button fields are public and set by name through reflection. Each gets a Button
            // on a child named after the field.
            foreach (var f in new[] { "newLevelButton", "saveLevelButton", "duplicateButton", "recenterLevelButton", "clearLevelButton", "deleteLevelButton" })
                typeof(TopPanel).GetField(f).SetValue(Top, Text<Button>(bar.transform, f));
            bar.SetActive(true);
            StandIn.Step();
        }

        /// <summary>Clicks near a point with the drawing tool (the piece controls are off while drawing).</summary>
        void Click(Vector2 world)
        {
            // Presses a little off the point and releases on it; the test below expects each drawn
            // vertex to lie near the release point.
            Mouse(world + new Vector2(0.1f, -0.08f), true);
            Mouse(world, false);
        }

        [Fact]
        public void DesignerCreatesDrawsSavesDuplicatesAndDeletesALevel()
        {
            BuildEditor();
            // The editor opens on the first of four levels, Diamond, which shows two tans.
            Assert.Equal("1/4", Top.levelCount.text);
            Assert.Equal("Diamond", Top.inputField.text);
            Assert.Equal("Tans: 2", TanCount.text);

            // The new level is appended as the fifth and opens empty; AddTangram then places seven
            // tans.
            Top.CreateNewLevel();
            Assert.Equal("5/5", Top.levelCount.text);
            Assert.Empty(Pieces.tans);
            EditPieces.AddTangram();
            Assert.Equal("Tans: 7", TanCount.text);
            // Hovering at (0, -0.7) and holding the right mouse button for one frame removes the
            // tan at (0, -1), which leaves six.
            Mouse(new Vector2(0, -0.7f), false);
            Input.SetKey(KeyCode.Mouse1, true);
            StandIn.Step();
            Input.SetKey(KeyCode.Mouse1, false);
            Assert.Equal("Tans: 6", TanCount.text);
            Assert.DoesNotContain(Pieces.tans, t => t.transform.position == new Vector3(0, -1, 0));

            InputCtl.StateMachineEnabled = false;
            Drawer.DrawingEnabled = true;
            var corners = new[] { new Vector2(-2, -2), new Vector2(2, -2), new Vector2(2, 2), new Vector2(-2, 2) };
            foreach (var c in corners) Click(c);
            // The click at (0, 3.5), away from the square, adds no vertex, so the square keeps
            // four vertices.
            Click(new Vector2(0, 3.5f));
            // AddHole starts a second polygon; its three clicks make the triangle listed as Hole
            // 1.
            Draw.AddHole();
            var hole = new[] { new Vector2(0, 0), new Vector2(-1, -1), new Vector2(1, -1) };
            foreach (var c in hole) Click(c);
            Assert.Equal(new[] { 4, 3 }, Drawer.polygons.Select(p => p.vertices.Count));
            // The vertices of both polygons are flattened in order and paired with the clicked
            // points, so the order of the clicks matters.
            foreach (var (drawn, clicked) in Drawer.polygons.SelectMany(p => p.vertices).Zip(corners.Concat(hole))) Near(clicked, drawn);
            Assert.Equal("Hole 1", Draw.holePanelParent.GetComponentInChildren<PolygonPanel>().title.text);

            Top.inputField.text = "Peephole 2";
            Top.SaveLevel();
            // The save goes to index 4, the level created above. Its solution has the same tan
            // names as level 3's, and the asset is recorded as edited in play mode.
            var saved = Levels.levels[4];
            Assert.Equal("Peephole 2", saved.name);
            Assert.Equal(2, saved.polys.Count);
            Assert.Equal(Levels.levels[3].solution.Select(t => t.name).OrderBy(n => n), saved.solution.Select(t => t.name).OrderBy(n => n));
            Assert.Contains(Levels, TangramLevels.LevelsEditedInPlayMode);

            // Duplicate appends a copy of six tans named with "(Copy)". DeleteLevel removes it,
            // and PrevLevel from the fifth level shows the fourth, Peephole, with its two
            // polygons.
            Top.Duplicate();
            Assert.Equal("6/6", Top.levelCount.text);
            Assert.Equal("Peephole 2(Copy)", Levels.levels[5].name);
            Assert.Equal(6, Levels.levels[5].solution.Count);
            Top.DeleteLevel();
            Assert.Equal("5/5", Top.levelCount.text);
            Top.PrevLevel();
            Assert.Equal("Peephole", Top.inputField.text);
            Assert.Equal(2, Drawer.polygons.Count);
        }

        [Fact]
        public void ASecondDuplicateOfALevelOpensAndSavesItsOwnCopy()
        {
            BuildEditor();
            Top.Duplicate();
            Top.NextLevel();                        // round to the first level again
            // The second copy of Diamond lands at index 5. Saving it under a new name leaves the
            // first copy at index 4 unchanged.
            Top.Duplicate();
            Assert.Equal("6/6", Top.levelCount.text);

            Top.inputField.text = "Diamond 3";
            Top.SaveLevel();
            Assert.Equal(new[] { "Diamond(Copy)", "Diamond 3" }, Levels.levels.Skip(4).Select(l => l.name));
        }

        [Fact]
        public void DeletingTheOnlyLevelLeavesAnEmptyEditorReadyForANewOne()
        {
            // Removes indices 1 to 3, which leaves only the first level.
            Levels.levels.RemoveRange(1, 3);
            BuildEditor();

            // Deleting the last level empties the list, shows the no-levels text and disables
            // Delete. A new level then counts as 1/1 and enables Save.
            Top.DeleteLevel();
            Assert.Empty(Levels.levels);
            Assert.Equal("[No levels available]", Top.levelCount.text);
            Assert.False(Top.deleteLevelButton.interactable);

            Top.CreateNewLevel();
            Assert.Equal("1/1", Top.levelCount.text);
            Assert.True(Top.saveLevelButton.interactable);
        }
    }
}
