/*
 * Builds the nonogram scene by hand for each test: cell, clue and thumbnail prefabs, the
 * level-select canvas, the grid with its containers, the win-panel stars and the game manager,
 * whose fields are set to all of these, with the puzzles loaded from Resources. Tests play it as
 * input would: Play opens a puzzle through its thumbnail, Click sends a pointer press to one cell,
 * and a drag is a mouse key held through Input.SetKey plus OnPointerEnter on further cells, ended
 * by Release. Results are read from cell states, clue labels and colours, the manager's counters
 * and PlayerPrefs.
 */
using System.Linq;
using Advent.Core;
using Advent.Games.Nonogram;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Advent.Tests.Games
{
    /// <summary>The nonogram scene: level select with thumbnails, the grid with its cell and clue prefabs, the manager's panels; the puzzles are the Resources data.</summary>
    public class NonogramTests : EngineTest
    {
        /// <summary>
        /// Scene objects the constructor builds and the tests read; xUnit makes a new instance for
        /// each test, so each test gets its own scene.
        /// </summary>
        NonogramGameManager Game;
        NonogramGrid Grid;
        NonogramPuzzle[] Puzzles;
        GameObject LevelCanvas, GameCanvas, WinPanel, IngameUI;
        Transform Levels;
        TextMeshProUGUI PuzzleName, Popup;
        /// <summary>
        /// The locked-thumbnail sprite; the first test checks that a locked thumbnail shows this
        /// very instance.
        /// </summary>
        readonly Sprite Locked = new Sprite { name = "locked" };

        /// <summary>
        /// Same as GamesTest.UIObject: a RectTransform plus the given components, parented with
        /// SetParent(..., false) so the parent's local layout applies.
        /// </summary>
        static GameObject UI(string name, Transform parent, params System.Type[] types)
        {
            var go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(types).ToArray());
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        public NonogramTests()
        {
            // NonogramCell keeps these flags in private statics, which outlive a test instance, so
            // they are reset before any cell exists; without this a drag, penalty or solve left by
            // an earlier test would carry into the next one.
            foreach (var (f, v) in new[] { ("isDragging", false), ("penaltyActive", false), ("puzzleSolved", false), ("enableMobileControls", false), ("fillOnClick", true) })
                typeof(NonogramCell).GetField(f, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, v);
            // The tests count on three puzzles here, the first being the 5x5 Heart.
            Puzzles = Resources.LoadAll<NonogramPuzzle>("Nonogram");
            // NonogramCell's three images: the background is the root's Image, while Fill and Mark
            // are child objects.
            var cell = StandIn.Prefab("Cell", g =>
            {
                g.AddComponent<RectTransform>();
                var c = g.AddComponent<NonogramCell>();
                Set(c, "backgroundImage", g.AddComponent<Image>());
                Set(c, "fillImage", UI("Fill", g.transform));
                Set(c, "markImage", UI("Mark", g.transform));
            });
            // The clue's text is a child, which the clue tests reach with GetComponentInChildren.
            var clue = StandIn.Prefab("Clue", g => { g.AddComponent<RectTransform>(); g.AddComponent<NonogramClue>(); UI("Text", g.transform, typeof(TextMeshProUGUI)); });
            // Each spawned thumbnail copies these references, so a locked one can show the Locked
            // sprite and its border, and its stars have an object to live on.
            var thumb = StandIn.Prefab("Thumb", g =>
            {
                g.AddComponent<RectTransform>();
                var t = g.AddComponent<NonogramMenuThumb>();
                t.UIText = UI("Text", g.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
                t.MyImage = g.AddComponent<Image>();
                t.ThumbnailLocked = Locked;
                t.MyBorder = UI("Border", g.transform);
                t.LevelStarDisplay = UI("Stars", g.transform).AddComponent<NonogramStars>();
            });
            LevelCanvas = UI("LevelSelectionCanvas", null);
            // The thumbnails the tests read through Thumbs end up under this Levels object, which
            // is also handed to the level select.
            Levels = UI("Levels", UI("LevelSelect", LevelCanvas.transform, typeof(NonogramLevelSelect)).transform).transform;
            Levels.parent.GetComponent<NonogramLevelSelect>().Levels = Levels.gameObject;
            GameCanvas = UI("GameCanvas", null);
            Grid = Make<NonogramGrid>("Grid", g =>
            {
                g.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(262, 262);
                // The container names matter: the tests find clue labels with Find("RowClues") and
                // Find("ColClues").
                foreach (var (f, v) in new (string, object)[] { ("gridContainer", UI("Cells", g.transform, typeof(GridLayoutGroup)).transform),
                    ("rowCluesContainer", UI("RowClues", g.transform, typeof(VerticalLayoutGroup), typeof(CanvasGroup)).transform),
                    ("columnCluesContainer", UI("ColClues", g.transform, typeof(HorizontalLayoutGroup), typeof(CanvasGroup)).transform),
                    ("gridBorder", UI("Border", g.transform, typeof(Image))), ("toggleControls", UI("Toggle", g.transform)), ("cellPrefab", cell), ("cluePrefab", clue) })
                    Set(g, f, v);
            });
            // Three star images with the full-star sprite, for the win panel's star display.
            var stars = UI("WinStars", null).AddComponent<NonogramStars>();
            stars.myStars = Enumerable.Range(0, 3).Select(i => UI("Star", stars.transform, typeof(Image)).GetComponent<Image>()).ToList();
            stars.FullStar = new Sprite { name = "full" };
            // Made last because its fields point at everything built above; WinPanel is created
            // inside the setup so it exists before its children and the field are set.
            Game = Make<NonogramGameManager>("Manager", m =>
            {
                TextMeshProUGUI Text(string n) => UI(n, m.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
                WinPanel = UI("WinPanel", null);
                foreach (var (f, v) in new (string, object)[] { ("grid", Grid), ("puzzleNameText", PuzzleName = Text("Name")), ("timerText", Text("Timer")),
                    ("timerPopup", Popup = Text("Popup")), ("winPanel", WinPanel), ("winPanelStars", stars), ("winPanelNormal", UI("Normal", WinPanel.transform)),
                    ("winPanelFinal", UI("Final", WinPanel.transform)), ("LevelSelectionCanvas", LevelCanvas), ("GameCanvas", GameCanvas),
                    ("levelThumbPrefab", thumb.GetComponent<NonogramMenuThumb>()), ("MobileControlsUI", UI("Mobile", null)), ("UI_ingame", IngameUI = UI("Ingame", null)),
                    ("UI_levelselect", UI("LevelSelectUI", null)), ("availablePuzzles", Puzzles) })
                    Set(m, f, v);
            });
            // One frame runs before any test starts, so the level grid's thumbnails are already
            // there when the first assertions read them.
            StandIn.Step();
        }

        /// <summary>
        /// true also finds thumbnails under inactive objects, as the level canvas is hidden while a
        /// puzzle is open.
        /// </summary>
        NonogramMenuThumb[] Thumbs => Levels.GetComponentsInChildren<NonogramMenuThumb>(true);
        /// <summary>
        /// x is the column and y the row, as FillSolution's loops and the hint test's i % 5, i / 5
        /// use them.
        /// </summary>
        NonogramCell Cell(int x, int y) => Grid.GetCell(x, y);
        static PointerEventData Press(PointerEventData.InputButton b) => new PointerEventData(null) { button = b };
        /// <summary>
        /// Only a pointer-down reaches the cell; whether a drag follows depends on the Mouse0 key
        /// state set through Input.
        /// </summary>
        void Click(int x, int y, PointerEventData.InputButton b = PointerEventData.InputButton.Left) => Cell(x, y).OnPointerDown(Press(b));
        /// <summary>
        /// Lifting the key counts only once a frame has run, which is also when a penalty's input
        /// lock ends.
        /// </summary>
        void Release() { Input.SetKey(KeyCode.Mouse0, false); StandIn.Step(); }
        void Play(int index) { Thumbs[index].NavigateToPuzzle(); StandIn.Step(); }
        /// <summary>
        /// Clicks every solution cell that is not yet filled, row by row, so the last click is the
        /// one that solves; cells skip returns true for are left out, and filled cells are passed
        /// over rather than clicked again.
        /// </summary>
        void FillSolution(NonogramPuzzle p, System.Func<int, int, bool> skip = null)
        {
            for (int y = 0; y < p.height; y++)
                for (int x = 0; x < p.width; x++)
                    if (p.IsCellFilled(x, y) && Cell(x, y).State != NonogramCell.CellState.Filled && !(skip?.Invoke(x, y) ?? false)) Click(x, y);
        }
        /// <summary>
        /// Stars stored for puzzle 0: 3 for a clean solve, 2 once the third penalty has cost one.
        /// </summary>
        int Stars => PlayerPrefs.GetInt("nonogram0Stars");

        [Fact]
        public void LevelGridShowsLocksAndOpensOnlyUnlockedPuzzles()
        {
            // Only puzzle 0 starts unlocked; until it is solved its thumbnail reads "Play<br>",
            // and locked thumbnails show their border and the Locked sprite.
            Assert.Equal(new[] { false, true, true }, Thumbs.Select(t => t.isLocked));
            Assert.Equal(("Play<br>", true, Locked), (Thumbs[0].UIText.text, Thumbs[1].MyBorder.activeSelf, Thumbs[1].MyImage.sprite));

            // A locked thumbnail opens nothing, so the game canvas stays hidden; Heart then opens
            // with 5 x 5 = 25 cells.
            Play(1);
            Assert.False(GameCanvas.activeSelf);
            Play(0);
            Assert.Equal((true, false, "Heart"), (GameCanvas.activeSelf, LevelCanvas.activeSelf, PuzzleName.text));
            Assert.Equal(25, Grid.GetComponentsInChildren<NonogramCell>().Length);
        }

        [Fact]
        public void LeftFillsRightMarksAndADragPaintsTheSameState()
        {
            Play(0);
            // A left press fills (1,0) and a right press marks (0,0).
            Click(1, 0);
            Click(0, 0, PointerEventData.InputButton.Right);
            Assert.Equal((NonogramCell.CellState.Filled, NonogramCell.CellState.Marked), (Cell(1, 0).State, Cell(0, 0).State));

            // With the left key held, the press on (0,1) starts a drag and entering cells 1 to 4
            // paints them Filled as well, which completes row 1.
            Input.SetKey(KeyCode.Mouse0, true);
            Click(0, 1);
            foreach (var x in new[] { 1, 2, 3, 4 }) Cell(x, 1).OnPointerEnter(Press(PointerEventData.InputButton.Left));
            Assert.All(Enumerable.Range(0, 5), x => Assert.Equal(NonogramCell.CellState.Filled, Cell(x, 1).State));
            // Moves counted: 2 single clicks + 1 drag start + 4 entered cells = 7.
            Assert.Equal(7, Game.MoveCount);
            // A finished row greys its clue.
            Assert.Equal(Grid.ClearedClueColor, Grid.transform.Find("RowClues").GetChild(1).GetComponentInChildren<TextMeshProUGUI>().color);
            // After the release, entering (2,2) with no key held changes nothing.
            Release();
            Cell(2, 2).OnPointerEnter(Press(PointerEventData.InputButton.Left));
            Input.SetKey(KeyCode.Mouse0, true); // a press off the grid, then into it
            StandIn.Step();
            // The key went down while the pointer was off the grid, so no drag began and (3,2)
            // stays empty too.
            Cell(3, 2).OnPointerEnter(Press(PointerEventData.InputButton.Left));
            Assert.Equal((NonogramCell.CellState.Empty, NonogramCell.CellState.Empty), (Cell(2, 2).State, Cell(3, 2).State));
        }

        [Fact]
        public void HintFillsASolutionCellValidateTintsWrongMarks()
        {
            Play(0);
            // (2,4) belongs to Heart's solution (the win test leaves it for last), so a mark there
            // is wrong and validate tints it, while untouched (0,0) keeps its colour.
            Click(2, 4, PointerEventData.InputButton.Right);
            Game.UseValidate();
            Assert.Equal(Grid.ValidateColor, Get<Image>(Cell(2, 4), "backgroundImage").color);
            Assert.NotEqual(Grid.ValidateColor, Get<Image>(Cell(0, 0), "backgroundImage").color);

            Game.UseHint();
            Assert.Equal(2, Game.HintsRemaining);
            // Single also proves that the hint filled exactly one cell, since the only other
            // changed cell is marked, not filled.
            int hint = Enumerable.Range(0, 25).Single(i => Cell(i % 5, i / 5).State == NonogramCell.CellState.Filled);
            Assert.True(Puzzles[0].IsCellFilled(hint % 5, hint / 5));
        }

        [Fact]
        public void SolvingSavesProgressAndStarsAndShowsTheWinPanel()
        {
            Play(0);
            FillSolution(Puzzles[0]);
            Assert.False(Game.IsPlaying);
            // Progress for puzzles 0 and 1 and the three stars of a clean solve are saved in
            // PlayerPrefs.
            Assert.Equal((2, 1, 3), (PlayerPrefs.GetInt("nonogram0"), PlayerPrefs.GetInt("nonogram1"), Stars));
            Assert.True(WinPanel.activeSelf);
            // After three seconds the win panel has faded fully in and each cell shows the colour
            // the puzzle gives it.
            StandIn.Seconds(3f);
            Assert.Equal(1f, WinPanel.GetComponent<CanvasGroup>().alpha);
            Assert.Equal(Puzzles[0].GetCellColor(1, 0), Get<Image>(Cell(1, 0), "backgroundImage").color);
            // Cells no longer take input once the puzzle is solved.
            Click(0, 0);
            Assert.NotEqual(NonogramCell.CellState.Filled, Cell(0, 0).State);
        }

        [Fact]
        public void NextPreviousAndResetChangePuzzles()
        {
            Play(0);
            // The tests expect the puzzle before the first one to be Star, the next after Star to
            // lead back to the level canvas, and the next after the first one to be Tree.
            Game.PreviousPuzzle();
            Assert.Equal("Star", PuzzleName.text);
            Game.NextPuzzle();
            Assert.True(LevelCanvas.activeSelf);
            Play(0);
            Game.NextPuzzle();
            Assert.Equal("Tree", PuzzleName.text);

            Click(2, 0);
            StandIn.Seconds(2f);
            // Reset after one fill and two seconds of play clears the cell, the timer and the move
            // count.
            Game.ResetCurrentPuzzle();
            Assert.Equal((NonogramCell.CellState.Empty, 0f, 0), (Cell(2, 0).State, Game.ElapsedTime, Game.MoveCount));
        }

        [Fact]
        public void ResetEmptiesACompletedRowIncludingItsAutoMarks()
        {
            Play(0);
            // Filling (1,0) and (3,0) meets the top row's clue of 1 1, and the game marks that
            // row's remaining cells itself, as (0,0) shows.
            Click(1, 0);
            Click(3, 0);
            Assert.Equal(NonogramCell.CellState.Marked, Cell(0, 0).State);

            // Reset must clear those automatic marks as well, not only what the player set.
            Game.ResetCurrentPuzzle();

            Assert.All(Enumerable.Range(0, 5), x => Assert.Equal(NonogramCell.CellState.Empty, Cell(x, 0).State));
        }

        [Fact]
        public void OnboardingShowsTheFakeBoardAndClosingRestoresTheGame()
        {
            var controls = Make<NonogramOnboardingControls>(setup: c =>
            {
                c.FakeGameCG = c.gameObject.AddComponent<CanvasGroup>();
                c.ActualGame = GameCanvas; c.FillOutline = Child(c.transform, "Fill"); c.MarkOutline = Child(c.transform, "Mark");
            });
            var rules = Make<NonogramOnboardingRules>(setup: r => { Set(r, "onboardingControls", controls); Set(r, "gameManager", Game); });
            Play(0);
            // ShowMark hides the real game canvas and shows the mark outline without the fill
            // outline.
            controls.ShowMark();
            Assert.Equal((false, false, true), (GameCanvas.activeSelf, controls.FillOutline.activeSelf, controls.MarkOutline.activeSelf));
            // Closing fades the fake board to alpha 0 and shows the game canvas and its in-game UI
            // again.
            rules.CloseOnboarding();
            Assert.Equal((0f, true, true), (controls.FakeGameCG.alpha, GameCanvas.activeSelf, IngameUI.activeSelf));
        }

        [Fact]
        public void CluesAreTheRunsOfTheSolution()
        {
            var heart = Puzzles[0];
            // Heart: row 0 has two single cells, row 1 is full, and column 0 holds one run of 2.
            Assert.Equal(new[] { 1, 1 }, heart.GetRowClues(0));
            Assert.Equal(new[] { 5 }, heart.GetRowClues(1));
            Assert.Equal(new[] { 2 }, heart.GetColumnClues(0));
            Assert.Equal(new[] { 1, 1 }, Puzzles[2].GetRowClues(4));
            // A line with no filled cell gives the clue { 0 } rather than an empty array.
            var empty = ScriptableObject.CreateInstance<NonogramPuzzle>();
            empty.InitializeSolution();
            Assert.Equal(new[] { 0 }, empty.GetColumnClues(3));

            // Tree's labels are read after a frame: a column's runs are joined by a newline
            // ("2\n1"), and rows 2 and 4 hold single runs of 5 and 3.
            Play(0);
            Game.NextPuzzle();
            StandIn.Step();
            string Clue(string side, int i) => Grid.transform.Find(side).GetChild(i).GetComponentInChildren<TextMeshProUGUI>().text;
            Assert.Equal(("2\n1", "5", "3"), (Clue("ColClues", 1), Clue("RowClues", 2), Clue("RowClues", 4)));
        }

        [Fact]
        public void OnlyFilledCellsDecideTheWinAndMarksNeverCount()
        {
            Play(0);
            // Every solution cell but (2,4) is filled and (2,4) is marked, which is no win: marks
            // never stand in for fills.
            FillSolution(Puzzles[0], (x, y) => x == 2 && y == 4);
            Click(2, 4, PointerEventData.InputButton.Right);
            Assert.False(Grid.CheckWinCondition());
            Assert.True(Game.IsPlaying);
            // A second right press takes the mark off, and filling (2,4) then solves the puzzle.
            Click(2, 4, PointerEventData.InputButton.Right);
            Click(2, 4);
            Assert.False(Game.IsPlaying);
        }

        [Fact]
        public void EachWrongFillAddsThirtySecondsLocksInputUntilReleaseAndTheThirdCostsAStar()
        {
            Play(0);
            int penalties = 0;
            Grid.OnIssuePenalty += _ => penalties++;
            // None of these three cells is in Heart's top row, whose clue 1 1 is met at 1 and 3,
            // so each fill is wrong and costs a penalty.
            foreach (var (x, y) in new[] { (0, 0), (2, 0), (4, 0) })
            {
                Input.SetKey(KeyCode.Mouse0, true);
                Click(x, y);
                Click(1, 0); // locked out
                Assert.Equal(("+00:30", NonogramCell.CellState.Empty), (Popup.text, Cell(1, 0).State));
                // Within a second the wrong fill is undone and the cell is empty again.
                StandIn.Seconds(1f);
                Assert.Equal(NonogramCell.CellState.Empty, Cell(x, y).State);
                // The lock lasts until the key is lifted and a frame runs, so the next loop's
                // click can work.
                Release();
            }
            Click(0, 4, PointerEventData.InputButton.Right); // a wrong mark is no penalty
            Assert.Equal(3, penalties);
            // 3 penalties x 30 s = 90 s, plus about 3 s of play from the three one-second waits,
            // gives about 93.
            Assert.InRange(Game.ElapsedTime, 90f, 95f);
            FillSolution(Puzzles[0]);
            // The third penalty cost a star, so the solve saves 2 rather than 3.
            Assert.Equal(2, Stars);
        }

        [Fact]
        public void SlipDraggingDuringAPenaltyPaintsNothing()
        {
            Play(0);
            Input.SetKey(KeyCode.Mouse0, true);
            // A wrong fill locks input while the left key is still held.
            Click(0, 0);
            Input.SetKey(KeyCode.Mouse1, true); // a second button pressed while locked out
            StandIn.Step();
            // Entering (1,0) with the right key also down still paints nothing during the lock.
            Cell(1, 0).OnPointerEnter(Press(PointerEventData.InputButton.Right));
            Assert.Equal(NonogramCell.CellState.Empty, Cell(1, 0).State);
        }

        [Fact]
        public void SlipNewGameRestartsTheCurrentPuzzle()
        {
            var modal = Make<ConfirmModal>("Modal");
            var newGame = Make<NonogramNewGame>(setup: n =>
            {
                // The new-game button needs the confirm modal, the manager and a Canvas on the
                // game canvas.
                Set(n, "confirmModal", modal); Set(n, "gameManager", Game); Set(n, "gameCanvas", GameCanvas.AddComponent<Canvas>());
            });
            Play(0);
            Game.NextPuzzle();
            Click(2, 0);
            // Confirming through the modal restarts the current puzzle (Tree), not the first one,
            // and empties the cell filled before.
            newGame.confirmNewGame();
            modal.OnConfirmButtonClicked();
            Assert.Equal(("Tree", NonogramCell.CellState.Empty), (PuzzleName.text, Cell(2, 0).State));
        }

        [Fact]
        public void SlipLevelSelectShowsTheNextPuzzleUnlockedAfterASolve()
        {
            Play(0);
            FillSolution(Puzzles[0]);
            // Reopening the level select after Heart's solve shows puzzle 1 unlocked and puzzle 0
            // titled by name instead of "Play<br>".
            Game.UILevelSelect();
            Assert.Equal(new[] { false, false, true }, Thumbs.Select(t => t.isLocked));
            Assert.Equal("Heart<br>", Thumbs[0].UIText.text);
        }

        [Fact]
        public void SlipTheFirstClickOnTheNextPuzzleAfterAWinCounts()
        {
            Play(0);
            // The winning click happens while the left key is still held, so the released drag
            // must not carry over into the next puzzle.
            Input.SetKey(KeyCode.Mouse0, true);
            FillSolution(Puzzles[0]);
            Release();

            Game.NextPuzzle();
            Click(2, 0);
            Assert.Equal(NonogramCell.CellState.Filled, Cell(2, 0).State);
        }

        [Fact]
        public void SlipAHintWithNoneLeftCostsNoStar()
        {
            // With no hints allowed, UseHint gives nothing, and a solve after it still saves three
            // stars.
            Set(Game, "maxHints", 0);
            Play(0);
            Game.UseHint();
            FillSolution(Puzzles[0]);
            Assert.Equal(3, Stars);
        }
    }
}
