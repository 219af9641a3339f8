/*
 * Plays tangram levels end to end on the scene that TangramTest builds. Pieces are moved with
 * simulated mouse and key input, and the StandIn loop is stepped frame by frame so the fed
 * collision contacts and the puzzle's solve check can run. Results are read off the puzzle
 * controller, the LevelsManager, the progress key in PlayerPrefs, the UI panels and the thumbnail
 * files. Every test calls BuildGame before it touches Manager, Puzzle or PlayPieces, because those
 * fields are only set there. The tests rely on the level asset holding four levels in a fixed
 * order, with Diamond at index 0 and Square at index 1.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Advent.Core;
using Advent.Tangrams;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Advent.Tests.Tangrams
{
    public class PlayTests : TangramTest
    {
        /// <summary>
        /// PlayerPrefs key under which level progress is kept; the tests seed it and read it back
        /// directly, without going through the manager.
        /// </summary>
        const string ProgressKey = "Tangrams.LevelProgressIndex";

        /// <summary>
        /// Gives the same colour at both ends, so evaluating it at any time returns c; the pulse
        /// check then compares colour channels without depending on the time.
        /// </summary>
        static Gradient Plain(Color c) => new Gradient { colorKeys = new[] { new GradientColorKey(c, 0), new GradientColorKey(c, 1) } };

        [Fact]
        public void DiamondIsDraggedRotatedAndSnappedIntoPlaceThenCompleted()
        {
            // The thumbnail capture, completion panel and colour pulse are created after BuildGame
            // but before the level loads, so solving the level reaches all of them.
            BuildGame();
            var thumbCam = new GameObject("Thumbnail Camera").AddComponent<Camera>();
            // The thumbnail camera and layer are written by field name; solving level 0 must then
            // leave a file at GetThumbnailPath(0), which is checked below.
            Make<TangramThumbnailCapture>("Thumbnails", t => { Set(t, "thumbnailCamera", thumbCam); Set(t, "tangramLayerName", "Default"); });
            var panel = Make<Panel_LevelCompleted>("Completed", p =>
            {
                Set(p, "labelCompletePhrase", Child(p.transform, "Phrase").AddComponent<TextMeshProUGUI>());
                Set(p, "labelCompeltedPuzzle", Child(p.transform, "Title").AddComponent<TextMeshProUGUI>());
            });
            var art = new GameObject("Art").AddComponent<SpriteRenderer>();
            Make<ColorPulse>("Pulse", c => { c.tangramGame = Puzzle; c.spriteRenderers = new[] { art }; c.colors = Plain(Color.blue); c.victoryColors = Plain(Color.yellow); });
            object victory = null;
            // Stores the event payload so its type can be asserted once the puzzle is solved.
            EventManager.instance.AddEventListener("VictoryAnimationTriggered", d => victory = d);

            Manager.LoadLevel(0);
            // One step lets the loaded pieces take their start poses; the second piece begins at
            // (1.5, -3.5) turned 90 degrees.
            StandIn.Step();
            var (a, b) = (PlayPieces[0], PlayPieces[1]);
            Assert.Equal(new Vector3(1.5f, -3.5f, 0), b.transform.position);
            Assert.Equal(90f, b.transform.eulerAngles.z, 3);

            // The target (0.1, 0.12) is deliberately off the origin; the piece ending within 1e-3
            // of zero shows that snapping pulled it in. The puzzle stays unsolved because the
            // second piece has not moved yet.
            Drag(a, new Vector2(0.1f, 0.12f));
            StandIn.Frames(3);
            Near(Vector3.zero, a.transform.position);
            Assert.False(Puzzle.IsPuzzleSolved());

            // The handle turns 90 degrees from the start pose of 90, so the expected angle is 180.
            Rotate(b, 90);
            Assert.Equal(180f, b.transform.eulerAngles.z, 3);
            Drag(b, new Vector2(-0.1f, 0.1f));
            // Three frames give FeedContacts and the solve check time to run after the release.
            StandIn.Frames(3);

            Near(Vector3.zero, b.transform.position);
            Assert.True(Puzzle.IsPuzzleSolved());
            Assert.True(Manager.IsCurrentLevelCompleted);
            // Completing level 0 raises the stored progress to 1, one past the finished level.
            Assert.Equal(1, PlayerPrefs.GetInt(ProgressKey));
            Assert.IsType<VictoryAnimationTriggeredEventData>(victory);
            Assert.True(File.Exists(TangramThumbnailCapture.GetThumbnailPath(0)));
            // Two simulated seconds let the completion panel fade in until its CanvasGroup alpha
            // reaches 1.
            StandIn.Seconds(2f);
            Assert.True(panel.gameObject.activeSelf);
            Assert.Equal(1f, panel.GetComponent<CanvasGroup>().alpha);
            Assert.Equal("You completed the Diamond puzzle!", Get<TextMeshProUGUI>(panel, "labelCompeltedPuzzle").text);
            Assert.Equal("Two small triangles make a diamond.", Get<TextMeshProUGUI>(panel, "labelCompletePhrase").text);
            // The art starts on Plain(blue), which is (0,0,1), and the victory gradient is yellow,
            // which is about (1,0.92,0.016), so red overtaking blue shows the pulse has moved
            // toward the victory colours.
            Assert.True(art.color.r > art.color.b, "the art pulses toward the victory colours");
        }

        /// <summary>
        /// Row prefab that Panel_LevelLoader fills once per level. It has a load button, a name
        /// label, three state children that are toggled one at a time, and a completion icon.
        /// </summary>
        static Ui_TangramLevel RowPrefab() => StandIn.Prefab("Row", go =>
        {
            var row = go.AddComponent<Ui_TangramLevel>();
            Set(row, "loadLevelButton", go.AddComponent<Button>());
            Set(row, "labelTangramName", Child(go.transform, "Name").AddComponent<TextMeshProUGUI>());
            foreach (var state in new[] { "lockedState", "completedState", "unlockedState" }) Set(row, state, Child(go.transform, state));
            Set(row, "tangramCompleteIcon", Child(go.transform, "Icon").AddComponent<Image>());
        }).GetComponent<Ui_TangramLevel>();

        /// <summary>
        /// Single throws unless exactly one of the three state objects is active, so every call
        /// also checks that the states exclude each other.
        /// </summary>
        static string State(Ui_TangramLevel row)
            => new[] { "lockedState", "completedState", "unlockedState" }.Single(s => Get<GameObject>(row, s).activeSelf);

        [Fact]
        public void LevelListShowsProgressOpensALevelZoomsAndBackAsksFirstInsideAPuzzle()
        {
            // Progress 1 means level 0 is completed and level 1 is unlocked, which gives the row
            // states expected below: completed, unlocked, locked, locked.
            PlayerPrefs.SetInt(ProgressKey, 1);
            Directory.CreateDirectory(Path.GetDirectoryName(TangramThumbnailCapture.GetThumbnailPath(0)));
            // An empty file is written at level 0's thumbnail path before the list is built; row
            // 0's completion icon is then expected to have a sprite.
            File.WriteAllBytes(TangramThumbnailCapture.GetThumbnailPath(0), new byte[0]);
            BuildGame();
            var hud = new GameObject("HUD");
            var list = Make<Panel_LevelLoader>("Level List", p =>
            {
                Set(p, "ui_TangramLevel", RowPrefab());
                Set(p, "contentTransform", p.transform);
                // The HUD is listed to be hidden with the level list. It is inactive while the
                // list shows and active again once a level opens.
                Set(p, "goToDisableWith", new List<GameObject> { hud });
            });
            // The confirmation panel starts inactive, so it becoming active is what shows that
            // Back asked first.
            var confirm = Child(null, "Confirm", false);
            var back = Make<Button_Back>("Back", b =>
            {
                Set(b, "panelLevelLoader", list.gameObject);
                Set(b, "panelConfirmation", confirm);
                Set(b, "sceneNavigationComponent", b.gameObject.AddComponent<SceneNavigationComponent>());
            });
            StandIn.Step();

            var rows = list.GetComponentsInChildren<Ui_TangramLevel>();
            Assert.Equal(new[] { "completedState", "unlockedState", "lockedState", "lockedState" }, rows.Select(State));
            Assert.Equal("Diamond", Get<TextMeshProUGUI>(rows[0], "labelTangramName").text);
            Assert.NotNull(Get<Image>(rows[0], "tangramCompleteIcon").sprite);
            // A locked row's load button is disabled rather than hidden.
            Assert.False(Get<Button>(rows[2], "loadLevelButton").enabled);
            Assert.False(hud.activeSelf);

            rows[1].OnLoadLevelButtonPress();
            Assert.Equal("Square", Manager.CurrentLevel.name);
            // Opening row 1 loads Square with its seven interactable pieces and sets the camera's
            // orthographic size to 6.
            Assert.Equal(7, PlayPieces.Length);
            Assert.Equal(6f, Cam.orthographicSize);
            Assert.False(list.gameObject.activeSelf);
            Assert.True(hud.activeSelf);
            // Each run of six zoom calls ends at a bound: zooming out from 6 stops at 10, and
            // zooming in from 10 stops at 5.
            for (int i = 0; i < 6; i++) InputCtl.ZoomOut();
            Assert.Equal(10f, Cam.orthographicSize);
            for (int i = 0; i < 6; i++) InputCtl.ZoomIn();
            Assert.Equal(5f, Cam.orthographicSize);

            // While a level is loaded, Back shows the confirmation and the scene stays as it is.
            back.OnBackButtonPress();
            StandIn.Step();
            Assert.True(confirm.activeSelf);
            Assert.NotEqual("MainScene", SceneManager.GetActiveScene().name);

            Manager.UnlockAllLevels();
            // The rows already built refresh to completed without the list being rebuilt.
            Assert.All(rows, r => Assert.Equal("completedState", State(r)));
            // Once the level is unloaded and the list is showing, Back leaves for MainScene
            // without asking.
            Manager.UnloadLevel();
            list.gameObject.SetActive(true);
            back.OnBackButtonPress();
            StandIn.Step();
            Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ProgressIsClampedToTheLevelsAndReplayingNeverLowersIt()
        {
            // The stored 9 is past the four levels; the manager reports ProgressIndex as 4, but
            // the stored value is left untouched.
            PlayerPrefs.SetInt(ProgressKey, 9);
            BuildGame();
            Assert.Equal(4, Manager.ProgressIndex);

            Manager.LoadLevel(0);
            // Replaying level 0 would set progress to 1, which is lower than the stored 9, so the
            // stored value stays 9.
            Manager.CompleteCurrentLevel();
            Assert.True(Manager.IsCurrentLevelCompleted);
            Assert.Equal(9, PlayerPrefs.GetInt(ProgressKey));
        }

        [Fact]
        public void SolveNeedsEveryPieceInsideTheOutlineApartAndOutOfTheHole()
        {
            BuildGame();
            Manager.LoadLevel(2);
            // Placing every piece at its solution solves level 2 and raises progress from 2 to 3.
            Manager.MoveCurrentLevelPiecesToSolution();
            StandIn.Frames(3);
            Assert.True(Puzzle.IsPuzzleSolved());
            Assert.Equal(3, Manager.ProgressIndex);

            Tan Piece(string name) => PlayPieces.First(t => t.name == name);
            // Moves one piece, requests a fresh solve check and expects the puzzle to be unsolved,
            // then restores the piece and expects it to be solved again. This shows the result
            // comes from the current positions and is not latched once reached.
            void Breaks(Tan tan, Vector3 moved)
            {
                var at = tan.transform.position;
                tan.transform.position = moved;
                Puzzle.RequestPuzzleSolveCheck();
                StandIn.Frames(3);
                Assert.False(Puzzle.IsPuzzleSolved());
                tan.transform.position = at;
                Puzzle.RequestPuzzleSolveCheck();
                StandIn.Frames(3);
                Assert.True(Puzzle.IsPuzzleSolved());
            }
            // These three moves break the puzzle in the three ways the test name lists.
            Breaks(Piece("PARA"), new Vector3(-1.5f, -2, 0));
            Breaks(Piece("TRI_M"), new Vector3(2.3f, -2.3f, 0));
            // Searches all tans rather than PlayPieces and takes the last small triangle.
            Breaks(Pieces.tans.Last(t => t.name == "TRI_S"), new Vector3(1, 0, 0));
        }

        [Fact]
        public void DoubleClickFlipsAPieceAndEscapePutsADraggedPieceBack()
        {
            BuildGame();
            Manager.LoadLevel(1);
            Manager.MoveCurrentLevelPiecesToSolution();
            StandIn.Frames(3);
            Assert.True(Puzzle.IsPuzzleSolved());
            var para = PlayPieces.First(t => t.name == "PARA");

            // A press held for two frames, a release, then a second press and release form a
            // double click on the parallelogram, which flips it.
            Mouse(Centroid(para), true, 2);
            Mouse(Centroid(para), false);
            Mouse(Centroid(para), true);
            Mouse(Centroid(para), false, 3);
            Assert.True(para.Flipped);
            // Flipping negates x and reverses the order, which keeps the winding:
            // (0,0),(2,0),(3,1),(1,1) becomes (-1,1),(-3,1),(-2,0),(0,0).
            Assert.Equal(new[] { new Vector2(-1, 1), new Vector2(-3, 1), new Vector2(-2, 0), new Vector2(0, 0) }, para.Points);
            Assert.False(Puzzle.IsPuzzleSolved());

            var square = PlayPieces.First(t => t.name == "SQUARE");
            // Escape first clears the selection left by the flip clicks.
            Key(KeyCode.Escape);
            Mouse(Centroid(square), true, 3);
            Mouse(Centroid(square) + new Vector2(0.5f, 2), true);
            Assert.NotEqual(new Vector3(1, 0, 0), square.transform.position);
            // Pressing Escape while the piece is still held, and then releasing, returns the
            // square to (1,0,0), the position it had at the solution.
            Key(KeyCode.Escape);
            Mouse(Centroid(square), false);
            Assert.Equal(new Vector3(1, 0, 0), square.transform.position);
        }

        [Fact]
        public void BoxSelectingTwoPiecesMovesThemTogether()
        {
            BuildGame();
            Manager.LoadLevel(0);
            StandIn.Step();
            var (a, b) = (PlayPieces[0], PlayPieces[1]);
            var (fromA, fromB) = (a.transform.position, b.transform.position);
            // Five zoom-outs widen the view so that both pieces and the selection box lie on
            // screen.
            for (int i = 0; i < 5; i++) InputCtl.ZoomOut();

            // Pressing on empty space and dragging to the opposite corner draws a selection box;
            // on release the input state machine enters MultiPieceMode.
            Mouse(new Vector2(-2.7f, -4.8f), true);
            Mouse(new Vector2(2.7f, -2.2f), true);
            Mouse(new Vector2(2.7f, -2.2f), false);
            Assert.Equal("MultiPieceMode", InputCtl.stateMachine.CurrentState.GetID);

            // Dragging one selected piece up by 2 moves the other by the same offset.
            Drag(a, (Vector2)fromA + new Vector2(0, 2));
            Near(fromA + new Vector3(0, 2), a.transform.position);
            Near(fromB + new Vector3(0, 2), b.transform.position);
        }

        [Fact]
        public void AReusedHoleTakesTheEdgesOfTheNewLevelsHole()
        {
            BuildGame();
            var turned = new TangramLevel("Peephole turned");
            turned.DuplicateFrom(Levels.levels[3]);
            // The copy's second polygon has every vertex negated, which turns it 180 degrees; the
            // copy is appended as level index 4.
            turned.polys[1].vertices = Levels.levels[3].polys[1].vertices.Select(v => -v).ToList();
            Levels.levels.Add(turned);

            Manager.LoadLevel(3);
            StandIn.Step();
            var hole = Pieces.tans.Single(t => t.name == "HOLE");
            Manager.LoadLevel(4);
            StandIn.Step();

            // Loading level 4 reuses the same hole tan object from level 3 instead of creating a
            // new one.
            Assert.Same(hole, Pieces.tans.Single(t => t.name == "HOLE"));
            var v = turned.polys[1].vertices;
            for (int i = 0; i < v.Count; i++)
                Near(Quaternion.Euler(0, 0, 90) * (v[i] - v[(i + 1) % v.Count]).normalized, hole.normals[i]);
        }
    }
}
