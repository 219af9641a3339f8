/*
 * Plays the tile slider scene through simulated mouse taps. Build wires a camera, the board
 * Controller, PuzzleSolver, UIScript and a reset ConfirmModal, then steps frames until
 * Controller.canMoveCounter is zero, which every helper here uses as the sign that tiles have
 * stopped moving. Tap turns a cell into its solved world position with Home and projects that
 * through the camera to the mouse position. Solution runs a breadth-first search over copies of
 * the board array to get the taps that solve it. The tests read the controller's private board and
 * tile list through Get, and read its static row count and move counter directly.
 */
using System.Collections.Generic;
using System.Linq;
using Advent.Core;
using Advent.Games.TileSlider;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Advent.Tests.Games
{
    /// <summary>The Tile Slider scene (camera, board driver, solver, options and win screen); tiles tapped through the mouse.</summary>
    public class TileSliderTests : GamesTest
    {
        Camera Cam;
        Controller Board;
        PuzzleSolver Solver;
        UIScript UI;
        ConfirmModal ResetModal;
        /// <summary>
        /// Gets one entry per VictoryAnimationTriggered event, so the tests can check for exactly
        /// one win or none.
        /// </summary>
        readonly List<string> victories = new List<string>();

        void Build(int maxCycles = 20000, int shuffle = 1)
        {
            EventManager.instance.AddEventListener("VictoryAnimationTriggered", e => victories.Add("won"));
            Cam = Make<Camera>("Main Camera", c => { c.tag = "MainCamera"; c.transform.position = new Vector3(0, 0, -10); });
            var tile = StandIn.Prefab("Tile", g => { g.AddComponent<SpriteRenderer>(); g.AddComponent<Tile>(); });
            // shuffleMovesPerCell defaults to 1 here; the auto-solve test raises it to 20 so the
            // solver has real work to do.
            Board = Make<Controller>("Board", c => { Set(c, "tilePrefab", tile.GetComponent<Tile>()); Set(c, "shuffleMovesPerCell", shuffle); });
            // maxCycles reaches the solver unchanged; the give-up test passes 0 so the loop cap is
            // hit at once.
            Solver = Make<PuzzleSolver>(setup: s => { s.gameController = Board; s.maxCycles = maxCycles; });
            ResetModal = Make<ConfirmModal>("ResetModal");
            UI = Make<UIScript>(setup: u =>
            {
                u.gameController = Board;
                u.timerText = Text("Timer");
                u.moveCount = Text("Moves");
                u.boardSizeArray = new[] { 3, 4, 5 };
                u.sizeToggles = new[] { 0, 1, 2 }.Select(i => UIObject("Size" + i, null, typeof(Toggle)).GetComponent<Toggle>()).ToArray();
                u.boardPicArray = new[] { new Texture2D(60, 40), new Texture2D(30, 50) };
                u.winScript = Make<TileSliderWinScript>(setup: w =>
                {
                    w.bestMovesText = Text("BestMoves"); w.bestTimeText = Text("BestTime");
                    w.newMovesText = Text("Moves"); w.newTimeText = Text("Time");
                });
                u.winScreen = UIObject("Win");
                u.menuScreen = UIObject("Menu");
                u.resetModal = ResetModal;
                u.overlayPicture = new GameObject("Overlay").AddComponent<SpriteRenderer>();
                u.sidePicture = new GameObject("Side").AddComponent<SpriteRenderer>();
            });
            // Both references are assigned before the first Step, so the controller already has
            // them when Start runs.
            Set(Board, "uiScript", UI);
            Set(Board, "solver", Solver);
            StandIn.Step();                          // Start: the game begins with the saved size
            StandIn.Until(() => Controller.canMoveCounter == 0);
        }

        int[] Cells => Get<int[]>(Board, "board");
        List<Tile> Tiles => Get<List<Tile>>(Board, "tiles");

        /// <summary>Where a cell's tile sits when solved (the board is 6 units wide, centred on the origin).</summary>
        static Vector3 Home(int cell, int rows)
        {
            // The board is split into rows equal squares. With 3 rows, size is 2, so cell 4
            // (column 1, row 1) lands at (-3 + 2*1.5, 3 - 2*1.5) = (0, 0) and cell 0 at (-2, 2).
            float size = 6f / rows;
            return new Vector3(-3 + size * (cell % rows + 0.5f), 3 - size * (cell / rows + 0.5f), 0);
        }

        void Tap(int cell)
        {
            // Uses the live row count, so a tap still hits the cell's centre after the board size
            // changes.
            Input.mousePosition = Cam.WorldToScreenPoint(Home(cell, Controller.numberOfRows));
            Input.SetKey(KeyCode.Mouse0, true);
            StandIn.Step();
            Input.SetKey(KeyCode.Mouse0, false);
            StandIn.Until(() => Controller.canMoveCounter == 0);
        }

        /// <summary>The cells to tap, in order, to solve the board (breadth-first).</summary>
        static List<int> Solution(int[] start)
        {
            // The gap is the highest value, length - 1. On a 9-cell board rows is 3 and the gap is
            // 8.
            int rows = (int)System.Math.Sqrt(start.Length), empty = start.Length - 1;
            var seen = new Dictionary<string, (string, int)> { [string.Join(",", start)] = (null, -1) };
            var queue = new Queue<int[]>(new[] { start });
            while (queue.Count > 0)
            {
                var s = queue.Dequeue();
                string key = string.Join(",", s);
                // Solved means every value equals its own index.
                if (s.Select((t, i) => t == i).All(x => x))
                {
                    var path = new List<int>();
                    // Follows parent links back to the start, inserting at the front so the taps
                    // come out in playing order. A board that is already solved gives an empty
                    // list.
                    for (var k = key; seen[k].Item1 != null; k = seen[k].Item1) path.Insert(0, seen[k].Item2);
                    return path;
                }
                int e = System.Array.IndexOf(s, empty);
                // The cells above and below are dropped if they fall off the board. Left and right
                // depend on the column, so a gap at 3 (column 0) never gets cell 2 from the row
                // above.
                foreach (int c in new[] { e - rows, e + rows, e % rows > 0 ? e - 1 : -1, e % rows < rows - 1 ? e + 1 : -1 }.Where(c => c >= 0 && c < s.Length))
                {
                    // Tapping cell c moves its tile into the gap, and c becomes the new gap.
                    var n = (int[])s.Clone(); n[e] = n[c]; n[c] = empty;
                    // TryAdd only succeeds for unseen boards, so each board is queued once and
                    // keeps its shortest route.
                    if (seen.TryAdd(string.Join(",", n), (key, c))) queue.Enqueue(n);
                }
            }
            // Reached only when the queue empties without finding the solved order.
            return null;
        }

        /// <summary>
        /// A tile counts as home within 0.01 units of the Home position for its own tile number.
        /// </summary>
        bool AllHome() => Tiles.All(t => (t.transform.position - Home(t.tileNumber, Controller.numberOfRows)).magnitude < 0.01f);

        [Fact]
        public void PickSizeAndPictureSlideTilesToTheWinAndTheBestMovesAndTimeAreSaved()
        {
            // Index 1 of boardSizeArray { 3, 4, 5 } is 4 rows, so 15 pieces.
            PlayerPrefs.SetInt("TileBoardSizeIndex", 1);
            Build();
            Assert.Equal(4, Controller.numberOfRows);
            Assert.Equal(15, Board.CheckPieceCount());

            // Picture 1 is the 30x50 texture. Size index 2 is 5 rows, which gives 24 pieces once
            // the modal is confirmed.
            UI.SetPuzzlePic(1);
            UI.SetBoardSizeWithConfirmationModal(2);
            ResetModal.OnConfirmButtonClicked();
            StandIn.Until(() => Controller.canMoveCounter == 0);
            Assert.Equal(24, Board.CheckPieceCount());
            Assert.Equal(30, Tiles[0].GetComponent<SpriteRenderer>().sprite.texture.width); // the 30x50 picture cropped square
            Assert.Equal(2, PlayerPrefs.GetInt("TileBoardSizeIndex"));

            UI.SetBoardSizeWithConfirmationModal(0);
            ResetModal.OnConfirmButtonClicked();
            StandIn.Until(() => Controller.canMoveCounter == 0);
            Assert.Equal(8, Board.CheckPieceCount());
            Assert.Equal(0, PlayerPrefs.GetInt("TileBoardSizeIndex"));

            // On 3 rows the search space is small enough for the breadth-first search.
            var path = Solution(Cells);
            Assert.NotEmpty(path);
            StandIn.Seconds(2f);                     // the clock waits for the first move
            Assert.Equal("00:00", UI.timerText.text);
            foreach (int cell in path)
            {
                StandIn.Seconds(0.5f);
                Tap(cell);
            }

            Assert.True(AllHome());
            // Moves are shown with two digits, so 7 moves reads "07".
            Assert.Equal(path.Count.ToString("00"), UI.moveCount.text);
            StandIn.Seconds(2.5f);                   // the picture fades in, then the win screen
            Assert.True(UI.winScreen.activeSelf);
            Assert.Equal(new[] { "won" }, victories);
            // The 3 in the key matches the 3-row board the game ended on.
            Assert.Equal(path.Count, PlayerPrefs.GetInt("TileBestMoves3"));
            Assert.InRange(PlayerPrefs.GetFloat("TileBestTime3"), 0.5f * (path.Count - 1), path.Count + 1f);
            var time = UI.timerText.text;
            StandIn.Seconds(2f);
            Assert.Equal(time, UI.timerText.text);   // the clock stopped at the win
        }

        [Fact]
        public void AutoSolvePlaysTheSolversPathToTheSolvedPictureWithoutAWinScreen()
        {
            // 20 shuffle moves per cell gives the solver a scrambled 3x3 board to work through.
            Build(shuffle: 20);
            Board.StartAISolver();
            // The overlay alpha passing 0.89 is the sign that the solved picture is showing.
            Assert.True(StandIn.Until(() => UI.overlayPicture.color.a > 0.89f));

            // The solver must leave the cells in order 0 to 8. A solved board from the solver
            // neither fires the win event nor saves a best score.
            Assert.Equal(Enumerable.Range(0, 9), Cells);
            Assert.True(AllHome());
            Assert.False(UI.winScreen.activeSelf);
            Assert.Empty(victories);
            Assert.False(PlayerPrefs.HasKey("TileBestMoves3"));
            Assert.Contains(StandIn.Log, l => l.StartsWith("Solver: "));
        }

        [Fact]
        public void OnlyATileNextToTheGapMovesAndAGivingUpSolverSendsTheTilesHomeByMagic()
        {
            // maxCycles 0 makes the solver give up straight away.
            Build(maxCycles: 0);
            int gap = System.Array.IndexOf(Cells, 8);
            // Finds the first cell two steps from the gap, so it is not next to it. With the gap
            // at 8, cell 2 is picked: two rows up, same column.
            int far = Enumerable.Range(0, 9).First(c => System.Math.Abs(c / 3 - gap / 3) + System.Math.Abs(c % 3 - gap % 3) == 2);
            var before = Cells;
            Tap(far);
            StandIn.Seconds(0.5f);                   // it shakes and settles back on its cell
            Assert.Equal(before, Cells);
            Assert.Equal(0, Controller.numberOfMoves);
            Assert.False(Board.firstMoveMade);
            // The tile numbered by the value on the far cell must still be centred on that cell
            // after shaking.
            Assert.True((Tiles[before[far]].transform.position - Home(far, 3)).magnitude < 0.01f);

            Board.StartAISolver();
            StandIn.Step();
            // Giving up is logged, and the tiles are then sent home within three seconds, with the
            // overlay left at 0.9 alpha.
            Assert.Contains("Hit loop cap", StandIn.Log);
            StandIn.Seconds(3f);
            Assert.True(AllHome());
            Assert.Equal(0.9f, UI.overlayPicture.color.a, 2);
        }
    }
}
